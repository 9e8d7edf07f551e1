using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace WiHomeViewer.Classes
{
    /// <summary>
    /// Object registered for the page script as "WiHome": the mobile panel page reads the
    /// controller password and the language from it (as getPassword() and getCulture(), the
    /// browser giving script names a lower-case first letter) instead of from its address.
    /// </summary>
    [ComVisible(true)]
    public class PasswordStore
    {
        private readonly string password;
        private readonly string culture;
        private readonly Dispatcher dispatcher;

        public PasswordStore(string password, string culture, Dispatcher dispatcher)
        {
            this.password = password;
            this.culture = culture;
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Controller password of the request
        /// </summary>
        public string GetPassword()
        {
            return password;
        }

        /// <summary>
        /// Culture name of the request, e.g. "de-DE", or "" when none was given
        /// </summary>
        public string GetCulture()
        {
            return culture;
        }
    }
}
