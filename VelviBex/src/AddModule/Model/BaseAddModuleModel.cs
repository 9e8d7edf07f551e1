/*
 * Asks the board behind the ConToPcb connection which protocols and gateways it supports, keeps
 * the protocol list in the application settings, and shows the result in the project's element
 * picker and system floor. UpdateProtocolsAndGateways drives everything. It first calls
 * GetProtocols, which sends a request, waits up to ten seconds for the tab-separated reply, merges
 * new protocol names into the settings and reads the full stored list back. Only when that
 * succeeds does it run the same round trip for gateways. It then places any ZWIR, IR or RF gateway
 * on the system floor if none is there yet.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using VelviBex.AddModule.DataObjects;
using VelviBex.Model;
using VelviBex.ViewModel;
using VelviBex.ViewModel.MainWorkArea;
using WELLERO.Model;
using log4net;

namespace VelviBex.AddModule.Model
{
    /// <summary>
    /// Base model for the add-module flow. Init and VeInVD are virtual, with an empty body and a
    /// null result here, so subclasses supply real behaviour.
    /// </summary>
    public class BaseAddModuleModel : IRegistrable
    {
        /// <summary>
        /// Set once by the constructor. UpdateProtocolsAndGateways uses it to reach the element
        /// picker and the home drawing's system floor.
        /// </summary>
        protected ProjectViewModel projectViewModel;

        public BaseAddModuleModel(ProjectViewModel p)
        {
            projectViewModel = p;
        }

        public virtual void Init()
        {
        }

        public AddModuleActions Action { get; set; }
        public bool ToSystemFloor { get; set; }
        public virtual VEInVDProperties VeInVD
        {
            get { return null; }
        }

        /// <summary>
        /// The protocol whose wizard registers an element of the given protocol. The context menu
        /// offers RF elements ProgramRFM, the RFM programming HomerModel sends; other protocols
        /// (ZWIR's IncludeZWIR among them) keep their own.
        /// </summary>
        public static VEProtocol WizardProtocol(VEProtocol protocol)
        {
            // RF maps to Homer, so RF elements get the Homer wizard. Every other protocol, ZWIR
            // included, maps to itself.
            switch (protocol)
            {
                case VEProtocol.RF:
                    return VEProtocol.Homer;
                default:
                    return protocol;
            }
        }

        /// <summary>
        /// Accepts a decimal string or a hex string with a 0x or 0X prefix. For example, "0x1A"
        /// gives 26 and "26" gives 26. Input that UInt32.Parse rejects, such as a minus sign or a
        /// value above uint.MaxValue, throws instead of returning.
        /// </summary>
        public static uint StringToInt(string s)
        {
            if (s.StartsWith("0x") || s.StartsWith("0X"))
                return UInt32.Parse(s.Substring(2), System.Globalization.NumberStyles.HexNumber);

            return UInt32.Parse(s);
        }

        /// <summary>
        /// Turns one stored settings entry back into a ProtocolData. A malformed entry is written
        /// to the console and becomes null, so callers must skip nulls rather than catch.
        /// </summary>
        private ProtocolData DeserializeProtocolDataFromString(string data)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProtocolData));
            using (StringReader reader = new StringReader(data))
            {
                try
                {
                    return (ProtocolData)serializer.Deserialize(reader);
                }
                catch (Exception ex)
                {
                    Console.Write("DeserializeProtocolDataFromString exception " + ex.ToString());
                }
                return null;
            }
        }

        /// <summary>
        /// The serializer is built from the runtime type, so a subclass of ProtocolData is written
        /// with its own fields.
        /// </summary>
        private string SerializProtocolDataToString(ProtocolData data){
            XmlSerializer serializer = new XmlSerializer(data.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, data);
                // Carriage returns are removed, so the stored XML separates lines with '\n' only.
                return writer.ToString().Replace("\r", "");
            }
        }


        /// <summary>
        /// Appends the XML of each protocol whose name is not yet in the settings. When a name
        /// already exists, the stored entry is kept unchanged, even if the new data has a different
        /// id. Each new protocol is compared by deserializing every stored entry, and stored
        /// entries that cannot be parsed simply never match.
        /// </summary>
        private void UpdateProtocolsInSettings(List<ProtocolData> protocolsData)
        {
            System.Collections.Specialized.StringCollection settingsData = global::VelviBex.Properties.Settings.Default.Protocols;
            if (settingsData == null)
            {
                settingsData = new System.Collections.Specialized.StringCollection();
            }
            if (protocolsData != null)
            {
                foreach (var data in protocolsData)
                {
                    //try parse protocol data into string
                    string xml = SerializProtocolDataToString(data);
                    bool isNew = true;
                    for (int i = 0; i < settingsData.Count; ++i)
                    {
                        ProtocolData settingData = DeserializeProtocolDataFromString(settingsData[i]);
                        if (settingData != null && settingData.name == data.name)
                        {
                            isNew = false;
                            break;
                        }
                    }
                    if (isNew)
                    {
                        settingsData.Add(xml);
                    }
                }

            }
            // The collection is written back and saved even when protocolsData is null, so the
            // settings always end up holding a collection.
            global::VelviBex.Properties.Settings.Default.Protocols = settingsData;
            global::VelviBex.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Reads the whole cached protocol list, including protocols saved in earlier runs, and
        /// drops any entry that fails to deserialize.
        /// </summary>
        private List<ProtocolData> GetProtocolsFromSettings()
        {
            List<ProtocolData> protocols = new List<ProtocolData>();
            System.Collections.Specialized.StringCollection settingsData = global::VelviBex.Properties.Settings.Default.Protocols;
            if (settingsData != null)
            {
                foreach(string data in settingsData){
                    ProtocolData protocol = DeserializeProtocolDataFromString(data);
                    if (protocol != null)
                    {
                        protocols.Add(protocol);
                    }
                }
            }
            return protocols;
        }

        /// <summary>
        /// Returns the cached protocol list plus a LAN entry through retData whether or not the
        /// board answered. The returned status only reports whether this query reached the board
        /// and got a reply.
        /// </summary>
        private ExecutionStatus GetProtocols(out List<ProtocolData> retData)
        {
            ExecutionStatus result = new ExecutionStatus();
            retData = null;
            // When the connection is closed, no request is sent, and result.Success keeps whatever
            // ExecutionStatus starts with.
            if (ConToPcb.Singleton.IsOpened)
            {
                try
                {
                    ConToPcb.Singleton.SendGetProtocolsInfo();
                    result.Success = WaitForGetProtocols(out retData, TimeSpan.FromSeconds(10));
                    
                } 
                catch (System.IO.IOException)
                {
                    result.Success = false;
                    result.ErrorMessage = AddModule.View.AddModule_Res.ErrorConToPCB;
                }
                catch (Exception e)
                {
                    result.Success = false;
                    result.ErrorMessage = e.Message;
                }
            }
            // Settings are updated only after a successful reply. Any unsuccessful outcome leaves
            // the status with the timeout message as its ErrorMessage.
            if (result.Success)
            {
                UpdateProtocolsInSettings(retData);
            }
            else
            { 
                result.Success = false;
                result.ErrorMessage = AddModule.View.AddModule_Res.ErrorTimeoutDuringWaitingForPCBConfirmation;
            }
            //read protocols form settings
            retData = GetProtocolsFromSettings();
            if (retData == null)
            {
                retData = new List<ProtocolData>();
            }
            // add "wired LAN" protocol
            ProtocolData data = new ProtocolData { name = AddModule.View.AddModule_Res.LAN, id = 0x15 };
            retData.Add(data);
            return result;
        }

        /// <summary>
        /// Waits for the GetProtocolsInfo event and parses its payload as ASCII. Returns false only
        /// on timeout. A reply in which no line parses still returns true with an empty list.
        /// </summary>
        private bool WaitForGetProtocols(out List<ProtocolData> retData, TimeSpan timeout)
        {
            retData = null;
            byte[] buff;
            bool result;
            result = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.GetProtocolsInfo, timeout, out buff);
            if (result == false)
            {
                //PCB didn't response in required time
                return false;
            }
            string dataString = System.Text.Encoding.ASCII.GetString(buff);
            // data should be sent in format:
            // 01<tab>protocol_0_name
            // 02<tab>protocol_1_name
            // etc
            string[] protocols = dataString.Split('\n');
            retData = new List<ProtocolData>();
            foreach (string protocol in protocols)
            {
                // For example, "0A\tZWIR" gives id 10 and name "ZWIR". A line with no tab, such as
                // a trailing empty line, throws at index 1 and is skipped. Fields after the second
                // are ignored.
                string[] protocolNameAndId = protocol.Split('\t');
                try
                {
                    ProtocolData data = new ProtocolData
                    {
                        id = Convert.ToUInt16(protocolNameAndId[0],16),
                        name = protocolNameAndId[1]
                    };
                    retData.Add(data);
                }
                catch(Exception)
                {
                    //this data is wrong so do not add ot retData 
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike GetProtocols, this does not check whether the connection is open. An exception
        /// from sending or waiting becomes a failed status.
        /// </summary>
        private ExecutionStatus GetGateways(out List<GatewayData> retData)
        {
            ExecutionStatus result = new ExecutionStatus();
            retData = null;
            try
            {
                ConToPcb.Singleton.SendGetGatewaysInfo();
                // The status from WaitForGetGateways replaces the one created above, so its
                // message and success flag are what the caller sees.
                result = WaitForGetGateways(out retData, TimeSpan.FromSeconds(10));
            }
            catch (System.IO.IOException)
            {
                result.Success = false;
                result.ErrorMessage = AddModule.View.AddModule_Res.ErrorConToPCB;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.ErrorMessage = e.Message;
            }
            
            return result;

        }

        /// <summary>
        /// A timeout and an empty payload both fail, each with its own message. Any non-empty
        /// payload succeeds, even if no line in it parses.
        /// </summary>
        private ExecutionStatus WaitForGetGateways(out List<GatewayData> retData, TimeSpan timeout)
        {
            ExecutionStatus result = new ExecutionStatus();
            retData = null;
            byte[] buff;
            result.Success = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.GetGatewaysInfo, timeout, out buff);
            if (result.Success == false)
            {
                //PCB didn't response in required time
                result.ErrorMessage = AddModule.View.AddModule_Res.ErrorTimeoutDuringWaitingForPCBConfirmation;
            }
            else
            {
                if ((buff == null) || (buff.Length == 0))
                {
                    //wrong data returned or no protocol selected
                    result.ErrorMessage = AddModule.View.AddModule_Res.ErrorNoUSBGW;
                    result.Success = false;
                }
                else
                {

                    string dataString = System.Text.Encoding.ASCII.GetString(buff);
                    // data should be sent in format:
                    // protoco_id_0<tab>gateway_type_0<tab>protocol_name_0<tab>gateway_id_0
                    // protoco_id_1<tab>gateway_type_1<tab>protocol_name_1<tab>gateway_id_1
                    // etc
                    string[] gateways = dataString.Split('\n');
                    retData = new List<GatewayData>();
                    foreach (string gw in gateways)
                    {
                        // Each line needs four tab-separated fields. For example,
                        // "03\t01\tZWIR\tA1B2" gives ProtocolId 3, GatewayType 1, ProtocolName
                        // "ZWIR" and GatewayId "A1B2", with the id kept as text. Lines with fewer
                        // fields, or with ids that are not hex, are skipped.
                        string[] gatewayDataString = gw.Split('\t');
                        try
                        {
                            GatewayData data = new GatewayData
                            {
                                ProtocolId = Convert.ToUInt16(gatewayDataString[0], 16),
                                GatewayType = Convert.ToUInt16(gatewayDataString[1], 16),
                                ProtocolName = gatewayDataString[2],
                                GatewayId = gatewayDataString[3]
                            };
                            retData.Add(data);
                        }
                        catch (Exception)
                        {
                            //this data is wrong so do not add ot retData 
                        }
                    }
                }
            }
            return result;
        }

        public void UpdateProtocolsAndGateways()
        {
            // Checks the system floor before any gateway is added to it. RefreshSystemFloor closes
            // the sequence at the end.
            projectViewModel.HomeDrawingViewModel.CheckSystemFloor();
            ExecutionStatus result;
            List<GatewayData> gwData;
            //Check protocols
            List<ProtocolData> retData;
            result = GetProtocols(out retData);
            // The picker is updated even when the board query failed. In that case it shows the
            // cached protocols plus LAN.
            List<OneVEInPickerViewModel> protocolsVEs = OneVEInPickerViewModelFactory.GetProtocolsVEs(projectViewModel.VEPickerViewModel.AllProtocolsVEs, retData);
            projectViewModel.VEPickerViewModel.UpdateProtocolsVEs(protocolsVEs);

            //Check GWs
            if (result.Success == true)
            {
                result = GetGateways(out gwData);
                if (result.Success == true)
                {
                    foreach (GatewayData gw in gwData)
                    {
                        // Links each gateway to the picker element for its protocol. The IR and RF
                        // branch below relies on this link to clone properties.
                        gw.ViewModel = OneVEInPickerViewModelFactory.GetVMGWByProtocol(projectViewModel.VEPickerViewModel.AddModuleVEs, gw.ProtocolId);
                        //let's add ZWIR and Remote controler GW sice they are important
                        VEProtocol protocol = WELLERO.Helpers.MemCellHelper.GetProtocol(gw.ProtocolId);
                        switch (protocol)
                        {
                            case VEProtocol.ZWIR:
                                // A ZWIR gateway is created only when the drawing's correlations
                                // have no match for it. A new one is marked registered and its ROM
                                // data is updated before it goes onto the system floor, and only
                                // when it has drawing properties.
                                ZwirGateway gateway = ZwirModel.FindGateway(projectViewModel.HomeDrawingViewModel.Correlations, gw);
                                if (gateway == null)
                                {
                                    gateway = new ZwirGateway(gw);
                                    gateway.Registered(true);
                                    gateway.UpdateRom();
                                    if ((gateway.veInVDProperties != null))
                                        projectViewModel.HomeDrawingViewModel.AddToSystemFloor(gateway.veInVDProperties, true);
                                }
                                break;
                            case VEProtocol.IR:
                            case VEProtocol.RF:
                                // Scans every correlated object that is a VEInVDProperties for one
                                // with the same protocol and that protocol's gateway class, so at
                                // most one IR or RF gateway of each kind is added.
                                var gwInSysFloor = projectViewModel.HomeDrawingViewModel.Correlations.IdsToReferences.Values.OfType<VEInVDProperties>();
                                VEInVDProperties gwInSysFloorProp = gwInSysFloor.Cast<VEInVDProperties>().Where(v => (v != null) && (v.VE.Protocol == protocol) && (v.VE.Class == OneVEInPickerViewModelFactory.GetGWClassByProtocol(protocol))).FirstOrDefault();
                                if (gwInSysFloorProp == null)
                                {
                                    //let's add it to syssystem floor
                                    var newIRGW = new VEInVDProperties();
                                    // Without a linked picker element, no properties can be
                                    // cloned, so nothing is added for this gateway.
                                    if (gw.ViewModel != null)
                                    {
                                        // The picker element's properties are cloned, so edits on
                                        // the system floor do not change the picker entry.
                                        newIRGW.AttachVEProperties(gw.ViewModel.VEProperties.CloneAsVEProperties());
                                        projectViewModel.HomeDrawingViewModel.AddToSystemFloor(newIRGW, true);
                                    }
                                }
                                break;

                        }

                    }
                }
            }
            projectViewModel.HomeDrawingViewModel.RefreshSystemFloor();
        }
    }
}
