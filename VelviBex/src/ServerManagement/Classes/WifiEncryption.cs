namespace VelviBex.ServerManagement.Classes
{
    using System.Windows;

    /// <summary>
    /// Wi-Fi encryption as NetworkInfo.VisiblePasswordField shows it: a network with a coding
    /// (WEP, WPA, ...) shows the password field, an open network hides it.
    /// </summary>
    public static class WifiEncryption
    {
        /// <summary>
        /// The network uses a coding and needs a password.
        /// </summary>
        public const Visibility WPA = Visibility.Visible;
    }
}
