/*
 * Edits the ZWIR network settings of one VEInVDProperties object, sends the inclusion request to
 * the board through ConToPcb.Singleton, and writes the accepted settings back into that object's
 * ROM cells. Combo-box handlers and bound properties fill the selections, and IsDataValid checks
 * them. SendZwirInclusion packs them into a byte vector, and WaitForZwirInclusionStatus waits for
 * the reply. UpdateRFMRegisteredStateInVE then stores the result. The class-based WhichType
 * decision picks the branch in each of these steps. Gateway choices for modules come from scanning
 * every ZWIR gateway object held by the CorrelationsManager. The shared radio channel and
 * modulation lists map the codes stored in ROM to display names.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELLERO.Model;
using System.Windows.Controls;
using VelviBex.Model;
using System.Globalization;
using System.ComponentModel;

namespace VelviBex.ViewModel
{
    /// <summary>
    /// Binds to a view through INotifyPropertyChanged, but only IP6Address, PANID and FactoryPSK
    /// raise change events; the lists and GatewayData do not.
    /// </summary>
    public class InclusionZWIRViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The object being included; every ROM read and write in the instance methods goes to it.
        /// </summary>
        VEInVDProperties ve;
        /// <summary>
        /// Source of all objects scanned by UpdateGateways.
        /// </summary>
        CorrelationsManager cm;
        /// <summary>
        /// Set only by the combo handlers below; the GatewayETH paths dereference these selections,
        /// so they must be chosen before sending or updating.
        /// </summary>
        DataItem networkInterfaceData;
        string ip6Address;
        DataItem radioChannelData;
        DataItem modulationData;
        /// <summary>
        /// Held as text so the user can type decimal or 0x-prefixed hex; PanidToInt converts it
        /// when needed.
        /// </summary>
        string panid;
        string factoryPSK;

        public ObservableCollection<GatewaysDataItem> GatewaysList { get; set; }
        public ObservableCollection<DataItem> NetworkList { get; set; }
        /// <summary>
        /// Static and filled once by the static constructor, so every instance and the static name
        /// lookups share the same channel list.
        /// </summary>
        public static ObservableCollection<DataItem> RadioChannelList { get; set; }
        public static ObservableCollection<DataItem> ModulationList { get; set; }
        public GatewaysDataItem GatewayData { get; set; }

        #region Property Changed

        // here it is: the change event
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        // gets called in the property setter
        private void CatchPropertyChange(string property)
        {
            // here's the invocation/implementation of the change event
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Setter raises PropertyChanged so a bound text box refreshes when code, e.g.
        /// GenerateMulticastAddress, assigns the address.
        /// </summary>
        public string IP6Address
        {
            get
            {
                return ip6Address;
            }
            set
            {
                ip6Address = value;
                CatchPropertyChange("IP6Address");
            }
        }

        public string PANID
        {
            get
            {
                return panid;
            }
            set
            {
                panid = value;
                CatchPropertyChange("PANID");
            }
        }

        public string FactoryPSK
        {
            get
            {
                return factoryPSK;
            }
            set
            {
                factoryPSK = value;
                CatchPropertyChange("FactoryPSK");
            }
        }
        #endregion
        /// <summary>
        /// Filled by WaitForNetworkInterfacesReport and split by UpdateNetworkInterfaces, so the
        /// report must arrive before the list is rebuilt.
        /// </summary>
        string networksString;    //string received from the HMI with all the network interfaces

        #region Constants

        /// <summary>
        /// Indices of the ROM cells in the object's VE that hold each inclusion setting; getters
        /// and setters below share them so reads match writes.
        /// </summary>
        static int NETWORK_INTERFACE_OFFSET = 9;
        static int NETWORK_IPV6_ADDRESS_OFFSET = 10;
        static int RADIO_FREQUENCY_OFFSET = 11;
        static int RADIO_MODULATION_OFFSET = 12;
        static int PANID_OFFSET = 13;
        static int RADIO_POWER_OFFSET = 14;
        static int MAX_HOP_COUNT_OFFSET = 15;
        static int GW_ID_OFFSET = 17;
        static int MA_PREFIX_OFFSET = 18;
        #endregion

        /// <summary>
        /// Builds the shared lists once per type; each Value is the code stored in the ROM cell and
        /// sent on the wire, and Name is what the combo boxes show.
        /// </summary>
        static InclusionZWIRViewModel()
        {
            RadioChannelList = new ObservableCollection<DataItem>();
            RadioChannelList.Add(new DataItem() { Name = "865.3 MHz", Value = 100 });
            RadioChannelList.Add(new DataItem() { Name = "866.3 MHz", Value = 101 });
            RadioChannelList.Add(new DataItem() { Name = "867.3 MHz", Value = 102 });
            RadioChannelList.Add(new DataItem() { Name = "906 MHz", Value = 1 });
            RadioChannelList.Add(new DataItem() { Name = "908 MHz", Value = 2 });
            RadioChannelList.Add(new DataItem() { Name = "910 MHz", Value = 3 });
            RadioChannelList.Add(new DataItem() { Name = "912 MHz", Value = 4 });
            RadioChannelList.Add(new DataItem() { Name = "914 MHz", Value = 5 });
            RadioChannelList.Add(new DataItem() { Name = "916 MHz", Value = 6 });
            RadioChannelList.Add(new DataItem() { Name = "918 MHz", Value = 7 });
            RadioChannelList.Add(new DataItem() { Name = "920 MHz", Value = 8 });
            RadioChannelList.Add(new DataItem() { Name = "922 MHz", Value = 9 });
            RadioChannelList.Add(new DataItem() { Name = "924 MHz", Value = 10 });
            ModulationList = new ObservableCollection<DataItem>();
            ModulationList.Add(new DataItem() { Name = "BPSK", Value = 0 });
            ModulationList.Add(new DataItem() { Name = "QPSK", Value = 1 });
        }
        
        /// <summary>
        /// Starts with empty interface and gateway lists and a hex-prefixed default PANID string,
        /// so PanidToInt succeeds before the user edits it.
        /// </summary>
        public InclusionZWIRViewModel(VEInVDProperties ve, CorrelationsManager cm)
        {
            NetworkList = new ObservableCollection<DataItem>();
            GatewaysList = new ObservableCollection<GatewaysDataItem>();
            panid = "0xCAAC";
            this.ve = ve;
            this.cm = cm;
        }

        /// <summary>
        /// Serializes the current settings and sends them to the board; GatewayUSB and multicast
        /// objects send nothing here, and their status is faked in WaitForZwirInclusionStatus.
        /// Strings go as ASCII followed by one zero byte each, then fixed-size numbers in host byte
        /// order via BitConverter.
        /// </summary>
        public void SendZwirInclusion()
        {
            byte[] networkInterface, ip6Address, psk;
            uint panid;
            ushort frequency;
            byte modulation;
            short power;
            byte hopCount;
            switch (WhichType())
            {
                // Nothing is sent for a USB gateway; the matching wait reports success at once.
                case ZwirType.GatewayUSB:
                    break;
                case ZwirType.GatewayETH:
                    // Uses the user's selections and typed text; power and hop count come from
                    // this object's own ROM cells.
                    networkInterface = ASCIIEncoding.ASCII.GetBytes(networkInterfaceData.Name);
                    ip6Address = ASCIIEncoding.ASCII.GetBytes(this.ip6Address);
                    psk = ASCIIEncoding.ASCII.GetBytes(this.factoryPSK);
                    panid = PanidToInt();
                    frequency = (ushort)radioChannelData.Value;
                    power = GetPower();
                    hopCount = GetMaxHopCount();
                    modulation = (byte)modulationData.Value;
                    // Three strings plus one terminator each, then uint PANID, ushort frequency,
                    // short power and two single bytes; e.g. interface "eth0" (4), address
                    // "fd00::1" (7) and an 8-byte PSK give 4+1+7+1+8+1+4+2+2+1+1 = 32 bytes.
                    int vectorLength = networkInterface.Length + 1 + ip6Address.Length + 1 + psk.Length + 1 + sizeof(uint) + sizeof(ushort) + sizeof(short) + sizeof(byte) + sizeof(byte);
                    byte[] Data = new byte[vectorLength];
                    int vectorIndex = 0;
                    // Advancing one extra byte leaves a zero in the freshly allocated array, which
                    // acts as the string terminator.
                    Buffer.BlockCopy(networkInterface, 0, Data, vectorIndex, networkInterface.Length);
                    vectorIndex += networkInterface.Length + 1;
                    Buffer.BlockCopy(ip6Address, 0, Data, vectorIndex, ip6Address.Length);
                    vectorIndex += ip6Address.Length + 1;
                    Buffer.BlockCopy(psk, 0, Data, vectorIndex, psk.Length);
                    vectorIndex += psk.Length + 1;
                    // BitConverter writes in host byte order; the receiver must read the same
                    // order.
                    Buffer.BlockCopy(BitConverter.GetBytes(panid), 0, Data, vectorIndex, sizeof(uint));
                    vectorIndex += sizeof(uint);
                    Buffer.BlockCopy(BitConverter.GetBytes(frequency), 0, Data, vectorIndex, sizeof(ushort));
                    vectorIndex += sizeof(ushort);
                    Buffer.BlockCopy(BitConverter.GetBytes(power), 0, Data, vectorIndex, sizeof(short));
                    vectorIndex += sizeof(short);
                    // Modulation comes before hop count; the last byte is written without
                    // advancing, filling the vector exactly.
                    Data[vectorIndex++] = modulation;
                    Data[vectorIndex] = hopCount;
                    ConToPcb.Singleton.SendZwirGatewayInclusion(Data);
                    break;
                case ZwirType.Module:
                    // A module whose chosen gateway is a USB gateway (class 11) gets the full
                    // layout with the gateway's stored PANID, frequency and modulation; any other
                    // gateway gets the shorter layout from the else branch.
                    if (GatewayData.ClassId == 11)
                    {
                        byte[] gwInterface = ASCIIEncoding.ASCII.GetBytes(GatewayData.Interface);
                        ip6Address = ASCIIEncoding.ASCII.GetBytes(this.ip6Address);
                        psk = ASCIIEncoding.ASCII.GetBytes(this.factoryPSK);
                        // These come from the gateway's ROM cells as read by UpdateGateways, not
                        // from this object's combos, so the module joins the gateway's radio
                        // settings.
                        panid = GatewayData.Panid;
                        frequency = GatewayData.Frequency;
                        modulation = GatewayData.Modulation;
                        power = GetPower();
                        hopCount = GetMaxHopCount();

                        int vlength = gwInterface.Length + 1 + ip6Address.Length + 1 + psk.Length + 1 + sizeof(uint) + sizeof(ushort) + sizeof(short) + sizeof(byte) + sizeof(byte);
                        byte[] data = new byte[vlength];
                        int vindex = 0;
                        Buffer.BlockCopy(gwInterface, 0, data, vindex, gwInterface.Length);
                        vindex += gwInterface.Length + 1;
                        Buffer.BlockCopy(ip6Address, 0, data, vindex, ip6Address.Length);
                        vindex += ip6Address.Length + 1;
                        Buffer.BlockCopy(psk, 0, data, vindex, psk.Length);
                        vindex += psk.Length + 1;
                        Buffer.BlockCopy(BitConverter.GetBytes(panid), 0, data, vindex, sizeof(uint));
                        vindex += sizeof(uint);
                        Buffer.BlockCopy(BitConverter.GetBytes(frequency), 0, data, vindex, sizeof(ushort));
                        vindex += sizeof(ushort);
                        Buffer.BlockCopy(BitConverter.GetBytes(power), 0, data, vindex, sizeof(short));
                        vindex += sizeof(short);
                        data[vindex++] = modulation;
                        data[vindex] = hopCount;
                        // The true flag tells the board which of the two module layouts follows.
                        ConToPcb.Singleton.SendZwirModuleInclusion(true, data);
                    }
                    else
                    {
                        byte[] gwInterface = ASCIIEncoding.ASCII.GetBytes(GatewayData.Interface);
                        byte[] addr = ASCIIEncoding.ASCII.GetBytes(GatewayData.Address);
                        ip6Address = ASCIIEncoding.ASCII.GetBytes(this.ip6Address);
                        psk = ASCIIEncoding.ASCII.GetBytes(this.factoryPSK);
                          
                        power = GetPower();
                        hopCount = GetMaxHopCount();

                        // Adds the gateway address string but leaves out PANID, frequency and
                        // modulation; the two fixed fields are the short power and one hop-count
                        // byte.
                        int vlength = gwInterface.Length + 1 + addr.Length + 1 +ip6Address.Length + 1 + psk.Length + 1 + sizeof(ushort) + sizeof(byte);
                        byte[] data = new byte[vlength];
                        int vindex = 0;
                        Buffer.BlockCopy(gwInterface, 0, data, vindex, gwInterface.Length);
                        vindex += gwInterface.Length + 1;
                        Buffer.BlockCopy(addr, 0, data, vindex, addr.Length);
                        vindex += addr.Length + 1;
                        Buffer.BlockCopy(ip6Address, 0, data, vindex, ip6Address.Length);
                        vindex += ip6Address.Length + 1;
                        Buffer.BlockCopy(psk, 0, data, vindex, psk.Length);
                        vindex += psk.Length + 1;
                        Buffer.BlockCopy(BitConverter.GetBytes(power), 0, data, vindex, sizeof(short));
                        vindex += sizeof(short);
                        // No modulation byte in this layout, so hop count follows power directly.
                        data[vindex] = hopCount;
                        ConToPcb.Singleton.SendZwirModuleInclusion(false, data);
                    }
                    break;
                // Multicast objects send no request; their status is faked as success.
                case ZwirType.Muticast:
                    break;
            }
        }

        /// <summary>
        /// Waits for the board's reply matching the object type and returns it in retData; doBreak
        /// is passed to WaitForEvent so a caller can abort. USB gateways and multicast objects get
        /// success at once with a single zero byte, while an Unknown type returns false and retData
        /// stays null.
        /// </summary>
        public bool WaitForZwirInclusionStatus(out byte[] retData, TimeSpan timeout, ref bool doBreak)
        {
            byte[] data = null;
            retData = null;
            bool b = false;
            switch (WhichType())
            {
                case ZwirType.GatewayUSB:
                    data = new byte[1];
                    data[0] = 0;
                    b = true;
                    break;
                case ZwirType.GatewayETH:
                    b = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.ZwirGatewayInclusionStatus, timeout, out data, ref doBreak);
                    break;
                case ZwirType.Module:
                    b = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.ZwirModuleInclusionStatus, timeout, out data, ref doBreak);
                    break;
                case ZwirType.Muticast:
                    b = true;
                    data = new byte[1];
                    data[0] = 0;
                    break;
            }
            // retData is set only on success, so callers get null after a timeout.
            if (b)
            {
                retData = data;
            }
            return b;
        }

        /// <summary>
        /// Records the inclusion result in the object's Tag (1 or 0) and, only on success, copies
        /// the settings into ROM cells so GetInterface and IsIncluded later see the object as
        /// included.
        /// </summary>
        public void UpdateRFMRegisteredStateInVE(bool successful)
        {
            byte flag = successful?(byte)1:(byte)0;
            ve.StandardROMObjectProperties.Tag=flag;
            if (successful)
            {
                switch (WhichType())
                {
                    // An Ethernet gateway keeps the settings the user chose.
                    case ZwirType.GatewayETH:
                        SetInterface(networkInterfaceData.Name);
                        SetFrequency((byte)radioChannelData.Value);
                        SetModulation((byte)modulationData.Value);
                        SetPanid(PanidToInt());
                        break;
                    // Modules and multicast objects inherit the selected gateway's radio settings
                    // and also store its object ID; GatewayData must be set here even for
                    // multicast.
                    case ZwirType.Module:
                    case ZwirType.Muticast:
                        SetInterface(GatewayData.Interface);
                        SetFrequency(GatewayData.Frequency);
                        SetModulation(GatewayData.Modulation);
                        SetPanid(GatewayData.Panid);
                        SetGwId(GatewayData.ID);
                        break;
                }
                // Runs for every type on success, including USB gateways, which write nothing else
                // here.
                SetIPv6Address(ip6Address);
            }
        }

        #region Visual Handlers

        /// <summary>
        /// Each handler stores the combo's current item; a null selection is stored as null.
        /// </summary>
        internal void NetworkAdapterChanged(System.Windows.Controls.ComboBox combo1)
        {
            networkInterfaceData = (DataItem)combo1.SelectedItem;
        }
        internal void RadioChannelChanged(System.Windows.Controls.ComboBox combo1)
        {
            radioChannelData = (DataItem)combo1.SelectedItem;
        }
        internal void ModulationChanged(System.Windows.Controls.ComboBox combo1)
        {
            modulationData = (DataItem)combo1.SelectedItem;
        }

        /// <summary>
        /// First of three calls that must run in order: query, then WaitForNetworkInterfacesReport,
        /// then UpdateNetworkInterfaces.
        /// </summary>
        internal void SendNetworkInterfacesQuery()
        {
            ConToPcb.Singleton.SendNetworkInterfacesQuery();
        }
        /// <summary>
        /// Rebuilds NetworkList from the report, one item per non-empty line with Value set to its
        /// position; e.g. "eth0\r\nwlan0\n" gives eth0=0 and wlan0=1.
        /// </summary>
        internal void UpdateNetworkInterfaces()
        {
            List<string> networkInterfaceStrings =
                new List<string>(networksString.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
            int j = 0;
            NetworkList.Clear();
            foreach (string s in networkInterfaceStrings)
            {
                NetworkList.Add(new DataItem() { Name = s, Value = j });
                j++;
            }
        }
        /// <summary>
        /// Throws when no payload arrived rather than leaving networksString stale; otherwise
        /// decodes it as ASCII and returns WaitForEvent's result.
        /// </summary>
        internal bool WaitForNetworkInterfacesReport(TimeSpan timeSpan, ref bool iDoBreak)
        {
            byte[] data;
            bool b = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.NetworkInterfacesReport, timeSpan, out data, ref iDoBreak);
            if (data == null)
                throw new Exception("NoInterfaces");
            networksString = ASCIIEncoding.ASCII.GetString(data);
            return b;
        }

        /// <summary>
        /// Returns the list position of the first item whose name matches exactly; a missing name
        /// makes First throw, which is caught so the result falls back to 0, the first entry.
        /// </summary>
        internal int GetNetworkIndex(string networkInterface )
        {
            int index;
            try
            {
                index = (NetworkList.Select((DataItem item, int i) => new { Item = item, Index = i }).First(x => x.Item.Name == networkInterface)).Index;
            }
            catch (Exception)
            {
                index = 0;
            }
            return index;
        }

        internal void GatewaysChanged(System.Windows.Controls.ComboBox combo1)
        {
            GatewayData = (GatewaysDataItem)combo1.SelectedItem;            
        }

        /// <summary>
        /// Lists every ZWIR gateway object (USB or Ethernet) known to the CorrelationsManager that
        /// has a stored interface and address, i.e. one already included. Value counts only the
        /// added items, so it matches each item's position in GatewaysList.
        /// </summary>
        internal void UpdateGateways()
        {
            GatewaysList.Clear();
            int i = 0;
            foreach (IRomObject obj in cm.IdsToReferences.Values)
            {
                if (obj is VEInVDProperties)
                {
                    // This local shadows the field; the reads below are from the gateway object,
                    // not from the object being included.
                    VEInVDProperties ve = (VEInVDProperties)obj;
                    if (ve.StandardROMObjectProperties.Protocol == VEProtocol.ZWIR.ToString()
                        && (WhichType(ve) == ZwirType.GatewayETH || WhichType(ve) == ZwirType.GatewayUSB))
                    {
                        GatewaysDataItem gdi = new GatewaysDataItem()
                        {
                            Interface = GetInterface(ve),
                            Address = GetIPv6Address(ve),
                            Frequency = GetFrequencyValue(ve),
                            Modulation = GetModulationValue(ve),
                            Panid = GetPanid(ve),
                            ID = ve.StandardROMObjectProperties.ObjectId,
                            ClassId = ve.StandardROMObjectProperties.Class,
                            Value = i
                        };
                        if ((!string.IsNullOrWhiteSpace(gdi.Address)) && (!string.IsNullOrWhiteSpace(gdi.Interface)))
                        {
                            GatewaysList.Add(gdi);
                            i++;
                        }
                    }
                }
            }
        }

        #region Utility

        /// <summary>
        /// Maps the object's class number to a ZWIR role; &gt;500 is tested before &gt;100, so
        /// class 600 is Muticast, 150 is Module, and anything 100 or lower other than 11 and 12 is
        /// Unknown.
        /// </summary>
        private ZwirType WhichType(VEInVDProperties ve)
        {
            if (ve.StandardROMObjectProperties.Class == 11)
            {
                return ZwirType.GatewayUSB;
            }
            else if (ve.StandardROMObjectProperties.Class == 12)
            {
                return ZwirType.GatewayETH;
            }
            else if (ve.StandardROMObjectProperties.Class > 500)
            {
                return ZwirType.Muticast;
            }
            else if (ve.StandardROMObjectProperties.Class > 100)
            {
                return ZwirType.Module;
            }
            else
            {
                return ZwirType.Unknown;
            }
        }
        public enum ZwirType
        {
            Unknown,
            GatewayUSB,
            GatewayETH,
            Module,
            Muticast
        }
        public ZwirType WhichType()
        {
            return WhichType(ve);
        }
        public int ClassID { get { return ve.StandardROMObjectProperties.Class; } }
        /// <summary>
        /// Getter with a side effect: a blank PSK is replaced by a built-in default before
        /// checking. Both gateway types first require a parseable PANID; Ethernet gateways also
        /// need an adapter and an address, modules need a gateway with interface and address plus
        /// an address, and multicast needs a gateway and an address.
        /// </summary>
        public bool IsDataValid
        {
            get
            {
                if (string.IsNullOrWhiteSpace(factoryPSK))
                {
                    factoryPSK = "homer123";
                }
                switch (WhichType())
                {
                    case ZwirType.GatewayUSB:
                        try
                        {
                            this.PanidToInt();
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                        if (!string.IsNullOrWhiteSpace(factoryPSK))
                            return true;
                        break;
                    case ZwirType.GatewayETH:
                        try
                        {
                            this.PanidToInt();
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                        if ((networkInterfaceData != null) && (!string.IsNullOrWhiteSpace(networkInterfaceData.Name)) && 
                            (!string.IsNullOrWhiteSpace(ip6Address)) &&
                                 (!string.IsNullOrWhiteSpace(factoryPSK)) )
                            return true;
                        break;
                    case ZwirType.Module:
                        if (GatewayData!=null && !string.IsNullOrWhiteSpace(GatewayData.Interface) && !string.IsNullOrWhiteSpace(GatewayData.Address) &&
                            !string.IsNullOrWhiteSpace(factoryPSK)  && !string.IsNullOrWhiteSpace(ip6Address))
                            return true;
                        break;
                    case ZwirType.Muticast:
                        if (GatewayData != null && !string.IsNullOrWhiteSpace(ip6Address))
                            return true;
                        break;
                }
                return false;
            }
        }
        /// <summary>
        /// Parses a "0x"/"0X" prefix as hex and anything else as decimal, e.g. "0x1A" and "26" both
        /// give 26; UInt32.Parse throws on bad or overflowing text, which IsDataValid catches.
        /// </summary>
        private uint PanidToInt()
        {
            if ((panid.StartsWith("0x")) || (panid.StartsWith("0X")))
            {
                string numberString = panid.Substring(2);
                return UInt32.Parse(numberString, NumberStyles.HexNumber);
            }
            else
                return UInt32.Parse(panid);
        }


        /// <summary>
        /// Decodes the cell as ASCII and trims trailing zero bytes, so padded and unpadded values
        /// read the same.
        /// </summary>
        internal static string GetInterface(VEInVDProperties v)
        {
            return ASCIIEncoding.ASCII.GetString(v.VE.GetROMCell(NETWORK_INTERFACE_OFFSET).Value).TrimEnd(new char[1] { '\0' });
        }

        /// <summary>
        /// An object counts as included when its interface cell holds any text;
        /// UpdateRFMRegisteredStateInVE writes that cell on success.
        /// </summary>
        internal static bool IsIncluded(VEInVDProperties v)
        {
            return !string.IsNullOrEmpty(GetInterface(v));
        }

        internal static String GetIPv6Address(VEInVDProperties v)
        {
            return ASCIIEncoding.ASCII.GetString(v.VE.GetROMCell(NETWORK_IPV6_ADDRESS_OFFSET).Value).TrimEnd(new char[1] { '\0' });
        }

        /// <summary>
        /// Only the first byte of the cell is the code; it matches a Value in ModulationList.
        /// </summary>
        internal static byte GetModulationValue(VEInVDProperties v)
        {
            return v.VE.GetROMCell(RADIO_MODULATION_OFFSET).Value[0];
        }

        /// <summary>
        /// Looks up the display name for the stored code; returns an empty string when no list
        /// entry matches.
        /// </summary>
        internal static string GetModulationName(VEInVDProperties v)
        {
            foreach (DataItem item in ModulationList)
            {
                if (item.Value == v.VE.GetROMCell(RADIO_MODULATION_OFFSET).Value[0])
                {
                    return item.Name;
                }
            }
            return "";
        }

        internal static byte GetFrequencyValue(VEInVDProperties v)
        {
            return v.VE.GetROMCell(RADIO_FREQUENCY_OFFSET).Value[0];
        }

        internal static string GetFrequencyName(VEInVDProperties v)
        {
            foreach (DataItem item in RadioChannelList)
            {
                if (item.Value  == v.VE.GetROMCell(RADIO_FREQUENCY_OFFSET).Value[0])
                {
                    return item.Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Reads the first four bytes in host byte order, the same order SetPanid writes with
        /// BitConverter.
        /// </summary>
        internal static UInt32 GetPanid(VEInVDProperties v)
        {
            return BitConverter.ToUInt32(v.VE.GetROMCell(PANID_OFFSET).Value, 0);
        }
        private byte GetMaxHopCount()
        {
            return ve.VE.GetROMCell(MAX_HOP_COUNT_OFFSET).Value[0];
        }
        private short GetPower()
        {
            return BitConverter.ToInt16(ve.VE.GetROMCell(RADIO_POWER_OFFSET).Value, 0);
        }


        /// <summary>
        /// Replaces the cell's array with a four-byte value; the interface, address and gateway ID
        /// setters also replace it.
        /// </summary>
        private void SetPanid(uint  iPanid)
        {
            ve.VE.GetROMCell(PANID_OFFSET).Value = BitConverter.GetBytes(iPanid);
        }

        private void SetGwId(int id)
        {
            ve.VE.GetROMCell(GW_ID_OFFSET).Value = BitConverter.GetBytes(id);
        }

        /// <summary>
        /// Writes into the existing array in place, so the cell must already hold at least one
        /// byte.
        /// </summary>
        private void SetModulation(byte val)
        {
            ve.VE.GetROMCell(RADIO_MODULATION_OFFSET).Value[0] = val;
        }

        private void SetFrequency(byte val)
        {
            ve.VE.GetROMCell(RADIO_FREQUENCY_OFFSET).Value[0] = val;
        }

        /// <summary>
        /// Stored without a trailing zero; GetInterface trims zeros, so either form reads back the
        /// same.
        /// </summary>
        private void SetInterface(string s)
        {
            ve.VE.GetROMCell(NETWORK_INTERFACE_OFFSET).Value = ASCIIEncoding.ASCII.GetBytes(s);
        }

        private void SetIPv6Address(string s)
        {
            ve.VE.GetROMCell(NETWORK_IPV6_ADDRESS_OFFSET).Value = ASCIIEncoding.ASCII.GetBytes(s);
        }

        internal string GetIPv6Address()
        {
            return GetIPv6Address(ve);
        }

        /// <summary>
        /// Returns the combo position of the stored modulation code; when the object is not yet
        /// included, or the code is unknown, it falls back to position 1 in ModulationList.
        /// </summary>
        internal int GetModulationIndex()
        {
            if (IsIncluded(ve))
            {
                int i=0;
                foreach (DataItem item in ModulationList)
                {
                    if (item.Value == ve.VE.GetROMCell(RADIO_MODULATION_OFFSET).Value[0])
                    {
                        return i;
                    }
                    i++;
                }
            }
            return 1;
        }

        /// <summary>
        /// Unlike GetModulationIndex, this does not check inclusion; an unknown code falls back to
        /// position 2 in RadioChannelList.
        /// </summary>
        internal int GetRadioChannelIndex()
        {
            int i = 0;
            foreach (DataItem item in RadioChannelList)
            {
                if (item.Value == ve.VE.GetROMCell(RADIO_FREQUENCY_OFFSET).Value[0])
                {
                    return i;
                }
                i++;
            }
            return 2;
        }

        /// <summary>
        /// Finds the stored interface name in NetworkList; returns 0 if it is absent, so
        /// NetworkList should be filled first.
        /// </summary>
        internal int GetNetworkIndex()
        {
            return GetNetworkIndex(ASCIIEncoding.ASCII.GetString(ve.VE.GetROMCell(NETWORK_INTERFACE_OFFSET).Value).TrimEnd(new char[1] { '\0' }));
        }

        /// <summary>
        /// Formats the stored PANID as uppercase hex without a prefix, e.g. 26 gives "1A"; zero, as
        /// in a cell never set, gives an empty string.
        /// </summary>
        internal string GetPanid()
        {
            uint Panid = GetPanid(ve);
            if (Panid != 0)
                return Panid.ToString("X");
            else
                return "";
        }

        /// <summary>
        /// Only multicast objects have a prefix cell read here; other types get an empty prefix.
        /// </summary>
        private string GetMulticastAddressPrefix()
        {
            if (this.WhichType() == ZwirType.Muticast)
            {
                return  ASCIIEncoding.ASCII.GetString(ve.VE.GetROMCell(MA_PREFIX_OFFSET).Value).TrimEnd(new char[1] { '\0' });
            }
            else
                return "";
        }
        /// <summary>
        /// Appends the object ID in uppercase hex to the prefix, e.g. prefix "ff05::" and ID 255
        /// give "ff05::FF"; assigning through the property notifies the bound view.
        /// </summary>
        internal string GenerateMulticastAddress()
        {
            this.IP6Address = this.GetMulticastAddressPrefix() + ve.StandardROMObjectProperties.ObjectId.ToString("X");
            return ip6Address;
        }

        internal string GetGatewayInterface()
        {
            return this.GatewayData.Interface;
        }

        #endregion

        /// <summary>
        /// One gateway option for module inclusion, holding the values UpdateGateways read from
        /// that gateway's ROM; ToString gives the combo text "interface / address".
        /// </summary>
        public class GatewaysDataItem
        {
            int _value;
            string _interface;
            string _address;
            byte _frequency;
            byte _modulation;
            UInt32 _panid;
            int _id;
            int _classid;

            public int ClassId
            {
                get { return _classid; }
                set { _classid = value; }
            }


            public int Value
            {
                get { return _value; }
                set { _value = value; }
            }
            public string Interface
            {
                get { return _interface; }
                set { _interface = value; }
            }    
            public string Address
            {
                get { return _address; }
                set { _address = value; }
            }  
            public byte Frequency
            {
                get { return _frequency; }
                set { _frequency = value; }
            }   
            public byte Modulation
            {
                get { return _modulation; }
                set { _modulation = value; }
            }     
            public UInt32 Panid
            {
                get { return _panid; }
                set { _panid = value; }
            }
            public int ID
            {
                get { return _id; }
                set { _id = value; }
            }          
            public override string ToString()
            {
                return _interface + " / " + _address;
            }
        }
        #endregion
        /// <summary>
        /// A name/code pair for combo boxes: Name is displayed through ToString, Value is the code
        /// stored in ROM or, for network adapters, the list position.
        /// </summary>
        public class DataItem
        {
            int _value;
            string _name;

            public int Value
            {
                get { return _value; }
                set { _value = value; }
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            public override string ToString()
            {
                return _name;
            }
        }

    }
}
