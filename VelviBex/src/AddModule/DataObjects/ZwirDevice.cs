/*
 * Represents a networked radio device: a gateway on USB or Ethernet, a module, or a multicast
 * entry, as told by its class ID. Two sources fill it. Parse reads a gateway's announce packet
 * into the instance properties. The static helpers read and write the network and radio settings
 * held in numbered ROM cells of a VEProperties object. The IPv6 address is the device's identity
 * for Equals. Only IPv6Address and FactoryPSK raise PropertyChanged.
 */
namespace VelviBex.AddModule.DataObjects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;

    using WELLERO.Model;
    using Strings;


    public class ZwirDevice : Device, INotifyPropertyChanged
    {
        /// <summary>
        /// Joins the IPv6 address and the interface name in GetGatewayID.
        /// </summary>
        protected const char ID_SEPARATOR = '%';

        /// <summary>
        /// Offsets
        /// </summary>
        protected static int NETWORK_INTERFACE_OFFSET = 9;
        /// <summary>
        /// Each offset is a ROM cell index passed to VEProperties.GetROMCell. These fields are
        /// static but not readonly, so one assignment changes every device.
        /// </summary>
        protected static int NETWORK_IPV6_ADDRESS_OFFSET = 10;
        protected static int RADIO_CHANNEL_OFFSET = 11;
        protected static int RADIO_MODULATION_OFFSET = 12;
        protected static int PANID_OFFSET = 13;
        protected static int RADIO_POWER_OFFSET = 14;
        protected static int MAX_HOP_COUNT_OFFSET = 15;
        protected static int GW_ID_OFFSET = 17;
        protected static int MA_PREFIX_OFFSET = 18;
        /// <summary>
        /// Returned by GetPanid when it is given a null VEProperties.
        /// </summary>
        protected static uint DEFAULT_PAN_ID = 0xCAAC; 

        private NameValuePair _vendor;

        private NameValuePair _classID;

        private int _objectID;

        private string _ipv6Address;

        private string _factoryPSK;

        public enum ZwirType
        {
            Undefined = 0,
            GatewayUSB = 1,
            GatewayETH = 2,
            Module = 3,
            Muticast = 4
        }

        #region Properties

        public string NetworkInterface { get; set; }

        public int ObjectID
        {
            get
            {
                return _objectID;
            }
            set
            {
                _objectID = value;
            }
        }

        public string IPv6Address
        {
            get
            {
                return _ipv6Address;
            }
            set
            {
                _ipv6Address = value;
                CatchPropertyChange("IPv6Address");
            }
        }

        public string FactoryPSK
        {
            get
            {
                return _factoryPSK;
            }
            set
            {
                _factoryPSK = value;
                CatchPropertyChange("FactoryPSK");
            }
        }

        public NameValuePair Vendor
        {
            get
            {
                return _vendor;
            }
            set
            {
                _vendor = value;
            }
        }

        /// <summary>
        /// Reads and writes through _vendor, so it needs a non-null pair; both constructors create
        /// one.
        /// </summary>
        public int VendorID
        {
            get
            {
                return _vendor.Value;
            }
            set
            {
                _vendor.Value = value;
            }
        }

        public int ClassID
        {
            get
            {
                return _classID.Value;
            }
            set
            {
                _classID.Value = value;
            }
        }

        public string Version { get; set; }

        public string VendorName
        {
            get
            {
                return "Vendor: " + _vendor.ToString();
            }
        }

        public string ClassName
        {
            get
            {
                return veInVDProperties.VE.VectorElementName.Phrase;
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void CatchPropertyChange(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Builds fresh NameValuePair objects holding only the source's Value, so the copy does not
        /// share pairs with the source. ObjectID is not copied.
        /// </summary>
        public ZwirDevice(ZwirDevice device)
        {
            _vendor = new NameValuePair{ Value = device.VendorID };
            _classID = new NameValuePair{ Value = device.ClassID };
            IPv6Address = device.IPv6Address;
            FactoryPSK = device.FactoryPSK;
            NetworkInterface = device.NetworkInterface;
            Version = device.Version;
        }

        public ZwirDevice()
        {
            _vendor = new NameValuePair();
            _classID = new NameValuePair();
        }

        /// <summary>
        /// Gives "address%interface" when an IPv6 address is stored, for example "fe80::1" and
        /// "eth0" give "fe80::1%eth0". Otherwise it gives the interface name alone, which may be
        /// empty.
        /// </summary>
        internal static string GetGatewayID(VEProperties ve)
        {
            string interfaceName = GetInterface(ve);
            string ipv6Address = GetIPv6Address(ve);
            if (!String.IsNullOrEmpty(ipv6Address))
            {
                interfaceName = ipv6Address + ID_SEPARATOR + interfaceName;
            }
            return interfaceName;
        }

        internal static string GetInterface(VEProperties ve)
        {
            // Decodes the cell as ASCII and trims trailing NUL padding, so a zero-filled cell
            // gives an empty string.
            return Encoding.ASCII.GetString(ve.GetROMCell(NETWORK_INTERFACE_OFFSET).Value).TrimEnd('\0');
        }

        /// <summary>
        /// A device counts as included once its interface cell holds a non-NUL name.
        /// </summary>
        internal static bool IsIncluded(VEProperties ve)
        {
            return !String.IsNullOrEmpty(GetInterface(ve));
        }

        internal static string GetIPv6Address(VEProperties ve)
        {
            return Encoding.ASCII.GetString(ve.GetROMCell(NETWORK_IPV6_ADDRESS_OFFSET).Value).TrimEnd('\0');
        }

        internal static UInt32 GetPanid(VEProperties ve)
        {
            if (ve != null)
            {
                // Reads the first four bytes of the cell in machine byte order.
                return BitConverter.ToUInt32(ve.GetROMCell(PANID_OFFSET).Value, 0);
            }
            else
            {
                return DEFAULT_PAN_ID;
            }
        }

        internal static byte GetMaxHopCount(VEProperties ve)
        {
            // Only the first byte of the cell is used.
            return ve.GetROMCell(MAX_HOP_COUNT_OFFSET).Value[0];
        }

        internal static Int16 GetPower(VEProperties ve)
        {
            // Reads the first two bytes of the cell as a signed value.
            return BitConverter.ToInt16(ve.GetROMCell(RADIO_POWER_OFFSET).Value, 0);
        }
        
        internal static void SetPanid(VEProperties ve, UInt32 iPanid)
        {
            // Replaces the cell's array with the four bytes of the value.
            ve.GetROMCell(PANID_OFFSET).Value = BitConverter.GetBytes(iPanid);
        }

        internal static void SetGwId(VEProperties ve, int id)
        {
            ve.GetROMCell(GW_ID_OFFSET).Value = BitConverter.GetBytes(id);            
        }

        internal static void SetModulation(VEProperties ve, byte val)
        {
            // Writes into the existing array, so the cell must already hold at least one byte.
            ve.GetROMCell(RADIO_MODULATION_OFFSET).Value[0] = val;
        }

        internal static void SetFrequency(VEProperties ve, byte val)
        {
            ve.GetROMCell(RADIO_CHANNEL_OFFSET).Value[0] = val;
        }

        internal static void SetInterface(VEProperties ve, string s)
        {
            // Replaces the cell with exactly the string's ASCII bytes, with no NUL padding added;
            // characters outside ASCII become '?'.
            ve.GetROMCell(NETWORK_INTERFACE_OFFSET).Value = Encoding.ASCII.GetBytes(s);
        }

        internal static void SetIPv6Address(VEProperties ve, string s)
        {
            ve.GetROMCell(NETWORK_IPV6_ADDRESS_OFFSET).Value = Encoding.ASCII.GetBytes(s);
        }

        public static ZwirType WhichType(VEProperties ve)
        {
            return WhichType(ve.Class);
        }

        /// <summary>
        /// Checks ranges before exact codes: 600 gives Muticast, 101 to 500 give Module, 11 and 12
        /// are the two gateway kinds, and anything else, such as 100 or 13, is Undefined.
        /// </summary>
        public static ZwirType WhichType(int cid)
        {
            if (cid > 500)
            {
                return ZwirType.Muticast;
            }
            else if (cid > 100)
            {
                return ZwirType.Module;
            }
            else if (cid == 11)
            {
                return ZwirType.GatewayUSB;
            }
            else if (cid == 12)
            {
                return ZwirType.GatewayETH;
            }

            return ZwirType.Undefined;
        }

        /// <summary>
        /// Parse gateway data
        /// </summary>
        public bool Parse(byte[] data)
        {
            // Needs the 6-byte trailer plus room for text.
            if (data == null || data.Length < 8)
            {
                return false;
            }

            // Everything before the 6-byte trailer is NUL-separated ASCII text.
            string addresses = Encoding.ASCII.GetString(data, 0, data.Length - 6);
            
            // Empty entries are dropped, so repeated or trailing NULs do not add fields.
            List<string> vals = new List<string>(addresses.Split(new string[] { "\0" }, StringSplitOptions.RemoveEmptyEntries));
            // A list built from an array starts with capacity equal to its count, so this accepts
            // exactly two text fields.
            if (vals.Capacity == 2)
            {
                // PHY interface name, IPv6Address
                NetworkInterface = vals[0];
                IPv6Address = vals[1];
            }
            else
            {
                return false;
            }

            // Trailer layout, in machine byte order: vendor at length-6, class at length-4, then
            // two version bytes. For example, trailer bytes 05 02 give Version "2.5", because the
            // last byte is printed first.
            VendorID = BitConverter.ToUInt16(data, data.Length - 6);
            ClassID = BitConverter.ToUInt16(data, data.Length - 4);
            Version = data[data.Length - 1] + "." + data[data.Length - 2];

            return true;
        }

        public ZwirType WhichType()
        {
            return WhichType(ClassID);
        }

        /// <summary>
        /// Includes the device in the board's network; ZwirGateway and ZwirModule send their own
        /// inclusion. A plain device has no inclusion command, so it fails.
        /// </summary>
        /// <param name="c">Maximum time (in seconds) to wait to confirm the inclusion.</param>
        public virtual ExecutionStatus Include(NameValuePair c)
        {
            // The parameter is not used here. Subclasses that have an inclusion command override
            // this method.
            return new ExecutionStatus { Success = false, ErrorMessage = View.AddModule_Res.ErrorInclude };
        }

        public override void VeInVDFromCloneVE(VEProperties ve)
        {
            // The base call runs first. Class and object IDs are then copied from
            // veInVDProperties' standard ROM properties.
            base.VeInVDFromCloneVE(ve);

            ClassID = veInVDProperties.StandardROMObjectProperties.Class;
            ObjectID = veInVDProperties.StandardROMObjectProperties.ObjectId;
        }

        public override bool Equals(Device d)
        {
             // Both devices need veInVDProperties, but only the IPv6 strings are compared. Because
             // string == is used, two null addresses count as equal.
             return (d is ZwirDevice)
                    &&
                    (veInVDProperties != null)
                    && 
                    (d.veInVDProperties != null)
                    &&
                    IPv6Address == (d as ZwirDevice).IPv6Address; 
        }
    }
}
