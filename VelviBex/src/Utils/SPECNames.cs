namespace VelviBex.Utils
{
    /// <summary>
    /// Class numbers of the project objects that are not vector elements.
    /// </summary>
    public static class SPECNames
    {
        public enum SPEC_OBJECT_TYPE
        {
            Floor = 256,
            Room = 257,
            PropertyMemCell = 258,
            PropertyUserSettings = 259,
            PropertyVEDescription = 260,
            MobileDisplay = 261
        }
    }
}
