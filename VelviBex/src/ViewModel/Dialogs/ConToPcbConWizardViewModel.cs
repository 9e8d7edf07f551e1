using System;
using System.Net;
using System.Security.Cryptography;
using System.Reflection;
using System.Threading;
using System.Text;
using VelviBex.Model;
using VelviBex.ProjectManagement.ViewModel;
using log4net;
using PCBConnection;
using System.Collections.Generic;
using System.Configuration;

namespace VelviBex.ViewModel.Dialogs
{
    public class ConToPcbConWizardViewModel : FlashOperationsBaseViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private String fConnectionAuthorizationKey;

        #region Properties

            public byte IP_A { get; set; }
            public byte IP_B { get; set; }
            public byte IP_C { get; set; }
            public byte IP_D { get; set; }
            public ushort IP_Port { get; set; }

            public byte MAC_A { get; set; }
            public byte MAC_B { get; set; }
            public byte MAC_C { get; set; }
            public byte MAC_D { get; set; }
            public byte MAC_E { get; set; }
            public byte MAC_F { get; set; }
            public ushort MAC_IP_Port { get; set; }

            public IPEndPoint AutoLocatedIPEndPoint { get; set; }

            /// <summary>
            /// Setting a new key drops the remembered hash, so authentication then hashes the typed
            /// key.
            /// </summary>
            public String ConnectionAuthorizationKey
            {
                get { return fConnectionAuthorizationKey; }
                set 
                {
                    // A one-shot guard: the first set after SkipConnKeyUpdate is raised is
                    // ignored, and the flag is cleared.
                    if (SkipConnKeyUpdate)
                    {
                        SkipConnKeyUpdate = false;
                        return;
                    }
                    fConnectionAuthorizationKey = value;
                    OnPropertyChanged("ConnectionAuthorizationKey");
                    RememberedConnectionAuthorizationKey = "";
                }
            }

            /// <summary>
            /// Base64 of the MD5 of the key, as saved by StoreAuthSettings. When it is set, it is
            /// used instead of ConnectionAuthorizationKey.
            /// </summary>
            private String RememberedConnectionAuthorizationKey { get; set; }

            public Boolean RememberMeForAuthKey { get; set; }

            internal Boolean SkipConnKeyUpdate { get; set; }

        #endregion

        public ConToPcbConWizardViewModel(ApplicationMainViewModel amvm)
            : base(amvm)
        {
            IP_Port = 10001;
            MAC_IP_Port = 10001;

            String lastConIP = Properties.Settings.Default.LastPCBConnectionIP;
            String lastConMAC = Properties.Settings.Default.LastPCBConnectionMAC;
            if (!String.IsNullOrEmpty(lastConIP))
            {
                String[] ipArray = lastConIP.Split(new char[]{'.', ':'});
                if (ipArray.Length == 5)
                {
                    byte tmp;
                    if (Byte.TryParse(ipArray[0], out tmp))
                        IP_A = tmp;
                    if (Byte.TryParse(ipArray[1], out tmp))
                        IP_B = tmp;
                    if (Byte.TryParse(ipArray[2], out tmp))
                        IP_C = tmp;
                    if (Byte.TryParse(ipArray[3], out tmp))
                        IP_D = tmp;
                    ushort tmpp;
                    if (ushort.TryParse(ipArray[4], out tmpp))
                        IP_Port = tmpp;
                }
            }

            // The saved form is six hex octets joined by '-' and then ":port", which splits into 7
            // parts. The octets are parsed as hex and the port as decimal.
            if (!String.IsNullOrEmpty(lastConMAC))
            {
                String[] macArray = lastConMAC.Split(new char[] { '-', ':' });
                if (macArray.Length == 7)
                {
                    byte tmp;
                    if (Byte.TryParse(macArray[0], System.Globalization.NumberStyles.HexNumber, null, out tmp))
                        MAC_A = tmp;
                    if (Byte.TryParse(macArray[1], System.Globalization.NumberStyles.HexNumber, null, out tmp))
                        MAC_B = tmp;
                    if (Byte.TryParse(macArray[2], System.Globalization.NumberStyles.HexNumber, null, out tmp))
                        MAC_C = tmp;
                    if (Byte.TryParse(macArray[3], System.Globalization.NumberStyles.HexNumber, null, out tmp))
                        MAC_D = tmp;
                    if (Byte.TryParse(macArray[4], System.Globalization.NumberStyles.HexNumber, null, out tmp))
                        MAC_E = tmp;
                    if (Byte.TryParse(macArray[5], System.Globalization.NumberStyles.HexNumber, null, out tmp))
                        MAC_F = tmp;
                    ushort tmpp;
                    if (ushort.TryParse(macArray[6], out tmpp))
                        MAC_IP_Port = tmpp;
                }
            }

            Boolean rememberMeForAuthKey = Properties.Settings.Default.LastRememberMeForAuthKey;
            RememberMeForAuthKey = rememberMeForAuthKey;
            if (!rememberMeForAuthKey)
            {
                ConnectionAuthorizationKey = "";
                RememberedConnectionAuthorizationKey = "";
            }
            else
            {
                String lastConnectionAuthorizationKey = Properties.Settings.Default.LastConnectionAuthorizationKey;
                if (!String.IsNullOrEmpty(lastConnectionAuthorizationKey))
                {
                    RememberedConnectionAuthorizationKey = lastConnectionAuthorizationKey;
                    // Written to the field directly, so the setter does not clear the remembered
                    // hash and no change is raised.
                    fConnectionAuthorizationKey = "12345678";
                }
                else
                {
                    ConnectionAuthorizationKey = "";
                    RememberedConnectionAuthorizationKey = "";
                }
            }


        }

        /// <summary>
        /// If a setting is missing or cannot be read, the built-in device name or baud rate is
        /// used.
        /// </summary>
        internal void OpenByUSB()
        {
            String usbDeviceName;
            try
            {
                AppSettingsReader appSettingsReader = new AppSettingsReader();
                usbDeviceName = (String)appSettingsReader.GetValue("USBDeviceName", typeof(String));
            }
            catch
            {
                usbDeviceName = "HomerPCB";
            }

            String usbDeviceBaudRate;
            try
            {
                AppSettingsReader appSettingsReader = new AppSettingsReader();
                usbDeviceBaudRate = (String)appSettingsReader.GetValue("USBDeviceBaudRate", typeof(String));
            }
            catch
            {
                usbDeviceBaudRate = "Baud_115200";
            }

            Model.ConToPcb.Singleton.OpenByUSB(usbDeviceName, usbDeviceBaudRate);
        }

        private void StoreAuthSettings()
        {
            Properties.Settings.Default.LastRememberMeForAuthKey = RememberMeForAuthKey;
            if (!RememberMeForAuthKey)
            {
                Properties.Settings.Default.LastConnectionAuthorizationKey = "";
            }
            else
            {
                // With a remembered hash, the stored setting is left as it is. Only a newly typed
                // key is hashed and saved.
                if (String.IsNullOrEmpty(RememberedConnectionAuthorizationKey))
                {
                    MD5 md5 = new MD5CryptoServiceProvider();
                    byte[] _authentication = md5.ComputeHash(Encoding.UTF8.GetBytes(ConnectionAuthorizationKey));
                    Properties.Settings.Default.LastConnectionAuthorizationKey = System.Convert.ToBase64String(_authentication);
                }
            }
        }

        internal void OpenByMAC()
        {
            String macHex = MAC_A.ToString("X2") + "-" + MAC_B.ToString("X2") + "-" +
                             MAC_C.ToString("X2") + "-" + MAC_D.ToString("X2") + "-" +
                             MAC_E.ToString("X2") + "-" + MAC_F.ToString("X2");

            // Zapamětat zadaný formát pro příště
            String lastMACconString = macHex + ":" + MAC_IP_Port;
            // Saved before the device lookup, so the entered values are kept even if the lookup or
            // the opening fails.
            Properties.Settings.Default.LastPCBConnectionMAC = lastMACconString;
            StoreAuthSettings();
            Properties.Settings.Default.Save();

            String ip = PCBConnection.XPortUtils.FindIpForMAC(macHex);
            // Null means no device answered for that MAC, and the connection is not opened.
            if (ip == null)
                throw new ConnectionOpeningException(Res.ConToPcbConWizardViewModel_Res.Exception_UnableToFildXPortWithSuchMACAddress);

            Model.ConToPcb.Singleton.OpenByIP(new IPEndPoint(IPAddress.Parse(ip), MAC_IP_Port));
        }

        internal void OpenByIP()
        {
            String ipCompleteString = IP_A + "." + IP_B + "." + IP_C + "." + IP_D + ":" + IP_Port;
            // Zapamětat zadaný formát pro příště
            Properties.Settings.Default.LastPCBConnectionIP = ipCompleteString;
            StoreAuthSettings();
            Properties.Settings.Default.Save();
            // Otevřít connection
            IPAddress ip = new IPAddress(new[] { IP_A, IP_B, IP_C, IP_D });
            IPEndPoint ipe = new IPEndPoint(ip, IP_Port);
            Model.ConToPcb.Singleton.OpenByIP(ipe);
        }

        internal void OpenByAutoLocatedIP()
        {
            // Zapamětat zadaný formát pro příště
            StoreAuthSettings();
            Properties.Settings.Default.Save();
            // Otevřít connection
            Model.ConToPcb.Singleton.OpenByIP(AutoLocatedIPEndPoint);
        }

        /// <summary>
        /// If no echo arrives within 5 seconds, the connection is closed rather than left open
        /// unauthenticated.
        /// </summary>
        internal void AuthenticateConnectionByEcho(ConnectionStatus conStatus)
        {
            Model.ConToPcb.Singleton.SendEcho();
            if (!Model.ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.Echo, TimeSpan.FromSeconds(5)))
            {
                conStatus.IsConnected = false;
                conStatus.AdditionalErrorInfo = Res.ConToPcbConWizardViewModel_Res.conStatus_AdditionalErrorInfo_OpeningConnectionSuccededButPCBIsNotResponding;
                Model.ConToPcb.Singleton.Close();
            }
            else
            {
                conStatus.IsConnected = true;
            }
        }

        internal void AuthenticateConnectionByAuthKey(ConnectionStatus conStatus)
        {
            // With an empty key, nothing is sent and the connection is closed.
            if (String.IsNullOrEmpty(ConnectionAuthorizationKey))
            {
                conStatus.IsConnected = false;
                conStatus.AdditionalErrorInfo = Res.ConToPcbConWizardViewModel_Res.conStatus_AdditionalErrorInfo_AuthorizationKeyIsEmpty;
                Model.ConToPcb.Singleton.Close();
                return;
            }

            Model.ConToPcb.Singleton.SendConnectRequest();
            byte[] readBytes;
            if (!Model.ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.ConnectRequest, TimeSpan.FromSeconds(10), out readBytes))
            {
                conStatus.IsConnected = false;
                conStatus.AdditionalErrorInfo = Res.ConToPcbConWizardViewModel_Res.conStatus_AdditionalErrorInfo_OpeningConnectionSuccededButPCBIsNotResponding;
                Model.ConToPcb.Singleton.Close();
                return;
            }

            Thread.Sleep(100);

            byte[] key;
            if (!String.IsNullOrEmpty(RememberedConnectionAuthorizationKey))
            {
                key = Convert.FromBase64String(RememberedConnectionAuthorizationKey);
            }
            else
            {
                key = System.Text.Encoding.UTF8.GetBytes(ConnectionAuthorizationKey);
                MD5 md5 = new MD5CryptoServiceProvider();
                key = md5.ComputeHash(key);
            }

            // Hash input is the controller's challenge bytes followed by the 16-byte MD5 of the
            // key, e.g. an 8-byte challenge gives 24 bytes.
            byte[] source2hash = new byte[readBytes.Length + key.Length];
            int i = 0;
            for (int j = 0; j < readBytes.Length; j++)
                source2hash[i++] = readBytes[j];
            for (int j = 0; j < key.Length; j++)
                source2hash[i++] = key[j];

            SHA1 sha1 = new SHA1CryptoServiceProvider();
            byte[] hash = sha1.ComputeHash(source2hash);
            // Nutnost prohodit poradi bytu
            Array.Reverse(hash, 0, 4);
            Array.Reverse(hash, 4, 4);
            Array.Reverse(hash, 8, 4);
            Array.Reverse(hash, 12, 4);
            Array.Reverse(hash, 16, 4);

            Model.ConToPcb.Singleton.SendConnectAuthKey(hash);
            byte[] readBytes2;
            if (!Model.ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.ConnectAuthKey, TimeSpan.FromSeconds(10), out readBytes2))
            {
                conStatus.IsConnected = false;
                conStatus.AdditionalErrorInfo = Res.ConToPcbConWizardViewModel_Res.conStatus_AdditionalErrorInfo_AuthorizationTimeout;
                Model.ConToPcb.Singleton.Close();
                return;
            }
            // The reply must be exactly one byte, and only the value 1 counts as accepted. Every
            // failure closes the connection.
            if (readBytes2 == null || readBytes2.Length != 1)
            {
                conStatus.IsConnected = false;
                conStatus.AdditionalErrorInfo = Res.ConToPcbConWizardViewModel_Res.conStatus_AdditionalErrorInfo_InvalidAuthorizationResponse;
                Model.ConToPcb.Singleton.Close();
                return;
            }
            if (readBytes2[0] != 1)
            {
                conStatus.IsConnected = false;
                conStatus.AdditionalErrorInfo = Res.ConToPcbConWizardViewModel_Res.conStatus_AdditionalErrorInfo_AuthorizationFailed;
                Model.ConToPcb.Singleton.Close();
                return;
            }
            conStatus.IsConnected = true;
        }

        internal void ReadFlashInfoData()
        {
            // A failure here is only logged, so the wizard carries on connecting without flash
            // info.
            Thread.Sleep(100);

            try
            {
                GetFlashInfo();
            }
            catch (Exception e)
            {
                Log.Error("ConToPcbConWizardViewModel:Exception during reading FlashInfo.", e);
            }
        }


        internal void Close()
        {
            Model.ConToPcb.Singleton.Close();
        }

        internal void FireConnectionOpenedEvent()
        {
            Model.ConToPcb.Singleton.FireConnectionOpened();
        }

        public List<XPortDescriptor> AutoLocateXPortDevices()
        {
            return PCBConnection.XPortUtils.AutoLocateXPortDevices();
        }

        public Boolean AutoLocateXPortDevicesThreadRunning()
        {
            return PCBConnection.XPortUtils.AutoLocateThreadRunning;
        }

        #region Výsledek čtení HWinfo

        /// <summary>
        /// Exposes FlashInfo as it stands after the last GetFlashInfo.
        /// </summary>
        public GetFlashInfoData ReceivedFlashInfo
        {
            get
            {
                return FlashInfo;
            }
        }

        #endregion

    }
}
