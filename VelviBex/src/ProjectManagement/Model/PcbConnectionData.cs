/*
 * Holds the connection settings for one device: its IP, display name, identifier string and
 * password details. For XML, the name and identifier are written through CDATA wrapper properties
 * that share backing fields with their plain string properties, and the password-related
 * properties are left out. On first read, the encrypted password is loaded from Trustee using the
 * identifier, and that read also sets Salt. GeneratePassword computes the encrypted password from
 * Password and Salt instead. Copy duplicates the settings and Compare matches entries by
 * identifier.
 */
#region Using Directives

using System.Net;
using VelviBex.ProjectManagement.ViewModel;
using System;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

#endregion

namespace VelviBex.ProjectManagement.Model
{
    [Serializable]
    public class PcbConnectionData
    {
        #region Constructors

        public PcbConnectionData(string ip)
        {
            IP = ip;
        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances while reading.
        /// </summary>
        public PcbConnectionData()
        {
        }

        #endregion

        #region Public Properties

        [XmlIgnoreAttribute]
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// The getter wraps the current name in a new CDATA section so that special characters are
        /// written unescaped. The setter stores the section's text into the same field that Name
        /// uses.
        /// </summary>
        [XmlElement]
        public XmlCDataSection NAME
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                return doc.CreateCDataSection(this.name);
            }

            set
            {
                this.name = value.Value;
            }
        }

        /// <summary>
        /// Gets or sets the ip.
        /// </summary>
        public string IP
        {
            get { return ip; }
            set { ip = value; }
        }

        /// <summary>
        /// Uses the same CDATA wrapping as NAME, over the identifier field that GUIDString shares.
        /// </summary>
        [XmlElement]
        public XmlCDataSection GUID
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                return doc.CreateCDataSection(this.guidString);
            }

            set
            {
                this.guidString = value.Value;
            }
        }

        [XmlIgnoreAttribute]
        public string GUIDString
        {
            get
            {
                return this.guidString;
            }

            set
            {
                this.guidString = value;
            }
        }

        [XmlIgnoreAttribute]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        [XmlIgnoreAttribute]
        public string Salt
        {
            get
            {
                return this.salt;
            }

            set
            {
                this.salt = value;
            }
        }

        /// <summary>
        /// Genera la password criptata
        /// </summary>
        /// <returns>password criptata</returns>
        public string GeneratePassword()
        {
            // Caches the result in PasswordEncrypted, so later reads skip the Trustee lookup. The
            // encryption uses whatever Salt holds at this point.
            return this.PasswordEncrypted = Trustee.Instance.Encrypt(this.Password, this.Salt);
        }

        [XmlIgnoreAttribute]
        public string PasswordEncrypted
        {
            get {
                // The lookup runs only while the field is null. If ReadPassword returns null, the
                // field stays null and the lookup repeats on the next read.
                if (this.passwordEncrypted == null)
                {
                    this.passwordEncrypted = Trustee.Instance.ReadPassword(this.GUIDString);
                    if (this.passwordEncrypted != null)
                    {
                        string[] parti = this.passwordEncrypted.Split(new char[] { '$' });
                        // Rebuilds Salt from segments 1 and 2. For example, "$x$y$z" splits into
                        // "", "x", "y", "z", so Salt becomes "$x$y". A value with fewer than two
                        // '$' characters leaves Salt unchanged.
                        if (parti.Length >= 3)
                        {
                            Salt = "$";
                            Salt += parti[1];
                            Salt += "$";
                            Salt += parti[2];
                        }
                    }
                }
                
                return this.passwordEncrypted;
            }
            set {
                this.passwordEncrypted = value;
            }
        }

        /// <summary>
        /// Salvare o no la password
        /// </summary>
        [XmlIgnoreAttribute]
        public bool StorePassword
        {
            get { return storePassword; }
            set { storePassword = value; }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// IP is parsed on every call, so a null or malformed IP throws here. The port is always
        /// the fixed constant.
        /// </summary>
        public IPEndPoint EndPoint()
        {
            IPAddress ipAddress = System.Net.IPAddress.Parse(IP);
            return new IPEndPoint(ipAddress, port);
        }

        #endregion

        #region private Parts

        /// <summary>
        /// Shared by every instance. EndPoint is its only reader.
        /// </summary>
        private static readonly int port = 10001;
        private string name;
        private string guidString;
        [NonSerialized]
        private string salt;
        [NonSerialized]
        private string passwordEncrypted;

        #endregion
        private string ip;
        private string password;
        private bool storePassword;

        #region Public Methods

        /// <summary>
        /// Reading source.PasswordEncrypted can trigger its lazy lookup, which may set source.Salt.
        /// That is why Salt is copied after it.
        /// </summary>
        internal void Copy(PcbConnectionData source)
        {
            this.IP = source.IP;
            this.PasswordEncrypted = source.PasswordEncrypted;
            this.Salt = source.Salt;
            this.Name = source.Name;
            this.GUIDString = source.GUIDString;
            this.StorePassword = source.StorePassword;
        }

        /// <summary>
        /// Matches by identifier only. Two null identifiers count as equal, and a null argument
        /// throws.
        /// </summary>
        public bool Compare(PcbConnectionData cd)
        {
            return GUIDString == cd.GUIDString;
        }
        #endregion
    }



}
