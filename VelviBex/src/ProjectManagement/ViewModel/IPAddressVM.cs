/*
 * Holds an IPv4 address as four separate octets and converts it to and from dotted text. Reading
 * IP always yields four numbers joined by dots; setting it accepts text with an optional trailing
 * port after a colon, which is dropped.
 */
using System;

namespace VelviBex.ProjectManagement.ViewModel
{
    class IPAddressVM
    {
        #region IP4_A
        private byte ipa;
        public byte IP_A
        {
            get
            {
                return ipa;
            }
            set
            {
                ipa = value;
            }
        }
        #endregion

        #region IP4_B
        private byte ipb;

        public byte IP_B
        {
            get { return ipb; }
            set { ipb = value; }
        }
        #endregion

        #region IP4_C
        private byte ipc;

        public byte IP_C
        {
            get { return ipc; }
            set { ipc = value; }
        }
        #endregion

        #region IP4_D
        private byte ipd;
        public byte IP_D
        {
            get { return ipd; }
            set { ipd = value; }
        }
        #endregion

        public string IP
        {
            get { return IP_A.ToString() + "." + IP_B.ToString() + "." + IP_C.ToString() + "." + IP_D.ToString(); }
            set
            {
                string[] ip = value.Split(new char[] {'.',':'});
                // Any other part count leaves all octets unchanged without an error.
                if (ip.Length == 5 || ip.Length == 4)
                {
                    try
                    {
                        IP_A = byte.Parse(ip[0]);
                        IP_B = byte.Parse(ip[1]);
                        IP_C = byte.Parse(ip[2]);
                        IP_D = byte.Parse(ip[3]);
                    }
                    catch (Exception){ throw;}
                }
            }
        }
    }
}
