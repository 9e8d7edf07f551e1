/*
 * Holds the radio and network settings of a ZWIR gateway, sends them to the PCB to include the
 * gateway, and writes them back to the device's ROM cache. The constructors fill the object from a
 * ROM-backed VE, a GatewayData record, a base ZwirDevice, or defaults. Radio channel and
 * modulation are always entries of two static NameValuePair lists built once by the static
 * constructor, and lookups go by the entry's Value, not its position. The PAN ID comes either from
 * ROM or from the tail of the IPv6 address. Include calls SendInclusion to pack a binary frame,
 * then waits for the PCB's one-byte status reply.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;

using VelviBex.AddModule.View;

namespace VelviBex.AddModule.DataObjects
{
    using Model = VelviBex.Model;

    /// <summary>
    /// Used by the ConfiguratorHomeGateway frame.
    /// </summary>
    public class ZwirGateway: ZwirDevice
    {
        /// <summary>
        /// Backing field for PanID and PanIDString; zero is treated as invalid by IsDataValid.
        /// </summary>
        private uint panID;

        /// <summary>
        /// These are positions in RadioChannelList and ModulationList, not channel or modulation
        /// Values: index 3 is the "867.3 MHz" entry (Value 102) and index 1 is "QPSK" (Value 1), so
        /// the lists must keep at least 4 and 2 entries.
        /// </summary>
        private static int DEFAULT_RADIO_CHANNEL_ID = 3;
        private static int DEFAULT_MODULATION_ID = 1;

        /// <summary>
        /// Runs once before any static member is used, so both lookup lists exist before any
        /// constructor or Get* method reads them.
        /// </summary>
        static ZwirGateway()
        {
            // Entry order does not follow Value: the 86x MHz entries use 0 and 100–102 while the
            // 90x–92x MHz entries use 1–10, so a Value must be mapped to its position through the
            // Get*Index methods, e.g. Value 1 ("906 MHz") sits at index 4.
            RadioChannelList = new ObservableCollection<NameValuePair>();
            RadioChannelList.Add(new NameValuePair() { Name = "868.3 MHz", Value = 0 });
            RadioChannelList.Add(new NameValuePair() { Name = "865.3 MHz", Value = 100 });
            RadioChannelList.Add(new NameValuePair() { Name = "866.3 MHz", Value = 101 });
            RadioChannelList.Add(new NameValuePair() { Name = "867.3 MHz", Value = 102 });
            RadioChannelList.Add(new NameValuePair() { Name = "906 MHz", Value = 1 });
            RadioChannelList.Add(new NameValuePair() { Name = "908 MHz", Value = 2 });
            RadioChannelList.Add(new NameValuePair() { Name = "910 MHz", Value = 3 });
            RadioChannelList.Add(new NameValuePair() { Name = "912 MHz", Value = 4 });
            RadioChannelList.Add(new NameValuePair() { Name = "914 MHz", Value = 5 });
            RadioChannelList.Add(new NameValuePair() { Name = "916 MHz", Value = 6 });
            RadioChannelList.Add(new NameValuePair() { Name = "918 MHz", Value = 7 });
            RadioChannelList.Add(new NameValuePair() { Name = "920 MHz", Value = 8 });
            RadioChannelList.Add(new NameValuePair() { Name = "922 MHz", Value = 9 });
            RadioChannelList.Add(new NameValuePair() { Name = "924 MHz", Value = 10 });


            ModulationList = new ObservableCollection<NameValuePair>();
            ModulationList.Add(new NameValuePair() { Name = "BPSK", Value = 0 });
            ModulationList.Add(new NameValuePair() { Name = "QPSK", Value = 1 });

        }

        /// <summary>
        /// determines what type of gateway VE is being configured - based on caller information
        /// </summary>
        /// <param name="veinvd"></param>
        public ZwirGateway(WELLERO.Model.VEInVDProperties veinvd)
        {
            // With a null argument nothing is set, leaving RadioChannel and Modulation null and
            // PanID at 0, which later fails IsDataValid.
            if (veinvd != null)
            {
                this.NetworkInterface = checked(GetInterface(veinvd.VE));
                this.IPv6Address = checked(GetIPv6Address(veinvd.VE));

                // Channel, modulation and PAN ID are read from the VE's ROM cells here, unlike the
                // other constructors, which take the PAN ID from the IPv6 address.
                this.RadioChannel = GetRadioChannel(veinvd.VE);
                this.Modulation = GetModulation(veinvd.VE);
                this.PanID = GetPanid(veinvd.VE);

                this.ObjectID = veinvd.StandardROMObjectProperties.ObjectId;
                this.ClassID = veinvd.StandardROMObjectProperties.Class;

                // Stored so SendInclusion and UpdateRom can later read power and hop count and
                // write changes back to this VE.
                this.veInVDProperties = veinvd;
            }
        }
        public ZwirGateway(GatewayData g) : base()
        {
            WELLERO.Model.VEProperties ve = g.ViewModel.VEProperties;
            VeInVDFromCloneVE(ve);
            // GatewayID must be set before PanIDFromIP, because setting it fills IPv6Address,
            // which that method parses; channel and modulation get the list defaults because null
            // is passed.
            this.GatewayID = g.GatewayId;
            PanIDFromIP();
            RadioChannel = GetRadioChannel(null);
            Modulation = GetModulation(null);

        }
        /// <summary>
        /// With no address set, PanIDFromIP normally ends in its catch and uses DEFAULT_PAN_ID.
        /// </summary>
        public ZwirGateway()
        {
            PanIDFromIP();
            RadioChannel = GetRadioChannel(null);
            Modulation = GetModulation(null);
        }
        public ZwirGateway(ZwirDevice device): base(device)
        {
            WELLERO.Model.VEProperties ve = null;
            // veInVDProperties is whatever the base copy constructor left; when present its ROM
            // channel and modulation are used, otherwise the defaults.
            if (veInVDProperties != null)
            {
                ve = veInVDProperties.VE;
            }
            RadioChannel = GetRadioChannel(ve);
            Modulation = GetModulation(ve);
            PanIDFromIP();
        }

        /// <summary>
        /// Builds the PAN ID by joining the last two colon-separated groups as text and parsing the
        /// result as hex, with no zero padding: "fe80::1:2" gives "1"+"2" = 0x12 (18), and "::1"
        /// gives ""+"1" = 1.
        /// </summary>
        private void PanIDFromIP()
        {
            //parse and take last 2 halfwords of IP and convert to uint32
            try
            {
                string[] parts = IPv6Address.Split(':');
                // A single group (no colon) is parsed alone; a null address, a non-hex group or
                // more than eight joined hex digits makes the conversion throw.
                if (parts.Length > 1)
                    PanID = Convert.ToUInt32(checked(parts[parts.Length - 2] + parts[parts.Length - 1]), 16);
                else
                    PanID = Convert.ToUInt32((parts[(parts.Length - 1)]), 16);
            }
            catch (Exception)
            {
                // Any failure above lands here, so PanID always ends with a value.
                PanID = DEFAULT_PAN_ID;
            }
        }

        private static ObservableCollection<NameValuePair> rchannel;
        /// <summary>
        /// Static and settable: replacing the collection changes lookups for every gateway and
        /// module at once, and the default indices must still fit the new list.
        /// </summary>
        public static ObservableCollection<NameValuePair> RadioChannelList
        {
            get { return rchannel; }
            set { rchannel = value; }
        }
        private static ObservableCollection<NameValuePair> modulation;
        public static ObservableCollection<NameValuePair> ModulationList
        {
            get { return modulation; }
            set { modulation = value; }
        }


        /// <summary>
        /// Compares each entry's Value with byte 0 of the modulation ROM cell and returns the first
        /// match; a null VE or no match yields the QPSK default.
        /// </summary>
        internal static NameValuePair GetModulation(WELLERO.Model.VEProperties ve)
        {
            if (ve != null)
            {
                foreach (NameValuePair element in ModulationList)
                {
                    if (element.Value == ve.GetROMCell(RADIO_MODULATION_OFFSET).Value[0])
                        return element;
                }
            }
            return ModulationList[DEFAULT_MODULATION_ID];
        }

        /// <summary>
        /// Same lookup as GetModulation for the channel ROM cell: a ROM byte of 101 returns the
        /// "866.3 MHz" entry, a byte of 50 returns the default entry at index 3.
        /// </summary>
        internal static NameValuePair GetRadioChannel(WELLERO.Model.VEProperties ve)
        {
            if (ve != null)
            {
                foreach (NameValuePair element in RadioChannelList)
                {
                    if (element.Value == ve.GetROMCell(RADIO_CHANNEL_OFFSET).Value[0])
                        return element;
                }
            }
            return RadioChannelList[DEFAULT_RADIO_CHANNEL_ID];
        }

        /// <summary>
        /// Gets index of the specified modulation in ModulationList, default used if not found
        /// </summary>
        /// <param name="p">Modulation to lookup</param>
        /// <returns>Index</returns>
        internal static int GetModulationIndex(NameValuePair p)
        {
            int i = 0;
            foreach (NameValuePair element in ModulationList)
            {
                // Match is by Value, so a pair built elsewhere with the same Value but a different
                // Name is still found.
                if (element.Value == p.Value)
                    return i;
                i=checked(i+1);
            }
            return DEFAULT_MODULATION_ID;
        }
        /// <summary>
        /// Gets index of the modulation in ZWIR device, default used if not found
        /// </summary>
        /// <param name="ve"></param>
        /// <returns>Index</returns>
        internal static int GetModulationIndex(WELLERO.Model.VEProperties ve)
        {
            // Only reads the ROM when IsIncluded accepts the VE; otherwise the default index is
            // returned without touching the ROM.
            if (IsIncluded(ve))
            {
                int i = 0;
                foreach (NameValuePair element in ModulationList)
                {
                    if (element.Value == ve.GetROMCell(RADIO_MODULATION_OFFSET).Value[0])
                        return i;
                    i = checked(i + 1);
                }
            }
            return DEFAULT_MODULATION_ID;
        }

        /// <summary>
        /// Gets index of the specified RF channel in RadioChannelList, default used if not found
        /// </summary>
        /// <param name="p">RF channel to lookup</param>
        /// <returns>Index</returns>
        internal static int GetRadioChannelIndex(NameValuePair p)
        {
            int i = 0;
            foreach (NameValuePair element in RadioChannelList)
            {
                if (element.Value == p.Value)
                    return i;
                i = checked(i + 1);
            }
            return DEFAULT_RADIO_CHANNEL_ID;
        }
        /// <summary>
        /// Gets index of the RF channel in ZWIR gateway, default used if not found
        /// </summary>
        /// <param name="ve"></param>
        /// <returns>Index</returns>
        internal static int GetRadioChannelIndex(WELLERO.Model.VEProperties ve)
        {
            int i = 0;
            foreach (NameValuePair element in RadioChannelList)
            {
                // The position counted here is the list position: a ROM byte of 3 ("910 MHz")
                // returns index 6.
                if (element.Value == ve.GetROMCell(RADIO_CHANNEL_OFFSET).Value[0])
                    return i;
                i = checked(i + 1);
            }
            return DEFAULT_RADIO_CHANNEL_ID;
        }

        /// <summary>
        /// Combines address and interface as "address%interface", e.g. "fe80::1%eth0"; with no IPv6
        /// address only the interface text is returned.
        /// </summary>
        public string GatewayID
        {
            get
            {
                string s = NetworkInterface;
                if (!String.IsNullOrEmpty(IPv6Address))
                {
                    s = IPv6Address + '%' + s;
                }
                return s;
            }
            set
            {
                // Reverses the getter: "eth0" sets only the interface and clears the address,
                // "fe80::1%eth0" splits into address and interface, and any parts after the second
                // are ignored; a null value throws.
                string[] parts = value.Split('%');
                if (parts.Length == 1)
                {
                    NetworkInterface = parts[0];
                    IPv6Address = "";
                }
                else if (parts.Length > 1)
                {
                    NetworkInterface = parts[1];
                    IPv6Address = parts[0];
                }
            }
        }

        /// <summary>
        /// Produces "interface/address", a different separator and order from GatewayID.
        /// </summary>
        public override string ToString()
        {
            return (this.NetworkInterface + "/" + this.IPv6Address);
        }

        public UInt32 PanID
        {
            get { return this.panID; }
            set { this.panID = value; }
        }
        public string PanIDString
        {
            // Shows the ID as uppercase hex with a 0x prefix, e.g. 6699 becomes "0x1A2B".
            get { return "0x" + this.panID.ToString("X"); }
            set
            {
                // Convert.ToUInt32 with base 16 accepts the 0x prefix, so "0x1A" and "26" both
                // store 26; text that does not parse throws and leaves panID unchanged.
                if (value.StartsWith("0x") || value.StartsWith("0X"))
                    this.panID = Convert.ToUInt32(value, 16); //hex
                else
                    this.panID = Convert.ToUInt32(value, 10); //decimal
            }
        }

        private NameValuePair _radioChannel;
        public NameValuePair RadioChannel
        {
            get
            {
                return _radioChannel;
            }
            set
            {
                _radioChannel = value;
            }
        }

        private NameValuePair _modulation;
        public NameValuePair Modulation
        {
            get
            {
                return _modulation;
            }
            set
            {
                _modulation = value;
            }
        }

        /// <summary>
        /// A USB gateway needs only a nonzero PAN ID, an Ethernet gateway also needs interface,
        /// address and factory PSK, and any other type returned by WhichType is never valid.
        /// </summary>
        public override bool IsDataValid()
        {
            if (WhichType() == ZwirType.GatewayUSB)
            {
                if (PanID != 0)
                {
                    return true;
                }
            }
            else if (WhichType() == ZwirType.GatewayETH)
            {
                if ((PanID > 0) && !String.IsNullOrWhiteSpace(NetworkInterface) &&
                    !String.IsNullOrWhiteSpace(IPv6Address) && !String.IsNullOrWhiteSpace(FactoryPSK))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Calls ConToPcb to send a SendZwirGatewayInclusion instruction to PCB
        /// </summary>
        private void SendInclusion()
        {
            // Frame layout: interface, IPv6 address and PSK as ASCII each followed by one zero
            // byte, then PanID (4 bytes), channel (2), power (2), modulation (1) and max hop count
            // (1).
            byte[] newIf = Encoding.ASCII.GetBytes(NetworkInterface);
            byte[] newip = Encoding.ASCII.GetBytes(IPv6Address);
            byte[] pk = Encoding.ASCII.GetBytes(FactoryPSK);

            // Example: "eth0", "fe80::1" and a 16-character PSK give 4+1+7+1+16+1+4+2+2+1+1 = 40
            // bytes; the new array is zero-filled, so the skipped +1 slots become the string
            // terminators.
            int totalLen = checked(newIf.Length + 1 + newip.Length + 1 + pk.Length + 1 + 4 +2 +2+1+1);
            byte[] toSend = new byte[totalLen];
            int eachLen = 0;

            Buffer.BlockCopy(newIf, 0, toSend, eachLen, newIf.Length);
            eachLen = checked(eachLen + (newIf.Length + 1));

            Buffer.BlockCopy(newip, 0, toSend, eachLen, newip.Length);
            eachLen = checked(eachLen + (newip.Length + 1));

            Buffer.BlockCopy(pk, 0, toSend, eachLen, pk.Length);
            eachLen = checked(eachLen + (pk.Length + 1));

            // BitConverter writes the numbers in the host's byte order.
            Buffer.BlockCopy(BitConverter.GetBytes(PanID), 0,
                toSend, eachLen, 4);
            eachLen = checked(eachLen + 4);

            // The checked casts throw OverflowException if a Value does not fit the field width;
            // Include catches this and reports the exception's message.
            UInt16 rChan = checked((UInt16)RadioChannel.Value);

            // Requires veInVDProperties to be set, because power and hop count come from the VE's
            // ROM rather than from this object's fields.
            short pow = GetPower(veInVDProperties.VE);
            byte maxHop = GetMaxHopCount(veInVDProperties.VE);

            Buffer.BlockCopy(BitConverter.GetBytes(rChan), 0,
                toSend, eachLen, 2);
            eachLen = checked(eachLen + 2);

            Buffer.BlockCopy(BitConverter.GetBytes(pow), 0,
                toSend, eachLen, 2);
            eachLen = checked(eachLen + 2);

            byte modulation = checked((byte)Modulation.Value);

            toSend[eachLen] = modulation;
            // The pre-increment puts the hop count in the final byte, right after modulation,
            // which exactly fills totalLen.
            toSend[++eachLen] = maxHop;

            Model.ConToPcb.Singleton.SendZwirGatewayInclusion(toSend);
        }

        /// <summary>
        /// Attempts to include new ZWIR gateway in the system.
        /// </summary>
        /// <param name="c">Maximum time (in seconds) to wait to confirm the inclusion.</param>
        /// <returns>True if success</returns>
        public override ExecutionStatus Include(NameValuePair c)
        {
            // The returned status carries the outcome instead of an exception: the send and the
            // wait are both inside the try, so packing errors also end as a failed status.
            ExecutionStatus ret = new ExecutionStatus();
            try
            {
                SendInclusion();
                byte[] response = null;
                // The NameValuePair's Value is taken as the timeout in seconds; its Name is not
                // used.
                int maxWait = c.Value;
                ret.Success = Model.ConToPcb.Singleton.WaitForEvent(
                    Model.RecCommandsEvents.ZwirGatewayInclusionStatus,
                    TimeSpan.FromSeconds(maxWait),
                    out response);
                // A false result from WaitForEvent is reported as a timeout; otherwise the reply
                // must be exactly one byte, where 0 means success.
                if (!ret.Success)
                {
                    ret.ErrorMessage = AddModule_Res.ErrorTimeoutDuringWaitingForPCBConfirmation;
                }
                else if (response.Length != 1)
                {
                    ret.Success = false;
                    ret.ErrorMessage = AddModule_Res.ErrorPCBReturnedInvalidDataStructure;
                }
                else if (response[0] != 0)
                {
                    // Codes 1 and 2 have their own messages; any other nonzero code is appended to
                    // a generic text, e.g. 7 gives ErrorInclude followed by "7".
                    if (response[0] == 1)
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorGatewayInclude1;
                    }
                    else if (response[0] == 2)
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorGatewayInclude2;
                    }
                    else
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorInclude + response[0];
                    }
                }
            }
            catch (System.IO.IOException)
            {
                // I/O errors on the PCB connection get a fixed connection message, while every
                // other exception passes its own message through.
                ret.Success = false;
                ret.ErrorMessage = AddModule_Res.ErrorConToPCB;
            }
            catch (Exception e)
            {
                ret.Success = false;
                ret.ErrorMessage = e.Message;
            }
            return ret;
        }

        /// <summary>
        /// Updates cache (ROM) to correspond to all changes made while configuring the VE.
        /// </summary>
        public override void UpdateRom()
        {
            // Writes back only when the ROM object's Tag is 1; otherwise the edited values stay
            // only in this object.
            if (veInVDProperties.StandardROMObjectProperties.Tag == 1)
            {
                WELLERO.Model.VEProperties ve = veInVDProperties.VE;

                SetInterface(ve, NetworkInterface);
                // Channel Values go up to 102, so the narrowing to a byte is checked but fits for
                // every entry in the built-in list.
                SetFrequency(ve, checked((byte)RadioChannel.Value));
                SetModulation(ve, checked((byte)Modulation.Value));
                SetPanid(ve, PanID);
                SetIPv6Address(ve, IPv6Address);
            }
        }
    }
}
