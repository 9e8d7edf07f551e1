using Microsoft.Win32;

namespace VelviBex.Utils
{
    /// <summary>
    /// Values VelviBex keeps for the current Windows user under HKEY_CURRENT_USER\Software\Homer\VelviBex
    /// (the same Homer\VelviBex as the settings folder), such as the licence acceptance.
    /// </summary>
    public class RegistryManager
    {
        private const string KeyPath = @"Software\Homer\VelviBex";

        private static readonly RegistryManager instance = new RegistryManager();

        public static RegistryManager Instance
        {
            get { return instance; }
        }

        private RegistryManager()
        {
        }

        /// <summary>
        /// The stored value, or null when the key or the value does not exist.
        /// </summary>
        public object Read(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        /// <summary>
        /// Stores the value, creating the key when missing; an int is kept as a DWORD, anything
        /// else as its text (a bool as "True" or "False").
        /// </summary>
        public void Write(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value);
            }
        }
    }
}
