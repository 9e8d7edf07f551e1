namespace VelviBex.ProjectManagement.Model
{
    /// <summary>
    /// Names and phone numbers of the security contact (user 0) and the four users that the
    /// project stores in its ROM header; the Users dialog binds its text boxes to them.
    /// </summary>
    public class UsersModel
    {
        public string user0Name { get; set; }
        public string user0Number { get; set; }
        public string user1Name { get; set; }
        public string user1Number { get; set; }
        public string user2Name { get; set; }
        public string user2Number { get; set; }
        public string user3Name { get; set; }
        public string user3Number { get; set; }
        public string user4Name { get; set; }
        public string user4Number { get; set; }

        /// <summary>
        /// Copies every name and number of the source into this instance.
        /// </summary>
        internal void Copy(UsersModel source)
        {
            user0Name = source.user0Name;
            user0Number = source.user0Number;
            user1Name = source.user1Name;
            user1Number = source.user1Number;
            user2Name = source.user2Name;
            user2Number = source.user2Number;
            user3Name = source.user3Name;
            user3Number = source.user3Number;
            user4Name = source.user4Name;
            user4Number = source.user4Number;
        }
    }
}
