/*
 * A thin wrapper over string.Format, using the current culture's formatting rules.
 */
namespace VelviBex.Utils
{

    public static class FormattedLocalization
    {
        public static string Format(string formattedString, params object[] parameters)
        {
            return (string.Format(formattedString, parameters));
        }
    }
}
