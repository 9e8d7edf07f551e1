/*
 * Keeps one process-wide link to a control unit over USB or TCP: it sends numbered commands to
 * numbered processors and turns their replies into flags that callers can poll. Each request
 * method either just sends, or first clears a received-flag and data pair and then sends. The
 * receive handler runs on the connection's thread. It hands every command to the RAM query
 * manager, sets the flag of each matching reply with a copy of its payload, then queues the
 * command to the GUI dispatcher. Callers block in WaitForEvent, which polls that flag until it is
 * set, times out, is cancelled or the connection drops. AttachGUIDispatcher must be called before
 * opening, and send errors or receive-handler exceptions go through the same teardown as a lost
 * connection.
 */
using System;
using System.Windows.Threading;
using PCBConnection;
using Utils;
using System.Threading;
using VelviBex.Utils.PasswordUtils;
using System.Text;
using VelviBex.Utils.MacAddressUtils;
using log4net;
using System.Net;
using System.Reflection;
using VelviBex.Model.RamQuery;
using VelviBex.Model.XMLParsing.DevicesInfoXMLParsing.BasicUnit;

namespace VelviBex.Model
{
    /// <summary>
    /// One shared instance, reached through Singleton, holds the connection, the formatter and
    /// every wait flag, so all callers see the same connection state and the same pending replies.
    /// </summary>
    public class ConToPcb
    {
        /// <summary>
        /// Logger bound to the declaring type; it records open and close events and logs an error
        /// when a send is attempted while no connection is open.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Destination numbers used when sending, and the sender values the receive handler
        /// compares against to tell replies apart.
        /// </summary>
        public const int ROUTER = 0;
        public const int MAIN = 2;
        public const int COM = 3;
        /// <summary>
        /// OTHERS is the destination of the network, ZWIR and EnOcean requests below and the
        /// expected sender of their replies, which travel as one-byte command codes.
        /// </summary>
        public const int OTHERS = 5; //ak OTHERS naco vysiela, pocuvaju ho ALL, okrem 2, 3, 31

        #region Constants

        #region Common

        /// <summary>
        /// Command codes for the main processor. Most requests that are waited on get their reply
        /// under the same code, so the receive handler tests the same constant; writing program
        /// data is the exception, because its reply arrives as MAIN_CMM_BLOCK_WRITE_FINISH.
        /// </summary>
        private const int ECHO = 0x10;
        private const int GET_FLASH_INFO = 0x22;
        private const int MAIN_CMD_WRITE_PROGRAM_DATA = 0x25;
        private const int MAIN_CMM_BLOCK_WRITE_FINISH = 0x26;
        private const int MAIN_CMD_FLASH_PROGRAMMING_START = 0x2D;
        private const int MAIN_CMD_FLASH_PROGRAMMING_END = 0x2E;
        private const int MAIN_CMD_READ_ROM_BLOCK = 0x2A;

        private const int MAIN_CMD_WRITE_RAM_DATA = 0x24;
        private const int MAIN_CMD_TIME_SET = 0x30;
        /// <summary>
        /// The RAM read code is public, unlike its neighbours. SendReadRam sends it without
        /// touching any flag, and its replies reach RamQuery.ProcessCommand, which is handed every
        /// received command.
        /// </summary>
        public const int MAIN_CMD_READ_RAM = 0x2B;
        private const int MAIN_CMD_READ_RAM_FOR_ID = 0x2C;
        private const int MAIN_CMD_WRITE_RAM_MULTI_ADDRESS = 0x23;

        private const int MAIN_CMD_CONNECT_REQUEST = 0x1A;
        private const int MAIN_CMD_CONNECT_AUTH_KEY = 0x1B;
        private const int MAIN_CMD_SET_PASSWORD = 0x1C;

        /// <summary>
        /// Sent to COM by SendSetNetDevice; the receive handler matches its reply by code alone,
        /// from any sender.
        /// </summary>
        private const int COM_CMD_SET_NET_DEVICE = 0x41;
        #endregion

        /// <summary>
        /// Bootloader and firmware codes. Entering the bootloader goes to MAIN or COM, while the
        /// firmware and reset methods send to whatever processor index the caller passes.
        /// </summary>
        private const int CMD_ENTER_BL = 0x06;
        private const int CMD_FLASH_FW_START_PROGRAM = 0x15;
        private const int CMD_FLASH_FW_BLOCK_WRITE = 0x16;
        private const int CMD_FLASH_FW_FINISH_PROGRAM = 0x17;
        private const int CMD_RESET = 0x05;

        #region HomerFileSystem
        //Specifies 4 bytes long string as a file name.
        private const int MAIN_CMD_WRITE_FS_FILE = 0x3D;
        /// <summary>
        /// Both file-system codes are matched by code alone when replies arrive, whatever the
        /// sender.
        /// </summary>
        private const int MAIN_CMD_READ_FS_FILE = 0x3E;
        #endregion

        /// <summary>
        /// Sent to MAIN by SendSaveRAMbackup, which does not wait for any reply.
        /// </summary>
        private const int MAIN_CMD_SAVE_RAM_BACKUP = 0x2A;
        private const int MAIN_CMD_MAIN_INFO = 0x1D;
        private const int MAIN_CMD_PROJECT_INFO = 0x20;
        /// <summary>
        /// The version code goes to both COM and ROUTER; the receive handler keeps the two replies
        /// apart by their sender.
        /// </summary>
        private const int COM_CMD_VERSION = 0x0A;
        private const int MAIN_CMD_MAIN_GEOPOSITION_GET = 0x17;
        private const int MAIN_CMD_MAIN_GEOPOSITION_SET = 0x18;
        private const int MAIN_CMD_MAIN_NAME = 0x19;
        private const int MAIN_CMD_RUN_SCRIPT = 0x40;

        /// <summary>
        /// Router info requests get their reply under the next code: 0xE5 is answered as 0xE6 and
        /// 0xE7 as 0xE8, both from ROUTER.
        /// </summary>
        private const int GET_PROTOCOLS_INFO = 0xE5;
        private const int GET_PROTOCOLS_INFO_RECEIVED = 0xE6;
        private const int GET_GATEWAYS_INFO = 0xE7;
        private const int GET_GATEAYS_INFO_RECEIVED = 0xE8;

        #region Router

        #region NETWORK
        /// <summary>
        /// Sixteen-bit router command numbers. The request methods below send only the low byte to
        /// OTHERS. For example, 0x1601 goes out as 0x01 and its report is recognised as 0x02.
        /// </summary>
        private const int COM_CMD_ZWIR_REQUEST_OBJECTS = 0x1600;

        // dotaz na @Network.Interfaces
        private const int COM_CMD_NETWORK_IPv6_INTERFACE_QUERY = 0x1601;
        private const int COM_CMD_NETWORK_IPv6_INTERFACE_REPORT = 0x1602;
        #endregion

        #region NETWORK.ZWIR.Gateways[1..4]
        private const int COM_CMD_ZWIR_GW_INCLUSION = 0x1603;
        private const int COM_CMD_ZWIR_GW_INCLUSION_STATUS = 0x1604;
        #endregion

        #region NETWORK.ZWIR.Nodes[1..29]
        private const int COM_CMD_ZWIR_MODULE_INCLUSION = 0x1605;
        private const int COM_CMD_ZWIR_MODULE_INCLUSION_STATUS = 0x1606;
        #endregion

        #region Scan gateways
        private const int COM_CMD_ZWIR_GATEWAY_SCAN = 0x1607;
        private const int COM_CMD_ZWIR_GATEWAY_REPORT = 0x1608;
        #endregion
        #region Scan modules
        private const int COM_CMD_ZWIR_MODULE_SCAN = 0x1609;
        private const int COM_CMD_ZWIR_MODULE_REPORT = 0x160A;
        #endregion
        #region Communication with modules
        private const int COM_CMD_ZWIR_SEND = 0x160B;
        private const int COM_CMD_ZWIR_RECEIVE = 0x160C;
        #endregion

        /// <summary>
        /// USB variants picked when usb is true. They go out as 0x0D and 0x0E, while their replies
        /// are still matched as 0x06 and 0x0A, the same as the non-USB forms.
        /// </summary>
        private const int COM_CMD_ZWIR_MODULE_INCLUSION_USB = 0x160D;
        private const int COM_CMD_ZWIR_MODULE_SCAN_USB = 0x160E;

        #region EnOcean
        /// <summary>
        /// EnOcean inclusion goes out as 0x11 and its status comes back as 0x12 from OTHERS.
        /// </summary>
        private const int COM_CMD_ENOCEAN_INCLUSION = 0x1711;
        private const int COM_CMD_ENOCEAN_INCLUSION_STATUS = 0x1712;
        #endregion

        #endregion

        #endregion
        #region Private heplers

        /// <summary>
        /// Flags without a payload. The receive handler sets them, the matching send method clears
        /// them before sending, and WaitProc clears them again after a successful wait.
        /// </summary>
        private bool iEchoReceived = false;
        private bool iMainEnterBLConfirmed = false;
        private bool iComEnterBLConfirmed = false;

        private bool iFWProgrammingStarted = false;
        private bool iFWBlockProgrammed = false;

        /// <summary>
        /// The remaining fields come in pairs: a flag the receive handler sets when the reply
        /// arrives, and a copy of that reply's payload. SendRequestWithWaitVariableReset clears
        /// both, so the data stays null when a reply carries no bytes.
        /// </summary>
        private bool iGetFlashInfoReceived;
        private byte[] iGetFlashInfoData;

        private bool iBlockWriteFinishReceived;
        private byte[] iBlockWriteFinishData;

        private bool iBlockReadFinishReceived;
        private byte[] iBlockReadFinishData;

        private bool iSetNetDeviceReceived;
        private byte[] iSetNetDeviceData;

        /// <summary>
        /// Reply to SendReadRamForId. Unlike the plain RAM read, this one is waited on through
        /// RecCommandsEvents.RamForIdRead.
        /// </summary>
        private bool iReadRamForIdReceived;
        private byte[] iReadRamForIdData;

        private bool iConnectRequestReceived;
        private byte[] iConnectRequestRandomBytes;

        private bool iConnectAuthKeyReceived;
        private byte[] iConnectAuthKeyResponse;

        private bool iNewConnectionAuthKeyReceived;
        private byte[] iNewConnectionAuthKeyResponse;

        private bool iHomerFileSystemWriteFinishReceived;
        private byte[] iHomerFileSystemWriteFinishResponse;

        private bool iHomerFileSystemBlockReadFinishReceived;
        private byte[] iHomerFileSystemBlockReadFinishData;

        private bool iMainInfoReceived;
        private byte[] iMainInfoBytes;

        private bool iMainNameReceived;
        private byte[] iMainNameBytes;

        private bool iGeoPositionGetReceived;
        private byte[] iGeoPositionGetBytes;

        private bool iGeoPositionSetReceived;
        private byte[] iGeoPositionSetBytes;

        private bool iProjectInfoReceived;
        private byte[] iProjectInfoBytes;
        
        private bool iRunScriptReceived;
        private byte[] iRunScriptBytes;

        /// <summary>
        /// Version replies: this pair is filled only when the sender is COM, and the next pair only
        /// when the sender is ROUTER.
        /// </summary>
        private bool iComInfoReceived = false;
        private byte[] iComInfoBytes = null;

        private bool iRouterReceived = false;
        private byte[] iRouterReceivedBytes = null;

        private bool iNetworkInterfacesReportReceived;
        private byte[] iNetworkInterfacesReportData;

        private bool iZwirGatewayInclusionStatusReceived;
        private byte[] iZwirGatewayInclusionStatusData;

        private bool iZwirModuleInclusionStatusReceived;
        private byte[] iZwirModuleInclusionStatusData;

        private bool iZwirGatewayReportReceived;
        private byte[] iZwirGatewayReportData;

        private bool iZwirModulesReportReceived;
        private byte[] iZwirModulesReportData;

        private bool iEnOceanInclusionStatusReceived;
        private byte[] iEnOceanInclusionStatusData;

        private bool iGetProtocolsInfoReceived;
        private byte[] iGetProtocolsInfoData;

        private bool iGetGatewaysInfoReceived;
        private byte[] iGetGatewaysInfoData;
        #endregion

        #region Singleton
        /// <summary>
        /// Created once during type initialisation; the private constructor keeps other code from
        /// making a second instance with its own flags.
        /// </summary>
        static readonly ConToPcb fSingleton = new ConToPcb();

        /// <summary>
        /// Starts with no formatter and the state Closed. RamQuery gets SendReadRam as its way to
        /// issue reads, so its queries go out through this same connection.
        /// </summary>
        private ConToPcb()
        {
            ConnectedByType = ConnectedByType.Closed;

            RamQuery = new RamQueryManager(SendReadRam);
        }

        public static ConToPcb Singleton
        {
            get { return fSingleton; }
        }
        #endregion

        #region Open/Close
        /// <summary>
        /// Opens a serial-style USB link in which only the device name and the baud rate come from
        /// the caller. It throws when no device name is given, or when a formatter still exists
        /// because Close or lost-connection handling has not cleared it. ConnectedByType is reset
        /// to Closed first and becomes USB only once Open succeeds, so a failed attempt leaves it
        /// Closed.
        /// </summary>
        public void OpenByUSB(string deviceName, string baudRate)
        {
            ConnectedByType = ConnectedByType.Closed;

            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException(ConToPcb_Res.ArgumentException_DevicenameCannotBeNullOrEmpty);

            if (CommandsFormatter != null)
                throw new Exception("ConnectByUSB: " + ConToPcb_Res.Exception_ConnectionIsAlreadyOpened);

            // These settings go through CreateFormatter to ConnectionFactory.CreateConnection;
            // everything except the baud rate and the device name is fixed here.
            var param = new PCBConnectionConfig
            {
                {"BaudRate", baudRate},
                {"ByteSize","Eight"},
                {"Parity","None"},
                {"StopBits", "One"},
                {"DeviceName", deviceName},
                {"PortName", "COM3"}
            };

            CreateFormatter(ConnectionTypes.USB, param);

            Log.Info("Opening connection by USB");

            Open(ConnectedByType.USB);
        }

        /// <summary>
        /// Same sequence as OpenByUSB for TCP: validate, refuse while a formatter exists, build the
        /// LAN formatter from the endpoint's port and address strings, then open.
        /// </summary>
        public void OpenByIP(IPEndPoint ipEndPoint)
        {
            ConnectedByType = ConnectedByType.Closed;

            if (ipEndPoint == null)
                throw new ArgumentException(ConToPcb_Res.ArgumentException_IpEndPointCannotBeNull);

            if (CommandsFormatter != null)
                throw new Exception("ConnectByIP: " + ConToPcb_Res.Exception_ConnectionIsAlreadyOpened);

            var param = new PCBConnectionConfig
            {
                {"Port", ipEndPoint.Port.ToString()},
                {"IP", ipEndPoint.Address.ToString()}
            };

            CreateFormatter(ConnectionTypes.LAN, param);

            Log.Info("Opening connection by IP");

            Open(ConnectedByType.LAN);
        }

        /// <summary>
        /// Tears the connection down. It also runs when nothing is open: the formatter check skips
        /// the close and the event is still posted. ConnectionClosed is queued on the GUI
        /// dispatcher rather than raised inline.
        /// </summary>
        public void Close()
        {
            Log.Info("Closing connnection");

            //It is important to stop ram querying mechanism before closing connection, otherwise there will be exceptions because ram queries want to send something.
            RamQuery.StopRamQuerying();

            // Once the formatter is null below, IsOpened turns false, and any WaitProc loop still
            // polling then returns false on its next pass.
            ConnectedByType = ConnectedByType.Closed;

            if (CommandsFormatter != null)
            {
                CommandsFormatter.PCBConnection.Close();
            }

            CommandsFormatter = null;

            if (GUIDispatcher != null)
            {
                GUIDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(OnConnectionClosed));
            }
        }

        /// <summary>
        /// Convenience overloads: they supply a cancel flag that nothing sets, or a discarded data
        /// output, and forward to the full overload.
        /// </summary>
        public bool WaitForEvent(RecCommandsEvents commandEvent, TimeSpan timeout)
        {
            bool doBreak = false;
            return WaitForEvent(commandEvent, timeout, ref doBreak);
        }

        public bool WaitForEvent(RecCommandsEvents commandEvent, TimeSpan timeout, out byte[] dataReceived) {
            bool doBreak = false;
            return WaitForEvent(commandEvent, timeout, out dataReceived, ref doBreak);
        }

        /// <summary>
        /// doBreak is passed by reference down to WaitProc, so the caller's variable is read on
        /// every poll and setting it to true ends the wait with false.
        /// </summary>
        public bool WaitForEvent(RecCommandsEvents commandEvent, TimeSpan timeout, ref bool doBreak) {
            byte[] data_dummy;
            return WaitForEvent(commandEvent, timeout, out data_dummy, ref doBreak);
        }

        /// <summary>
        /// Maps the event to its flag, or to its flag and data pair, and waits on it. The wait must
        /// follow the matching send, because the send clears the flag. A reply that arrives between
        /// the send and this call is not lost, because the flag stays set until WaitProc consumes
        /// it. An event not listed here returns false at once with null data.
        /// </summary>
        public bool WaitForEvent(RecCommandsEvents commandEvent, TimeSpan timeout, out byte[] dataReceived, ref bool doBreak) {
            dataReceived = null; //will be filled later

            switch (commandEvent)
            {

                    #region Simple events
                    // Simple events report only success or failure; dataReceived stays null for
                    // them.
                    case RecCommandsEvents.Echo:
                        return WaitProc(ref iEchoReceived, timeout.TotalMilliseconds, ref doBreak);
                    case RecCommandsEvents.MainEnteredBootloader:
                        return WaitProc(ref iMainEnterBLConfirmed, timeout.TotalMilliseconds, ref doBreak);
                    case RecCommandsEvents.ComEnteredBootloader:
                        return WaitProc(ref iComEnterBLConfirmed, timeout.TotalMilliseconds, ref doBreak);
                    case RecCommandsEvents.FirmwareBlockProgrammed:
                        return WaitProc(ref iFWBlockProgrammed, timeout.TotalMilliseconds, ref doBreak);
                    case RecCommandsEvents.FirmwareProgrammingStarted:
                        return WaitProc(ref iFWProgrammingStarted, timeout.TotalMilliseconds, ref doBreak);
                    #endregion
                    #region Events with data
                    // Events with data return a copy of the reply's payload through dataReceived
                    // when the wait succeeds.
                    case RecCommandsEvents.MainInfo:
                        return WaitForResponseWithData(ref iMainInfoReceived, ref iMainInfoBytes, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.MainName:
                        return WaitForResponseWithData(ref iMainNameReceived, ref iMainNameBytes, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.GeoPositionGet:
                        return WaitForResponseWithData(ref iGeoPositionGetReceived, ref iGeoPositionGetBytes, timeout.TotalMilliseconds, out dataReceived, ref doBreak); 
                    case RecCommandsEvents.GeoPositionSet:
                        return WaitForResponseWithData(ref iGeoPositionSetReceived, ref iGeoPositionSetBytes, timeout.TotalMilliseconds, out dataReceived, ref doBreak); 
                    case RecCommandsEvents.ProjectInfo:
                        return WaitForResponseWithData(ref iProjectInfoReceived, ref iProjectInfoBytes, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.RunScript:
                        return WaitForResponseWithData(ref iRunScriptReceived, ref iRunScriptBytes, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.ConnectRequest:
                        return WaitForResponseWithData(ref iConnectRequestReceived, ref iConnectRequestRandomBytes, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.ConnectAuthKey:
                        return WaitForResponseWithData(ref iConnectAuthKeyReceived, ref iConnectAuthKeyResponse, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.ChangeConnectionAuthKeyRet:
                        return WaitForResponseWithData(ref iNewConnectionAuthKeyReceived, ref iNewConnectionAuthKeyResponse, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.GetFlashInfo:
                        return WaitForResponseWithData(ref iGetFlashInfoReceived, ref iGetFlashInfoData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.BlockWriteFinish:
                        return WaitForResponseWithData(ref iBlockWriteFinishReceived, ref iBlockWriteFinishData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.HomerFileSystemBlockWriteFinish:
                        return WaitForResponseWithData(ref iHomerFileSystemWriteFinishReceived, ref iHomerFileSystemWriteFinishResponse, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.BlockReadFinish:
                        return WaitForResponseWithData(ref iBlockReadFinishReceived, ref iBlockReadFinishData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.HomerFileSystemBlockReadFinish:
                        return WaitForResponseWithData(ref iHomerFileSystemBlockReadFinishReceived, ref iHomerFileSystemBlockReadFinishData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.SetNetDevice:
                        return WaitForResponseWithData(ref iSetNetDeviceReceived, ref iSetNetDeviceData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.RamForIdRead:
                        return WaitForResponseWithData(ref iReadRamForIdReceived, ref iReadRamForIdData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    #endregion

                    #region BL Info
                    // Both of these wait on replies to COM_CMD_VERSION; the receive handler sends
                    // the COM reply to one pair and the ROUTER reply to the other.
                    case RecCommandsEvents.GetComInfo:
                        return WaitForResponseWithData(ref iComInfoReceived, ref iComInfoBytes, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.GetRouterInfo:
                        return WaitForResponseWithData(ref iRouterReceived, ref iRouterReceivedBytes, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    #endregion
                    #region BL IPV6
                    case RecCommandsEvents.NetworkInterfacesReport:
                        return WaitForResponseWithData(ref iNetworkInterfacesReportReceived, ref iNetworkInterfacesReportData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);

                    #endregion
                    #region BL ZWIR Gateway
                    case RecCommandsEvents.ZwirGatewayInclusionStatus:
                        return WaitForResponseWithData(ref iZwirGatewayInclusionStatusReceived, ref iZwirGatewayInclusionStatusData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    #endregion
                    #region BL ZWIR Module
                    case RecCommandsEvents.ZwirModuleInclusionStatus:
                        return WaitForResponseWithData(ref iZwirModuleInclusionStatusReceived, ref iZwirModuleInclusionStatusData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    #endregion

                    case RecCommandsEvents.ZwirGatewayReport:
                        return WaitForResponseWithData(ref iZwirGatewayReportReceived, ref iZwirGatewayReportData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.ZwirModulesReport:
                        return WaitForResponseWithData(ref iZwirModulesReportReceived, ref iZwirModulesReportData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);

                    #region BL EnOcean Inclusion
                    case RecCommandsEvents.EnOceanInclusionStatus:
                        return WaitForResponseWithData(ref iEnOceanInclusionStatusReceived, ref iEnOceanInclusionStatusData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    #endregion
                    #region Get connected protocols and gateways info
                    case RecCommandsEvents.GetProtocolsInfo:
                        return WaitForResponseWithData(ref iGetProtocolsInfoReceived, ref iGetProtocolsInfoData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    case RecCommandsEvents.GetGatewaysInfo:
                        return WaitForResponseWithData(ref iGetGatewaysInfoReceived, ref iGetGatewaysInfoData, timeout.TotalMilliseconds, out dataReceived, ref doBreak);
                    #endregion
                }

            return false;
        }

        /// <summary>
        /// Must be called before OpenByUSB or OpenByIP, since Open throws without a dispatcher.
        /// Every event this class raises is queued on this dispatcher, so handlers run on its
        /// thread.
        /// </summary>
        public void AttachGUIDispatcher(Dispatcher guiDispatcher)
        {
            if (guiDispatcher == null)
                throw new ArgumentNullException("guiDispatcher");

            GUIDispatcher = guiDispatcher;
        }

        /// <summary>
        /// True only when a formatter exists and its underlying connection reports that it is open;
        /// the send helpers and WaitProc both check this.
        /// </summary>
        public bool IsOpened
        {
            get
            {
                return CommandsFormatter != null && CommandsFormatter.PCBConnection.Opened;
            }
        }

        /// <summary>
        /// Stays Closed until Open succeeds. Close sets it back to Closed, and so does the start of
        /// each open attempt.
        /// </summary>
        public ConnectedByType ConnectedByType { get; private set; }

        /// <summary>
        /// Set once in the constructor and kept across reconnects.
        /// </summary>
        public RamQueryManager RamQuery { get; private set; }
        #endregion

        /// <summary>
        /// Returns the connection description only for LAN and LAN_SSH, and an empty string
        /// otherwise. Any exception is swallowed, so when no connection exists the null formatter's
        /// failure also gives an empty string.
        /// </summary>
        public string ConnectionAddressForMobilePanel()
        {
            try
            {
                var conType = CommandsFormatter.PCBConnection.ConnectionType();
                string conDescription = CommandsFormatter.PCBConnection.ConnectionDescription();
                if (conType != null && (conType == ConnectionTypes.LAN || conType == ConnectionTypes.LAN_SSH))
                    return conDescription;
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Builds a text for the status display from the connection type and its description. For
        /// example, a USB connection described as X gives ConStatus_USB followed by " (X)". An
        /// unknown null type gives ConStatus_Unknown with no description, and a closed connection
        /// gives ConStatus_None.
        /// </summary>
        public string ConnectionDescription
        {
            get
            {
                if (IsOpened)
                {
                    var conType = CommandsFormatter.PCBConnection.ConnectionType();
                    string conDescription = CommandsFormatter.PCBConnection.ConnectionDescription();

                    if (conType == null) return ConToPcb_Res.ConStatus_Unknown;
                    if (conDescription != null) conDescription = " (" + conDescription + ")"; else conDescription = "";

                    switch (conType.Value)
                    {
                        case ConnectionTypes.Emulator: return ConToPcb_Res.ConStatus_Emulation + conDescription;
                        case ConnectionTypes.RS232: return ConToPcb_Res.ConStatus_SerialPort + conDescription;
                        case ConnectionTypes.USB: return ConToPcb_Res.ConStatus_USB + conDescription;
                        case ConnectionTypes.LAN: return ConToPcb_Res.ConStatus_TCP + conDescription;
                        case ConnectionTypes.LAN_SSH: return ConToPcb_Res.ConStatus_TCP_SSH + conDescription;
                        default: return ConToPcb_Res.ConStatus_Unknown + conDescription;
                    }
                }

                return ConToPcb_Res.ConStatus_None;
            }
        }

        #region Private helpers
        /// <summary>
        /// Shared last step of both open methods. If opening throws, it closes a connection that
        /// got partly open, drops the formatter so a new attempt is not refused, and rethrows.
        /// ConnectedByType is set only after success. Opening does not raise ConnectionOpened;
        /// FireConnectionOpened does that separately.
        /// </summary>
        private void Open(ConnectedByType conByType)
        {
            if (GUIDispatcher == null)
            {
                throw new Exception(ConToPcb_Res.Exception_GUIDispatcherIsNotSetPleaseMakeSureThatAttachGUIDispatcherMethodWasCalled);
            }

            if (CommandsFormatter == null)
            {
                throw new Exception(ConToPcb_Res.Exception_FormaterIsNull);
            }

            try
            {
                CommandsFormatter.PCBConnection.Open();
            }
            catch
            {
                if (CommandsFormatter.PCBConnection.Opened)
                    CommandsFormatter.PCBConnection.Close();

                CommandsFormatter = null;

                throw;
            }

            ConnectedByType = conByType;
        }

        /// <summary>
        /// Builds the byte-level connection for the given type and config and wraps it in the
        /// default command formatter. The receive and connection-lost handlers are attached here,
        /// before Open, so replies that arrive right after opening are already handled.
        /// </summary>
        private void CreateFormatter(ConnectionTypes conType, PCBConnectionConfig conConfig)
        {
            IByteSenderReceiver connection = ConnectionFactory.CreateConnection(conType, conConfig);

            CommandsFormatter = DefaultPCBCommandsFormatterFactory.CreateDefaultPCBCommandsFormatter(DefaultPCBCommandsFormatters.DefaultFormatter, connection);
            CommandsFormatter.CommandReceived += CommandsFormatter_CommandReceived;
            CommandsFormatter.PCBConnection.ConnectionLost += PCBConnection_ConnectionLost;
        }

        #region Wait helpers
        /// <summary>
        /// Polls the flag every 10 ms. The flag is checked before timeout, cancel and connection
        /// state, so a reply that is already stored wins even if the link has since closed. It
        /// returns false once the elapsed ticks exceed the timeout (about 20 polls for 200 ms), or
        /// when doBreak is set or the connection is no longer open. The elapsed time comes from
        /// subtracting two Environment.TickCount values, which still gives the right difference
        /// when the counter wraps.
        /// </summary>
        private bool WaitProc(ref bool waitVar, double milliseconds, ref bool doBreak)
        {
            int startTickCount = Environment.TickCount;

            while (waitVar == false)
            {
                if ((Environment.TickCount - startTickCount) > milliseconds) {
                    return false;
                }
                if (doBreak || (!IsOpened)) return false;

                Thread.Sleep(10);
            }

            // Consuming the flag means each reply satisfies exactly one wait; a second wait
            // without a new send times out.
            waitVar = false;
            return true;
        }

        /// <summary>
        /// After a successful wait it copies the stored payload into a fresh array for the caller.
        /// When the wait succeeds but the reply had no bytes, it returns true with null data.
        /// </summary>
        private bool WaitForResponseWithData(ref bool waitVariable, ref byte[] responseArray, double timeout, out byte[] dataReceived, ref bool doBreak)
        {
            dataReceived = null;

            bool result = WaitProc(ref waitVariable, timeout, ref doBreak);
            if (result && responseArray != null && responseArray.Length > 0)
            {
                dataReceived = new byte[responseArray.Length];
                Array.Copy(responseArray, dataReceived, dataReceived.Length);
            }

            return result;
        }

        /// <summary>
        /// Clears the flag and the stored payload before sending, so a reply left over from an
        /// earlier request is not mistaken for this one's. When no connection is open it only logs
        /// and returns; the flag stays false and the following wait returns false through the
        /// IsOpened check. Any exception from sending is handled as a lost connection instead of
        /// reaching the caller.
        /// </summary>
        private void SendRequestWithWaitVariableReset(string methodName, ref bool waitVariable, ref byte[] responseArray, int destination, int command, byte[] data)
        {
            if (IsOpened == false)
            {
                string message = methodName + ":" + ConToPcb_Res.Exception_ConnectionIsNotOpened;
                Log.Error(message);
                return;
            }

            waitVariable = false;
            responseArray = null;

            try
            {
                // A null or empty payload is sent as a command without data rather than as zero
                // bytes of data.
                if (data != null && data.Length > 0)
                    CommandsFormatter.Send(destination, command, data, data.Length);
                else
                    CommandsFormatter.Send(destination, command);
            }
            catch (Exception)
            {
                PCBConnection_ConnectionLost();
            }
        }

        /// <summary>
        /// Sends with a payload and leaves every flag alone. Callers that wait for a reply, such as
        /// the firmware methods, clear their own flag before calling this.
        /// </summary>
        private void SendRequest(string methodName, int destination, int command, byte[] data)
        {
            if (IsOpened == false)
            {
                string message = methodName + ":" + ConToPcb_Res.Exception_ConnectionIsNotOpened;
                Log.Error(message);
                return;
            }

            try
            {
                CommandsFormatter.Send(destination, command, data, data.Length);
            }
            catch (Exception)
            {
                PCBConnection_ConnectionLost();
            }
        }

        /// <summary>
        /// Payload-free form of SendRequest, with the same open check and the same lost-connection
        /// handling on a send error.
        /// </summary>
        private void SendRequest(string methodName, int destination, int command)
        {
            if (IsOpened == false)
            {
                string message = methodName + ":" + ConToPcb_Res.Exception_ConnectionIsNotOpened;
                Log.Error(message);
                return;
            }

            try
            {
                CommandsFormatter.Send(destination, command);
            }
            catch (Exception)
            {
                PCBConnection_ConnectionLost();
            }
        }

        /// <summary>
        /// Called on the receiving thread. It copies the first count bytes into a new array, so the
        /// stored payload does not depend on what later happens to the handler's buffer. When count
        /// is 0 the payload keeps the null left by the last send. The flag is set after the copy.
        /// </summary>
        private void ProcessReceivedCommandDataForWaitEvents(int count, byte[] data, ref bool waitVariable, ref byte[] responseArray)
        {
            if (count > 0)
            {
                responseArray = new byte[count];
                Array.Copy(data, responseArray, count);
            }
            waitVariable = true;
        }
        #endregion
        #endregion
        #region BasicUnit Properties
        /// <summary>
        /// Null whenever no connection exists. CreateFormatter sets it, and Close, a failed Open
        /// and lost-connection handling clear it.
        /// </summary>
        private IDefaultPCBCommandsFormatter CommandsFormatter { get; set; }

        /// <summary>
        /// Set only through AttachGUIDispatcher; every event is queued on it.
        /// </summary>
        private Dispatcher GUIDispatcher { get; set; }

        #endregion

        #region BasicUnit Request commands  (EVT_SOURCE.CMD_PARAM_NUM)
        /// <summary>
        /// Clears the echo flag itself because SendRequest does not; wait with
        /// RecCommandsEvents.Echo afterwards.
        /// </summary>
        public void SendEcho()
        {
            iEchoReceived = false;
            SendRequest("SendEcho", MAIN, ECHO);
        }

        public void SendMainInfo()
        {
            // Asks MAIN for its info without a payload; wait with RecCommandsEvents.MainInfo for
            // the reply bytes.
            SendRequestWithWaitVariableReset("SendMainInfo", ref iMainInfoReceived, ref iMainInfoBytes, MAIN, MAIN_CMD_MAIN_INFO, null);
        }

        public void SendMainName(byte[] data)
        {
            // The caller's bytes go out as the payload, and the reply is waited on as
            // RecCommandsEvents.MainName.
            SendRequestWithWaitVariableReset("SendMainInfo", ref iMainNameReceived, ref iMainNameBytes, MAIN, MAIN_CMD_MAIN_NAME, data);
        }


        public void SendGeoPositionGet()
        {
            // The get and set geo-position requests have separate flag pairs, so waiting on one is
            // not satisfied by the other's reply.
            SendRequestWithWaitVariableReset("SendGeoPositionGet", ref iGeoPositionGetReceived, ref iGeoPositionGetBytes, MAIN, MAIN_CMD_MAIN_GEOPOSITION_GET, null);
        }

        public void SendGeoPositionSet(byte[] data)
        {
            SendRequestWithWaitVariableReset("SendGeoPositionSet", ref iGeoPositionSetReceived, ref iGeoPositionSetBytes, MAIN, MAIN_CMD_MAIN_GEOPOSITION_SET, data);
        }

        public void SendProjectInfo()
        {
            SendRequestWithWaitVariableReset("SendProjectInfo", ref iProjectInfoReceived, ref iProjectInfoBytes, MAIN, MAIN_CMD_PROJECT_INFO, null);
        }

        public void SendGetComVersion()
        {
            // Same version code as SendGetRouterVersion but sent to COM; the reply is waited on as
            // GetComInfo.
            SendRequestWithWaitVariableReset("SendGetComVersion", ref iComInfoReceived, ref iComInfoBytes, COM, COM_CMD_VERSION, null);
        }

        public void SendGetRouterVersion()
        {
            // Sends the version code to ROUTER; the reply is waited on as GetRouterInfo.
            SendRequestWithWaitVariableReset("SendGetRouterVersion", ref iRouterReceived, ref iRouterReceivedBytes, ROUTER, COM_CMD_VERSION, null);
        }

        public void SendConnectRequest()
        {
            // Sends a one-byte payload of 1. The reply's payload is kept for
            // RecCommandsEvents.ConnectRequest, and the IP emulator records this request followed
            // by an auth-key send.
            SendRequestWithWaitVariableReset("SendConnectRequest", ref iConnectRequestReceived, ref iConnectRequestRandomBytes,
                MAIN, MAIN_CMD_CONNECT_REQUEST, new byte[]{1});
        }

        public void SendConnectAuthKey(byte[] key)
        {
            // The caller's key bytes go out as the payload; the reply is waited on as
            // RecCommandsEvents.ConnectAuthKey.
            SendRequestWithWaitVariableReset("SendConnectAuthKey", ref iConnectAuthKeyReceived, ref iConnectAuthKeyResponse, MAIN, MAIN_CMD_CONNECT_AUTH_KEY, key);
        }

        public void SendNewConnectionAuthorizationKey(byte[] key)
        {
            // Its reply arrives under the same code and is waited on as
            // ChangeConnectionAuthKeyRet.
            SendRequestWithWaitVariableReset("SendNewConnectionAuthorizationKey", ref iNewConnectionAuthKeyReceived, ref iNewConnectionAuthKeyResponse, MAIN, MAIN_CMD_SET_PASSWORD, key);
        }

        public void SendGetFlashInfo()
        {
            SendRequestWithWaitVariableReset("SendGetFlashInfo", ref iGetFlashInfoReceived, ref iGetFlashInfoData, MAIN, GET_FLASH_INFO, null);
        }

        /// <summary>
        /// The reply comes back under MAIN_CMM_BLOCK_WRITE_FINISH, not this command's code, and is
        /// waited on as BlockWriteFinish.
        /// </summary>
        public void SendWriteProgramData(byte[] data)
        {
            SendRequestWithWaitVariableReset("SendWriteProgramData", ref iBlockWriteFinishReceived, ref iBlockWriteFinishData, MAIN, MAIN_CMD_WRITE_PROGRAM_DATA, data);
        }

        public void SendReadProgramData(int blockNr)
        {
            // The block number is cast to one byte, so 257 is sent as 1.
            SendRequestWithWaitVariableReset("SendReadProgramData", ref iBlockReadFinishReceived, ref iBlockReadFinishData, MAIN, MAIN_CMD_READ_ROM_BLOCK, new byte[] { (byte)blockNr });//5. parameter = blockNr
        }

        public void SendWriteFileToHomerFileSystem(string fileName, int fileOffset, byte mode, byte[] data)
        {
            // A file name longer than four characters or null is rejected here, before anything is
            // built or sent.
            if (ViolatesHomerFileSystemFileNameSpecification(fileName))
            {
                throw new ArgumentException("fileName is not valid 4 byte string.");
            }

            // Twelve-byte header followed by the data; wait on HomerFileSystemBlockWriteFinish for
            // the reply.
            byte[] bufferData = PrepareHomerFileSystemWriteBuffer(fileName, fileOffset, mode, data);

            //Send
            SendRequestWithWaitVariableReset("SendWriteFileToHomerFileSystem", ref iHomerFileSystemWriteFinishReceived, ref iHomerFileSystemWriteFinishResponse, MAIN, MAIN_CMD_WRITE_FS_FILE, bufferData);
        }

        public void SendReadFileFromHomerFileSystem(string fileName, int fileOffset, int countToRead)
        {
            if (ViolatesHomerFileSystemFileNameSpecification(fileName))
            {
                throw new ArgumentException("fileName is not valid 4 byte string.");
            }

            // The read request is the header alone, with mode 0 and countToRead in the size field;
            // the returned bytes come through HomerFileSystemBlockReadFinish.
            byte[] bufferData = PrepareHomerFileSystemHeader(fileName, fileOffset, 0, countToRead);

            //Send
            SendRequestWithWaitVariableReset("SendReadFileFromHomerFileSystem", ref iHomerFileSystemBlockReadFinishReceived, 
                                                 ref iHomerFileSystemBlockReadFinishData, MAIN, MAIN_CMD_READ_FS_FILE, bufferData);
        }

        public void SendSaveRAMbackup()
        {
            // Sent without a payload and without any flag, so there is nothing to wait on.
            SendRequest("SendSaveRAMbackup", MAIN, MAIN_CMD_SAVE_RAM_BACKUP);//2A(max. 255B), 2. p -> 0x0F151219
        }

        public void RunScript(byte[] arguments)
        {
            // The name string is used only in the error log when the connection is closed; the
            // reply is waited on as RecCommandsEvents.RunScript.
            SendRequestWithWaitVariableReset("SendRunScript", ref iRunScriptReceived, ref iRunScriptBytes, MAIN, MAIN_CMD_RUN_SCRIPT, arguments);
        }

        private bool ViolatesHomerFileSystemFileNameSpecification(string fileName)
        {
            // Rejects only null and names longer than four characters. A shorter name passes here
            // but then fails the twelve-byte check in PrepareHomerFileSystemHeader.
            return fileName == null || fileName.Length > 4;
        }

        private byte[] PrepareHomerFileSystemWriteBuffer(string fileName, int fileOffset, byte mode, byte[] data)
        {
            // The header's size field is set from data.Length, so it always matches the bytes
            // appended after it.
            byte[] headerDataBuffer = PrepareHomerFileSystemHeader(fileName, fileOffset, mode, data.Length);

            // Header bytes first, then the data, in one buffer sent as a single payload.
            byte[] writeBuffer = new byte[headerDataBuffer.Length + data.Length];
            int writeBufferIndex = 0; //ok

            for (var i = 0; i < headerDataBuffer.Length; i++)
            {
                writeBuffer[writeBufferIndex++] = headerDataBuffer[i];
            }

            for (var i = 0; i < data.Length; i++) 
            {
                writeBuffer[writeBufferIndex++] = data[i];
            }

            return writeBuffer;
        }

        /// <summary>
        /// Header layout: name bytes, the four BitConverter bytes of the offset, the two bytes of
        /// the size, the mode, then a zero. For example, name "ABCD", offset 256, mode 1 and size
        /// 10 give 41 42 43 44, 00 01 00 00, 0A 00, 01, 00 on a little-endian host.
        /// </summary>
        private byte[] PrepareHomerFileSystemHeader(string fileName, int fileOffset, byte mode, int dataCount)
        {
            // The name is encoded as UTF-8, so a four-character name with non-ASCII characters
            // yields more than four bytes and trips the size check below.
            byte[] asciiEncodedFileNameArray = Encoding.UTF8.GetBytes(fileName);

            byte[] fileOffsetArray = BitConverter.GetBytes(fileOffset);//little endian: 32-bit signed integer + udelat to same na strane pcb. 
            // Only the low 16 bits of the count are kept; 70000 becomes 4464.
            byte[] sizeArray = BitConverter.GetBytes((short)(dataCount & 0xFFFF)); //little endian: 16-bit unsigned integer


            byte[] prefixDataBuffer = new byte[asciiEncodedFileNameArray.Length + fileOffsetArray.Length + sizeArray.Length + 2];
            int writeBufferIndex = 0; //ok

            for (var i = 0; i < asciiEncodedFileNameArray.Length; i++) 
            {
                prefixDataBuffer[writeBufferIndex++] = asciiEncodedFileNameArray[i];
            }

            for (var i = 0; i < fileOffsetArray.Length; i++) 
            {
                prefixDataBuffer[writeBufferIndex++] = fileOffsetArray[i];
            }

            for (var i = 0; i < sizeArray.Length; i++) 
            {
                prefixDataBuffer[writeBufferIndex++] = sizeArray[i];
            }

            prefixDataBuffer[writeBufferIndex++] = mode;
            prefixDataBuffer[writeBufferIndex++] = 0x00;//align

            // The size is twelve only when the name encodes to exactly four bytes: "AB" gives 2 +
            // 4 + 2 + 2 = 10 and throws.
            if (!(prefixDataBuffer.Length == 12))
            {
                throw new Exception("Prepared HFS header data has inconsistent size.");
            }

            return prefixDataBuffer;
        }

        public void SendSetNetDevice(byte[] data) {
            // Sent to COM; the reply is matched by code alone and waited on as SetNetDevice.
            SendRequestWithWaitVariableReset("SendSetNetDevice", ref iSetNetDeviceReceived, ref iSetNetDeviceData, COM, COM_CMD_SET_NET_DEVICE, data);
        }

        /// <summary>
        /// Payload: address low then high byte, count low then high byte, then the masked flag.
        /// Address 0x1234 with count 16, masked, gives 34 12 10 00 01. Values above 0xFFFF keep
        /// only their low 16 bits. No flag is set, and replies reach RamQuery.ProcessCommand.
        /// </summary>
        public void SendReadRam(int startAddress, int byteCount, bool masked)
        {
            byte[] data = new byte[5];
            data[0] = (byte)((startAddress) & 0x00FF); //LSB
            data[1] = (byte)((startAddress >> 8) & 0x00FF); //MSB
            data[2] = (byte)((byteCount) & 0x00FF);//LSB
            data[3] = (byte)((byteCount >> 8) & 0x00FF);//MSB
            data[4] = masked == true ? (byte) 1 : (byte) 0; //Masked {0 - Unmasked, 1 - Masked} un/masked. Masked means, that the command is redirected to destination. Unmasked means, that follows original source/destination parameters.
            SendRequest("SendReadRam", MAIN, MAIN_CMD_READ_RAM, data);
        }

        /// <summary>
        /// Same five-byte layout as SendReadRam with the masked byte fixed at 0, but sent under the
        /// ID code and waited on as RamForIdRead.
        /// </summary>
        public void SendReadRamForId(int startAddress, int byteCount) //9B 2C 00 00 38 02 00
        {
            byte[] data = new byte[5];
            data[0] = (byte)((startAddress) & 0x00FF); //LSB
            data[1] = (byte)((startAddress >> 8) & 0x00FF); //MSB
            data[2] = (byte)((byteCount) & 0x00FF);//LSB
            data[3] = (byte)((byteCount >> 8) & 0x00FF);//MSB
            data[4] = 0; //Masked {0 - Unmasked, 1 - Masked} un/masked. Masked means, that the command is redirected to destination. Unmasked means, that follows original source/destination parameters.
            SendRequestWithWaitVariableReset("SendReadRamForId", ref iReadRamForIdReceived, ref iReadRamForIdData, MAIN, MAIN_CMD_READ_RAM_FOR_ID, data);
        }

        /// <summary>
        /// Throws for null or empty data before sending. The payload is the two-byte little-endian
        /// address followed by the data, so address 0x0102 with one byte AA gives 02 01 AA.
        /// </summary>
        public void SendWriteRam(int startAddress, byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(ConToPcb_Res.ArgumentNullException_Data);

            if (data.Length == 0)
                throw new ArgumentException(ConToPcb_Res.ArgumentException_DataCannotBeEmpty);

            byte[] ramData = new byte[2 + data.Length];
            ramData[0] = (byte)((startAddress) & 0x00FF); //LSB
            ramData[1] = (byte)((startAddress >> 8) & 0x00FF); //MSB
            for (int i = 0; i < data.Length; i++)
            {
                ramData[2 + i] = data[i];
            }

            SendRequest("SendWriteRam", MAIN, MAIN_CMD_WRITE_RAM_DATA, ramData);
        }

        /// <summary>
        /// The caller's bytes are sent unchanged, after the same null and empty checks as
        /// SendWriteRam.
        /// </summary>
        public void SendWriteRamMultiAddress(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException(ConToPcb_Res.ArgumentNullException_Data);

            if (data.Length == 0)
                throw new ArgumentException(ConToPcb_Res.ArgumentException_DataCannotBeEmpty);

            SendRequest("SendWriteRamMultiAddress", MAIN, MAIN_CMD_WRITE_RAM_MULTI_ADDRESS, data);
        }

        /// <summary>
        /// Builds seven bytes: a fixed first byte, minute, hour, day, month, then the year low byte
        /// and high byte (a year value of 300 gives 2C 01). Convert.ToByte throws OverflowException
        /// for any value outside 0 to 255, so bad input fails before anything is sent.
        /// </summary>
        public void SendSetLocalTime(int year, int month, int day, int hour, int minute)
        {
            byte[] data = new byte[7];
            data[0] = Convert.ToByte(30);
            data[1] = Convert.ToByte(minute);
            data[2] = Convert.ToByte(hour);
            data[3] = Convert.ToByte(day);//working count from 0
            data[4] = Convert.ToByte(month);//working count from 0
            data[5] = Convert.ToByte(year & 0x00FF);
            data[6] = Convert.ToByte((year >> 8) & 0x00FF);

            SendRequest("SendSetLocalTime", MAIN, MAIN_CMD_TIME_SET, data);                        
        }

        /// <summary>
        /// Clears the main processor's confirmation flag first. The receive handler sets it only
        /// when the bootloader reply's sender is MAIN; wait with MainEnteredBootloader.
        /// </summary>
        public void MainToBL()
        {
            iMainEnterBLConfirmed = false;
            SendRequest("MainToBL", MAIN, CMD_ENTER_BL);
        }

        /// <summary>
        /// Same as MainToBL for COM; the confirmation arrives as ComEnteredBootloader only when the
        /// sender is COM.
        /// </summary>
        public void ComToBL()
        {
            iComEnterBLConfirmed = false;
            SendRequest("ComToBL", COM, CMD_ENTER_BL);
        }

        /// <summary>
        /// Clears the started flag before sending to the caller's processor index. Any sender's
        /// reply under this code sets it; wait with FirmwareProgrammingStarted.
        /// </summary>
        public void SendFirmwareProgrammingStart(int processorIndex, byte[] message)
        {
            iFWProgrammingStarted = false;
            SendRequest("SendFirmwareProgrammingStart", processorIndex, CMD_FLASH_FW_START_PROGRAM, message);
        }

        /// <summary>
        /// Clears the block flag before each block, so each block needs its own reply before
        /// FirmwareBlockProgrammed succeeds again.
        /// </summary>
        public void SendFirmwareProgrammingBlock(int processorIndex, byte[] message)
        {
            iFWBlockProgrammed = false;
            SendRequest("SendFirmwareProgrammingBlock", processorIndex, CMD_FLASH_FW_BLOCK_WRITE, message);
        }

        /// <summary>
        /// No flag is cleared and no reply is waited on for the finish step.
        /// </summary>
        public void SendFirmwareProgrammingFinish(int processorIndex, byte[] message)
        {
            SendRequest("SendFirmwareProgrammingFinish", processorIndex, CMD_FLASH_FW_FINISH_PROGRAM, message);
        }

        /// <summary>
        /// Reset carries no payload and sets no flag.
        /// </summary>
        public void SendProcReset(int processorIndex)
        {
            SendRequest("SendProcReset", processorIndex, CMD_RESET);
        }

        /// <summary>
        /// The flash programming start and end commands go to MAIN without a payload and are not
        /// waited on.
        /// </summary>
        public void SendFlashProgrammingStart()
        {
            SendRequest("SendFlashProgrammingStart", MAIN, MAIN_CMD_FLASH_PROGRAMMING_START);
        }

        public void SendFlashProgrammingEnd()
        {
            SendRequest("SendFlashProgrammingEnd", MAIN, MAIN_CMD_FLASH_PROGRAMMING_END);
        }

        /// <summary>
        /// Sends the low byte of the interface query code to OTHERS; the report arrives as 0x02 and
        /// is waited on as NetworkInterfacesReport.
        /// </summary>
        public void SendNetworkInterfacesQuery()
        {
            // COM_CMD_NETWORK_IPv6_INTERFACE_QUERY
            SendRequestWithWaitVariableReset("SendNetworkInterfacesQuery", ref iNetworkInterfacesReportReceived, ref iNetworkInterfacesReportData,
                                                OTHERS, 0x01, null);
        }

        /// <summary>
        /// Goes out as 0x03; the status returns as 0x04 and is waited on as
        /// ZwirGatewayInclusionStatus.
        /// </summary>
        public void SendZwirGatewayInclusion(byte[] bytes)
        {
            SendRequestWithWaitVariableReset("SendZwirGatewayInclusion", ref iZwirGatewayInclusionStatusReceived, 
                                                ref iZwirGatewayInclusionStatusData, OTHERS, 0x03, bytes);
        }

        public void SendZwirModuleInclusion(bool usb, byte[] bytes)
        {
            // The mask keeps the low byte: 0x1605 is sent as 0x05 and the USB form 0x160D as 0x0D.
            // Both are answered as 0x06 under ZwirModuleInclusionStatus.
            int command = (usb ? COM_CMD_ZWIR_MODULE_INCLUSION_USB : COM_CMD_ZWIR_MODULE_INCLUSION);
            SendRequestWithWaitVariableReset("SendZwirModuleInclusion", ref iZwirModuleInclusionStatusReceived,
                                            ref iZwirModuleInclusionStatusData, OTHERS, command & 0xFF, bytes);
        }

        /// <summary>
        /// Goes out as 0x07; the report returns as 0x08 and is waited on as ZwirGatewayReport.
        /// </summary>
        public void SendScanGateways(byte[] data)
        {
            SendRequestWithWaitVariableReset("SendScanGateways", ref iZwirGatewayReportReceived, ref iZwirGatewayReportData,
                                            OTHERS, 0x07, data);
        }

        public void SendScanModules(bool usb, byte[] data)
        {
            // COM_CMD_ZWIR_MODULE_SCAN or COM_CMD_ZWIR_MODULE_SCAN_USB
            int command = (usb ? COM_CMD_ZWIR_MODULE_SCAN_USB : COM_CMD_ZWIR_MODULE_SCAN);
            // 0x1609 is sent as 0x09 and the USB form 0x160E as 0x0E; either report comes back as
            // 0x0A under ZwirModulesReport.
            SendRequestWithWaitVariableReset("SendScanModules", ref iZwirModulesReportReceived,
                                            ref iZwirModulesReportData, OTHERS, command & 0xFF, data);
        }

        /// <summary>
        /// Goes out as 0x11; the status comes back as 0x12 under EnOceanInclusionStatus.
        /// </summary>
        public void SendEnOceanInclusion(byte[] bytes)
        {
            SendRequestWithWaitVariableReset("SendEnOceanInclusion", ref iEnOceanInclusionStatusReceived, 
                                                ref iEnOceanInclusionStatusData, OTHERS, 0x11, bytes);
        }

        public void SendGetProtocolsInfo()
        {
            // The reply comes from ROUTER under GET_PROTOCOLS_INFO_RECEIVED and is waited on as
            // GetProtocolsInfo.
            SendRequestWithWaitVariableReset("SendGetProtocolsInfo", ref iGetProtocolsInfoReceived, ref iGetProtocolsInfoData,
                ROUTER, GET_PROTOCOLS_INFO, null);
        }

        public void SendGetGatewaysInfo()
        {
            // The reply comes from ROUTER under GET_GATEAYS_INFO_RECEIVED and is waited on as
            // GetGatewaysInfo.
            SendRequestWithWaitVariableReset("SendGetGatewaysInfo", ref iGetGatewaysInfoReceived, ref iGetGatewaysInfoData,
                ROUTER, GET_GATEWAYS_INFO, null);
        }
        #endregion
        #region CommandReceived
        /// <summary>
        /// Runs on the connection's receiving thread. RAM query processing comes first, then the
        /// wait flags, then the command is queued to the GUI. The checks are separate ifs, not
        /// else-if, so every matching branch runs for one command. Any exception, from RamQuery
        /// included, is handled as a lost connection.
        /// </summary>
        private void CommandsFormatter_CommandReceived(int sender, int command, byte[] data, int count)
        {

                try
                {

                    RamQuery.ProcessCommand(command, data, count);

                    #region handle events that execute in the same thread like pcb connection protocol handler

                    #region Simple events
                    // These simple events carry no payload; echo, block-write and start-program
                    // replies set their flags from any sender.
                    if (command == ECHO)
                    {
                        iEchoReceived = true;
                    }

                    if (command == CMD_ENTER_BL)
                    {
                        if (sender == MAIN) iMainEnterBLConfirmed = true;
                        if (sender == COM) iComEnterBLConfirmed = true;
                    }

                    if (command == CMD_FLASH_FW_BLOCK_WRITE)
                    {
                        iFWBlockProgrammed = true;
                    }

                    if (command == CMD_FLASH_FW_START_PROGRAM)
                    {
                        iFWProgrammingStarted = true;
                    }
                    #endregion


                    #region Data commands
                    // The MAIN-only branches ignore the same code from another sender, so those
                    // flags cannot be set by the wrong processor.
                    if (sender == MAIN && command == MAIN_CMD_CONNECT_REQUEST)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iConnectRequestReceived, ref iConnectRequestRandomBytes);
                    }

                    if (sender == MAIN && command == MAIN_CMD_MAIN_INFO)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iMainInfoReceived, ref iMainInfoBytes);
                    }

                    if (sender == MAIN && command == MAIN_CMD_MAIN_NAME)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iMainNameReceived, ref iMainNameBytes);
                    }

                    if (sender == MAIN && command == MAIN_CMD_MAIN_GEOPOSITION_SET)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iGeoPositionSetReceived, ref iGeoPositionSetBytes);
                    }

                    if (sender == MAIN && command == MAIN_CMD_MAIN_GEOPOSITION_GET)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iGeoPositionGetReceived, ref iGeoPositionGetBytes);
                    }

                    if (sender == MAIN && command == MAIN_CMD_RUN_SCRIPT)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iRunScriptReceived, ref iRunScriptBytes);
                    }

                    if (sender == MAIN && command == MAIN_CMD_PROJECT_INFO)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iProjectInfoReceived, ref iProjectInfoBytes);
                    }

                    if (sender == MAIN && command == MAIN_CMD_CONNECT_AUTH_KEY)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iConnectAuthKeyReceived, ref iConnectAuthKeyResponse);
                    }

                    if (sender == MAIN && command == MAIN_CMD_SET_PASSWORD)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iNewConnectionAuthKeyReceived, ref iNewConnectionAuthKeyResponse);
                    }

                    // From here to the RAM-for-ID branch, replies are matched by code alone and
                    // accepted from any sender.
                    if (command == GET_FLASH_INFO)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iGetFlashInfoReceived, ref iGetFlashInfoData);
                    }

                    if (command == MAIN_CMM_BLOCK_WRITE_FINISH)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iBlockWriteFinishReceived, ref iBlockWriteFinishData);
                    }

                    if (command == MAIN_CMD_WRITE_FS_FILE)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, 
                                                                    ref iHomerFileSystemWriteFinishReceived, 
                                                                    ref iHomerFileSystemWriteFinishResponse);
                    }

                    if (command == MAIN_CMD_READ_ROM_BLOCK)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iBlockReadFinishReceived, ref iBlockReadFinishData);
                    }

                    if (command == MAIN_CMD_READ_FS_FILE)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data,
                                                                    ref iHomerFileSystemBlockReadFinishReceived,
                                                                    ref iHomerFileSystemBlockReadFinishData);
                    }

                    if (command == COM_CMD_SET_NET_DEVICE)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iSetNetDeviceReceived, ref iSetNetDeviceData);
                    }

                    if (command == MAIN_CMD_READ_RAM_FOR_ID)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iReadRamForIdReceived, ref iReadRamForIdData);
                    }

                    // The same version code from COM and from ROUTER fills different pairs, which
                    // keeps GetComInfo and GetRouterInfo apart.
                    if (sender == COM && command == COM_CMD_VERSION)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iComInfoReceived, ref iComInfoBytes);
                    }

                    if (sender == ROUTER && command == COM_CMD_VERSION)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iRouterReceived, ref iRouterReceivedBytes);
                    }

                    // OTHERS replies use the one-byte codes that follow each request's low byte:
                    // 0x02, 0x04, 0x06, 0x08, 0x0A and 0x12.
                    if (sender == OTHERS && command == 0x02)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iNetworkInterfacesReportReceived, ref iNetworkInterfacesReportData);
                    }

                    if (sender == OTHERS && command == 0x04)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iZwirGatewayInclusionStatusReceived, ref iZwirGatewayInclusionStatusData);
                    }

                    if (sender == OTHERS && command == 0x06)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iZwirModuleInclusionStatusReceived, ref iZwirModuleInclusionStatusData);
                    }

                    if (sender == OTHERS && command == 0x08)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iZwirGatewayReportReceived, ref iZwirGatewayReportData);
                    }

                    if (sender == OTHERS && command == 0x0A)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iZwirModulesReportReceived, ref iZwirModulesReportData);
                    }

                    if (sender == OTHERS && command == 0x12)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iEnOceanInclusionStatusReceived, ref iEnOceanInclusionStatusData);
                    }

                    if (sender == ROUTER && command == GET_PROTOCOLS_INFO_RECEIVED)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iGetProtocolsInfoReceived, ref iGetProtocolsInfoData);
                    }

                    if (sender == ROUTER && command == GET_GATEAYS_INFO_RECEIVED)
                    {
                        ProcessReceivedCommandDataForWaitEvents(count, data, ref iGetGatewaysInfoReceived, ref iGetGatewaysInfoData);
                    }
                    #endregion

                    #endregion

                    // Every command, including replies that have just set flags, is also forwarded
                    // asynchronously to CommandReceived subscribers on the GUI thread, with the
                    // sender as the first argument and the rest as extra arguments.
                    if (GUIDispatcher != null)
                    {
                        GUIDispatcher.BeginInvoke(DispatcherPriority.Normal, new PCBConnection.CommandReceivedEventHandler(OnCommandReceived), sender, new object[] { command, data, count });
                    }
                }
                catch (Exception)
                {
                    PCBConnection_ConnectionLost();
                }
        }
        #endregion

        #region Connection Opened
        /// <summary>
        /// Opening does not raise this; it is raised only when FireConnectionOpened is called.
        /// </summary>
        public event EventHandler ConnectionOpened;

        protected void OnConnectionOpened()
        {
            if (ConnectionOpened != null)
                ConnectionOpened(this, EventArgs.Empty);
        }

        /// <summary>
        /// Queues the event on the GUI thread and does nothing when no dispatcher is attached.
        /// </summary>
        public void FireConnectionOpened()
        {
            if (GUIDispatcher != null)
            {
                GUIDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(OnConnectionOpened));
            }
        }
        #endregion
        #region Connection Closed
        /// <summary>
        /// Raised only by Close, through the dispatcher.
        /// </summary>
        public event EventHandler ConnectionClosed;

        protected void OnConnectionClosed()
        {
            if (ConnectionClosed != null)
                ConnectionClosed(this, EventArgs.Empty);
        }
        #endregion
        #region Connection Lost
        /// <summary>
        /// Raised after teardown caused by the connection reporting loss, by a failed send or by an
        /// exception in the receive handler.
        /// </summary>
        public event EventHandler ConnectionLost;

        protected void OnConnectionLost()
        {
            if (ConnectionLost != null)
                ConnectionLost(this, EventArgs.Empty);
        }

        /// <summary>
        /// Subscribed to the connection's ConnectionLost and also called directly on send and
        /// receive errors. It stops RAM querying before closing, as Close does, then drops the
        /// formatter so IsOpened turns false and pending waits return false. ConnectedByType is not
        /// changed here.
        /// </summary>
        private void PCBConnection_ConnectionLost()
        {
            RamQuery.StopRamQuerying();

            // close the connection
            if (CommandsFormatter != null)
            {
                CommandsFormatter.PCBConnection.Close();
            }

            CommandsFormatter = null;

            if (GUIDispatcher != null)
            {
                GUIDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(OnConnectionLost));
            }
        }
        #endregion
        #region Command Received
        /// <summary>
        /// Uses the PCBConnection handler signature; subscribers are invoked on the GUI thread with
        /// every received command.
        /// </summary>
        public event CommandReceivedEventHandler CommandReceived;

        /// <summary>
        /// Raised with the sender, code, data and byte count that the receive handler queued.
        /// </summary>
        protected void OnCommandReceived(int sender, int command, byte[] data, int count)
        {
            if (CommandReceived != null)
                CommandReceived(sender, command, data, count);
        }
        #endregion
        #region Connection emulators
        /// <summary>
        /// Builds an emulator formatter in which an echo sent to MAIN is answered by an echo from
        /// MAIN after 300 ms. It does not open the connection or change ConnectedByType.
        /// </summary>
        private void CreateEmulatorForUsb(PCBConnectionConfig pcbConnectionConfig)
        {
            CreateFormatter(ConnectionTypes.Emulator, pcbConnectionConfig);

            CommandsFormatter.RecordEmulation(new EmulatorExpectedSendData
            {
                Destination = MAIN,
                Command = ECHO,
                Data = null,
                DataCount = 0
            }, new EmulatorExpectedReturnData()
            {
                ReturnSource = MAIN,
                ReturnCommand = ECHO,
                ReturnData = null,
                ReturnDataCount = 0,
                ReturnDelay = TimeSpan.FromMilliseconds(300)
            });
        }

        /// <summary>
        /// Builds an emulator formatter that answers a connect request, an auth-key send and a
        /// flash info request, each after 400 ms, with the same command code from MAIN.
        /// </summary>
        private void CreateEmulatorForIP(PCBConnectionConfig pcbConnectionConfig)
        {
            CreateFormatter(ConnectionTypes.Emulator, pcbConnectionConfig);

            var key = new byte[128];
            // The connect-request reply is 128 bytes counting up from 0 to 127.
            for (int i = 0; i < 128; i++) key[i] = (byte)i;
            CommandsFormatter.RecordEmulation(new EmulatorExpectedSendData
                                                  {
                                                      Destination = MAIN,
                                                      Command = MAIN_CMD_CONNECT_REQUEST,
                                                      Data = new byte[] { 1 },
                                                      DataCount = 1
                                                  }, new EmulatorExpectedReturnData()
                                                         {
                                                             ReturnSource = MAIN,
                                                             ReturnCommand = MAIN_CMD_CONNECT_REQUEST,
                                                             ReturnData = key,
                                                             ReturnDataCount = 128,
                                                             ReturnDelay = TimeSpan.FromMilliseconds(400)
                                                         });

            // placeholder for the expected authorization key
            byte[] answer = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            // Matches an auth-key send whose payload is the 20-byte answer array and replies with
            // the single byte 1.
            CommandsFormatter.RecordEmulation(new EmulatorExpectedSendData
                                                  {
                                                      Destination = MAIN,
                                                      Command = MAIN_CMD_CONNECT_AUTH_KEY,
                                                      Data = answer,
                                                      DataCount = answer.Length
                                                  }, new EmulatorExpectedReturnData()
                                                         {
                                                             ReturnSource = MAIN,
                                                             ReturnCommand = MAIN_CMD_CONNECT_AUTH_KEY,
                                                             ReturnData = new byte[] { 1 },
                                                             ReturnDataCount = 1,
                                                             ReturnDelay = TimeSpan.FromMilliseconds(400)
                                                         });

            // The flash info reply is 26 bytes in which only index 2 is set, to 1; the rest stay
            // zero.
            byte[] answer2 = new byte[26];
            answer2[0] = 0x00;
            answer2[1] = 0x00;
            answer2[2] = 0x01;
            answer2[3] = 0x00;
            CommandsFormatter.RecordEmulation(new EmulatorExpectedSendData
            {
                Destination = MAIN,
                Command = GET_FLASH_INFO,
                Data = null,
                DataCount = 0
            }, new EmulatorExpectedReturnData()
            {
                ReturnSource = MAIN,
                ReturnCommand = GET_FLASH_INFO,
                ReturnData = answer2,
                ReturnDataCount = 26,
                ReturnDelay = TimeSpan.FromMilliseconds(400)
            });
        }
        #endregion
    }
}
