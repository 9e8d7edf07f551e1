using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VelviBex.ProjectManagement.ViewModel
{
    /// <summary>
    /// Derives the controller's authorization key from a password and keeps one key per server.
    /// A key is written as "salt$hash", where the salt is the "$id$value" text the controller
    /// hands out, so PcbConnectionData can take the salt back from a stored key; the hash is
    /// PBKDF2 with SHA-256 over the password and that salt, in Base64. The controller's own key
    /// scheme is not in the repository: this one stands in for it.
    /// </summary>
    public class Trustee
    {
        private const string SaltId = "pbkdf2-sha256";
        private const int Iterations = 10000;
        private const int HashBytes = 32;
        private const string SaltChars = "./0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        private static Trustee instance;

        private Trustee()
        {
            StoreFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Homer", "VelviBex", "Trustee");
        }

        public static Trustee Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Trustee();
                }
                return instance;
            }
        }

        /// <summary>
        /// Folder of the per-server key files.
        /// </summary>
        public string StoreFolder { get; set; }

        /// <summary>
        /// The key for password under the given salt: salt + "$" + hash. The same password and
        /// salt always give the same key.
        /// </summary>
        public string Encrypt(string password, string salt)
        {
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), Encoding.ASCII.GetBytes(salt), Iterations, HashAlgorithmName.SHA256, HashBytes);
            return salt + "$" + Convert.ToBase64String(hash);
        }

        /// <summary>
        /// The key for a new password under a new random salt, as sent to the controller when its
        /// password is changed.
        /// </summary>
        public string Encrypt(string password)
        {
            StringBuilder salt = new StringBuilder("$" + SaltId + "$");
            for (int i = 0; i < 16; i++)
            {
                salt.Append(SaltChars[RandomNumberGenerator.GetInt32(SaltChars.Length)]);
            }
            return Encrypt(password, salt.ToString());
        }

        /// <summary>
        /// The key stored for the server, or null when none is stored.
        /// </summary>
        public string ReadPassword(string guid)
        {
            string file = KeyFile(guid);
            if (file == null || !File.Exists(file))
            {
                return null;
            }
            return File.ReadAllText(file, Encoding.ASCII);
        }

        /// <summary>
        /// Stores the key for the server, replacing any earlier one; a null key removes it.
        /// </summary>
        public void WritePassword(string guid, string passwordEncrypted)
        {
            string file = KeyFile(guid);
            if (file == null)
            {
                return;
            }
            if (passwordEncrypted == null)
            {
                File.Delete(file);
                return;
            }
            Directory.CreateDirectory(StoreFolder);
            File.WriteAllText(file, passwordEncrypted, Encoding.ASCII);
        }

        /// <summary>
        /// One file per server, named by the hex SHA-256 of its GUID so any GUID text makes a
        /// valid file name.
        /// </summary>
        private string KeyFile(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }
            return Path.Combine(StoreFolder, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(guid))) + ".key");
        }
    }
}
