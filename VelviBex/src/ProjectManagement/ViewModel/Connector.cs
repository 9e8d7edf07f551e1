/*
 * Connects to a board over IP through the shared ConToPcb singleton, logs in with a salted SHA-1
 * challenge and response, reads the board's name and GUID, and reports firmware, com and router
 * versions taken from the inherited flash info. The connectionModel field must be set, through the
 * ConnectionModel setter or by TryReconnect, before OpenByIP, AuthenticateConnectionByAuthKey or
 * GetServerInfo run, or they dereference null. TryReconnect shows the expected order: open,
 * authenticate, then read flash info. The version getters return "not known" until GetFlashInfo
 * has succeeded.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

using VelviBex.Command;
using VelviBex.Model;
using VelviBex.ProjectManagement.Model;
using VelviBex.ViewModel;
using VelviBex.ViewModel.Terminal;

using VelviBex.ViewModel.Dialogs;
using VelviBex.ViewModel.RemoteControl;
using VelviBex.Utils;

namespace VelviBex.ProjectManagement.ViewModel
{
    public class Connector : FlashOperationsBaseViewModel
    {
        /// <summary>
        /// Holds the connection data that the login reads and updates (salt, password, name, GUID);
        /// it is write-only from outside.
        /// </summary>
        private PcbModel connectionModel = null;

        public Connector(ApplicationMainViewModel a) : base(a) { }

        public PcbModel ConnectionModel
        {
            set { this.connectionModel = value; }
        }


        internal void OpenByIP()
        {
            ConToPcb conPcbIns = ConToPcb.Singleton;
            conPcbIns.OpenByIP(connectionModel.ConnectionData.EndPoint());
        }

        /// <summary>
        /// Reports its outcome through conStatus rather than by throwing, except where
        /// GeneratePassword's failure is caught; callers must check conStatus.Success.
        /// </summary>
        internal void AuthenticateConnectionByAuthKey(StepExecutionStatus conStatus, string defaultPassword)
        {
            // A stored password, plain or encrypted, takes precedence, so the default is applied
            // only when neither exists.
            if (connectionModel.ConnectionData.PasswordEncrypted == null && connectionModel.ConnectionData.Password == null)
                connectionModel.ConnectionData.Password = defaultPassword;
            ConToPcb conPcbIns = ConToPcb.Singleton;
            conPcbIns.SendConnectRequest();
            byte[] retData;
            // On a 10 second timeout the connection is closed, while later failures up to the
            // auth-key send leave it open.
            if (!conPcbIns.WaitForEvent(RecCommandsEvents.ConnectRequest, TimeSpan.FromSeconds(10), out retData))
            {
                conStatus.Success = false;
                conStatus.Message = ProjectManagement_Res.OpeningConnectionSuccededButPCBIsNotResponding;
                conPcbIns.Close();
                return;
            }
            System.Threading.Thread.Sleep(100);

            // The salt is whatever follows the 128-byte prefix: a 140-byte reply gives salt_length
            // 12, taken from bytes 128 to 139.
            int salt_length = retData.Length - 128;       //prvnich 128 bytu jsou G X Y                    
            // An empty salt is read as a board using another login scheme; the connection is left
            // open.
            if (salt_length == 0)
            {
                conStatus.Success = false;
                conStatus.Message = ProjectManagement_Res.OpeningConnectionSuccededButPCBAutorizationMethodDiffers;
                return;
            }

            byte[] saltBytes = new byte[salt_length];
            Array.Copy(retData, retData.Length - salt_length, saltBytes, 0, salt_length);
            string salt = Encoding.ASCII.GetString(saltBytes);
            // A salt that differs from the remembered one fails the login and clears the stored
            // salt, so the next attempt accepts the board's new salt and regenerates the password.
            if (connectionModel.ConnectionData.Salt != null && salt != connectionModel.ConnectionData.Salt)
            {
                conStatus.Success = false;
                conStatus.Message = ProjectManagement_Res.AuthorizationFailed;
                connectionModel.ConnectionData.Salt = null;
                return;
            }
            // The first login with a board remembers its salt and derives PasswordEncrypted from
            // it; if derivation throws, the salt is dropped again so a later attempt starts fresh.
            if (connectionModel.ConnectionData.Salt == null)
            {
                connectionModel.ConnectionData.Salt = salt;
                try
                {
                    connectionModel.ConnectionData.GeneratePassword();
                }
                catch (Exception)//generace hesla selhala
                {
                    conStatus.Success = false;
                    conStatus.Message = ProjectManagement_Res.AuthorizationFailed;
                    connectionModel.ConnectionData.Salt = null;
                    return;
                }
            }

            byte[] hesloBytes = Encoding.ASCII.GetBytes(connectionModel.ConnectionData.PasswordEncrypted);

            // The hashed input is the 128-byte prefix followed by the ASCII password, e.g. 128 +
            // 16 bytes for a 16-character password.
            byte[] whole = new byte[retData.Length - salt_length + hesloBytes.Length];

            int index = 0;
            for (int i = 0; i < retData.Length - salt_length; i++)
            {
                whole[index++] = retData[i];
            }
            for (int i = 0; i < hesloBytes.Length; i++)
            {
                whole[index++] = hesloBytes[i];
            }

            System.Security.Cryptography.SHA1 sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
            byte[] hash = sha1.ComputeHash(whole);

            // SHA-1 yields 20 bytes, and the hash is sent as five 4-byte words with each word's
            // byte order reversed, so hash bytes 00 01 02 03 are sent as 03 02 01 00.
            Array.Reverse(hash, 0, 4);
            Array.Reverse(hash, 4, 4);
            Array.Reverse(hash, 8, 4);
            Array.Reverse(hash, 12, 4);
            Array.Reverse(hash, 16, 4);

            conPcbIns.SendConnectAuthKey(hash);

            byte[] data;
            if (!conPcbIns.WaitForEvent(RecCommandsEvents.ConnectAuthKey, TimeSpan.FromSeconds(10), out data))
            {
                conStatus.Success = false;
                conStatus.Message = ProjectManagement_Res.AuthorizationTimeout;
                conPcbIns.Close();
            }
            else
            {
                // A reply of the wrong length fails without clearing the salt, whereas a single
                // byte other than 0x01 also clears it.
                if (data == null || data.Length != 1)
                {
                    conStatus.Success = false;
                    conStatus.Message = ProjectManagement_Res.AuthorizationFailed;
                    conStatus.Message += " ";
                }
                else
                {
                    if (data[0] != 0x01)
                    {
                        conStatus.Success = false;
                        conStatus.Message = ProjectManagement_Res.AuthorizationFailed;
                        connectionModel.ConnectionData.Salt = null;
                    }
                    else
                        conStatus.Success = true;
                }
            }
        }

        /// <summary>
        /// Expects a reply laid out as name length N, N ASCII name bytes, GUID length G, then G
        /// ASCII GUID bytes; with N = 3 the GUID length sits at index 4 and the GUID starts at
        /// index 5.
        /// </summary>
        internal PcbModel GetServerInfo()
        {
            ConToPcb conPcbIns = ConToPcb.Singleton;
            conPcbIns.SendMainInfo();
            System.Threading.Thread.Sleep(100);
            byte[] infoBytes;
            bool ret = conPcbIns.WaitForEvent(RecCommandsEvents.MainInfo, TimeSpan.FromSeconds(10), out infoBytes);
            if (!ret)
            {
                conPcbIns.Close();
                // Unlike the login, a missing reply here throws instead of filling a status
                // object.
                throw new TimeoutException(ProjectManagement_Res.OpeningConnectionSuccededButPCBIsNotResponding);
            }

            byte[] bytes = new byte[infoBytes[0]];
            Array.Copy(infoBytes, 1, bytes, 0, infoBytes[0]);
            string serverName = Encoding.ASCII.GetString(bytes);

            int indexGUIDlength = infoBytes[0] + 1;
            byte[] guidBytes = new byte[infoBytes[indexGUIDlength]];
            Array.Copy(infoBytes, indexGUIDlength + 1, guidBytes, 0, infoBytes[indexGUIDlength]);
            string guid = Encoding.ASCII.GetString(guidBytes);

            connectionModel.ConnectionData.GUIDString = guid;
            connectionModel.ConnectionData.Name = serverName;
            // Returns the same model instance it updated, not a copy.
            return connectionModel;
        }

        internal void ReadFlashInfoData()
        {
            System.Threading.Thread.Sleep(100);  // souvisi s HID-IO ... bez pauzu nebere
            try
            {
                // Any failure from GetFlashInfo reaches the caller unchanged, as does the
                // no-response or misconfiguration exception.
                GetFlashInfo();
            }
            catch(Exception)
            {
                throw;
            }
        }

        // pri pripojeni do Homera
        internal bool IsFirmwareTheSame()
        {
            // False when flash info was never read or when the board's firmware triple differs
            // from the version this application was built for.
            if (FlashInfo != null)
                if (HomerVersioning.Version.IsMatch(
                    FlashInfo.FirmwareMajorVersion,
                    FlashInfo.FirmwareMinorVersion,
                    FlashInfo.FirmwareBuildVersion))
                {
                    return true;
                }
                return false;
        }

        // pri pripojeni do Homera
        internal string GetMainVersion()
        {
            return FlashInfo != null ? string.Format("{0}.{1}.{2}", FlashInfo.FirmwareMajorVersion,
                FlashInfo.FirmwareMinorVersion, FlashInfo.FirmwareBuildVersion) : "not known";
        }

        internal string GetComVersion()
        {
            return FlashInfo != null ? string.Format("{0}.{1}.{2}", FlashInfo.ComMajorVersion,
                FlashInfo.ComMinorVersion, FlashInfo.ComBuildVersion) : "not known";
        }

        internal string GetRouterVersion()
        {
            return FlashInfo != null ? string.Format("{0}.{1}.{2}", FlashInfo.RouterMajorVersion,
                FlashInfo.RouterMinorVersion, FlashInfo.RouterBuildVersion) : "not known";
        }

        /// <summary>
        /// Reports the application's own version, not anything read from the board.
        /// </summary>
        internal string GetHCVersion()
        {
            return HomerVersioning.Version.VersionString;
        }

        /// <summary>
        /// Reloads the connection target from the current project each time, so a changed project
        /// PcbModel is picked up.
        /// </summary>
        internal StepExecutionStatus TryReconnect()
        {
            StepExecutionStatus result = new StepExecutionStatus();
            try
            {
                connectionModel = ProjectLoader.Instance.CurrentProject.PcbModel;
                this.OpenByIP();
                // If opening fails without an exception, Success keeps the default from the
                // StepExecutionStatus constructor.
                if (ConToPcb.Singleton.IsOpened)
                {
                    this.AuthenticateConnectionByAuthKey(result, PcbProjectLoader.DefaultPassword);
                    if (result.Success)
                    {
                        this.ReadFlashInfoData();
                    }
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
            }
            return result;
        }

    }
}
