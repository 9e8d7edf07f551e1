/*
 * Plain data holder for a user. It has a name and a number, both strings in private fields, and
 * neither is validated.
 */
namespace VelviBex.IL
{
    public class HomerUserDTO
    {
        private string name;
        private string number;

        #region properties

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Number
        {
            get { return number; }
            set { number = value; }
        }

        #endregion
    }
}
