/*
 * Pairs an integer with an optional name. For example, Name "Wait" and Value 5 render as
 * "Wait(5)", and a null Name gives "(5)".
 */
namespace VelviBex.AddModule.DataObjects
{
    public class NameValuePair
    {
        public int Value;
        public string Name;

        public NameValuePair(int v)
        {
            Value = v;
        }

        public NameValuePair()
        {
            Value = 0;
        }

        public override string ToString()
        {
            return Name + "(" + Value + ")";
        }
    }
}
