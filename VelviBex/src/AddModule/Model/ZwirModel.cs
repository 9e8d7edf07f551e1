/*
 * Runs the wizard steps for adding, registering or replacing ZWIR gateways, modules and multicast
 * groups in the project. SetAction picks an internal action, and PresentState then derives the
 * current step from which of action, gateway and device are set. Each Handle* override either asks
 * the view model to choose, or scans the PCB connection on a BackgroundWorker and then chooses.
 * Scan results pass from GetDevices through the shared zwirDevicesList field to the worker's
 * completion handler. The selected device then goes through HandleUpdateDevice and HandleRegister,
 * which includes it on a second worker and finishes the registration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using log4net;
using VelviBex.AddModule.DataObjects;
using VelviBex.AddModule.View;
using VelviBex.AddModule.ViewModel;
using VelviBex.Model;
using VelviBex.Model.Networking;
using VelviBex.ViewModel;
using VelviBex.ViewModel.MainWorkArea;
using VelviBex.Utils;
using WELLERO.Helpers;
using VelviBex.ViewModel.Worksheets.Stencil;
using WELLERO.Model;

namespace VelviBex.AddModule.Model
{
    /// <summary>
    /// Wizard model specialised for ZwirDevice; the step order and the forward flag come from
    /// AddModuleModel, and this class decides per action what each step does.
    /// </summary>
    public class ZwirModel : AddModuleModel<ZwirDevice>
    {
        /// <summary>
        /// Seconds a scan runs; it is sent to the PCB as the scan length and also used as the wait
        /// for each scan report.
        /// </summary>
        public const int SCANNING_TIME = 10;
        /// <summary>
        /// Seconds shown in the wait view while a device is being included.
        /// </summary>
        public const int REGISTERING_TIME = 20;
        /// <summary>
        /// Internal action chosen by SetAction from the localized menu text; it decides which scan
        /// command and report event are used, which list is offered and how the device is built in
        /// HandleUpdateDevice.
        /// </summary>
        private enum actions
        {
            undefined = 0,
            registerModule = 1,
            registerEthGw = 2,
            addMulticast = 3,
            replaceEthGw = 4,
            addOffline = 5,
            replaceModule = 6,
            replaceMulticast = 7,
            updateUsbGw = 8,
        };

        /// <summary>
        /// Free "zmdN" interface names for new Ethernet gateways; filled in the constructor and
        /// consumed one by one by GetNextZmdNetworkInterface.
        /// </summary>
        private List<string> zmdInterfacesPool;
        /// <summary>
        /// Resolved gateway object paired with selectedGatewayData; both are set together through
        /// the SelectedGateway setter, though SelectGW also writes this field directly.
        /// </summary>
        private ZwirGateway selectedGateway;
        private ZwirGateway previousGateway;
        private GatewayData selectedGatewayData;
        private GatewayData previousGatewayData;
        /// <summary>
        /// Written by the background scan and read and rebuilt by the completion handler in
        /// GetDeviceList, so it holds the last scan result between steps.
        /// </summary>
        private List<ZwirDevice> zwirDevicesList;

        /// <summary>
        /// Setting the gateway data also looks up the matching gateway in the project's
        /// correlations; a null value or an unknown id leaves the resolved gateway null.
        /// </summary>
        public override GatewayData SelectedGateway { get { return selectedGatewayData; } set { selectedGatewayData = value; selectedGateway = FindGateway(this.projectViewModel.HomeDrawingViewModel.Correlations, value); } }
        public override GatewayData PreviousGateway { get { return previousGatewayData; } set { previousGatewayData = value; previousGateway = FindGateway(this.projectViewModel.HomeDrawingViewModel.Correlations, value); } }

        /// <summary>
        /// Finds the project gateway that shares the module's network interface name, so a module
        /// is tied to its gateway by interface string rather than by id. Returns null for a null
        /// module or when nothing matches, and it does not check whether the gateway is included.
        /// </summary>
        public static ZwirGateway FindGatewayForModule(CorrelationsManager cm, VEInVDProperties moduleVeInVD)
        {
            if (moduleVeInVD == null)
            {
                return null;
            }
            // Collects every ZWIR VE in the project whose type is a USB or Ethernet gateway.
            List<VEInVDProperties> gwList = cm.IdsToReferences.Values.OfType<VEInVDProperties>().Cast<VEInVDProperties>()
                .Where(v => v != null && v.StandardROMObjectProperties.Protocol == VEProtocol.ZWIR.ToString()
                            && (ZwirDevice.WhichType(v.VE) == ZwirDevice.ZwirType.GatewayUSB || ZwirDevice.WhichType(v.VE) == ZwirDevice.ZwirType.GatewayETH)).ToList();
            // The first gateway with the same interface wins if several share one.
            var gw = gwList.Where(v => ZwirDevice.GetInterface(v.VE).Equals(ZwirDevice.GetInterface(moduleVeInVD.VE))).FirstOrDefault();
            if (gw == null)
            {
                return null;
            }
            else
                return new ZwirGateway(gw);
        }

        /// <summary>
        /// Like FindGatewayForModule but matches on the gateway id stored in the GatewayData;
        /// returns null for null input or no match, and ignores the included flag.
        /// </summary>
        public static ZwirGateway FindGateway(CorrelationsManager cm, GatewayData gd)
        {
            if (gd == null)
            {
                return null;
            }
            List<VEInVDProperties> gwList = cm.IdsToReferences.Values.OfType<VEInVDProperties>().Cast<VEInVDProperties>()
                .Where(v => v != null && v.StandardROMObjectProperties.Protocol == VEProtocol.ZWIR.ToString()
                            && (ZwirDevice.WhichType(v.VE) == ZwirDevice.ZwirType.GatewayUSB || ZwirDevice.WhichType(v.VE) == ZwirDevice.ZwirType.GatewayETH)).ToList();
            var gw = gwList.Where(v => ZwirDevice.GetGatewayID(v.VE) == gd.GatewayId).FirstOrDefault();
            if (gw == null)
            {
                return null;
            }
            else
                return new ZwirGateway(gw);
        }

        /// <summary>
        /// Returns only Ethernet gateways that are marked as included; the constructor uses it to
        /// see which zmd interface names are taken.
        /// </summary>
        public static List<ZwirGateway> FindGatewaysETH(CorrelationsManager cm)
        {
            var res = new List<ZwirGateway>();
            List<VEInVDProperties> gwList = cm.IdsToReferences.Values.OfType<VEInVDProperties>().Cast<VEInVDProperties>()
                .Where(v => v != null && v.StandardROMObjectProperties.Protocol == VEProtocol.ZWIR.ToString()
                      && ZwirDevice.WhichType(v.VE) == ZwirDevice.ZwirType.GatewayETH).ToList();
            foreach (VEInVDProperties vindvd in gwList)
            {
                if (ZwirDevice.IsIncluded(vindvd.VE))
                {
                    ZwirGateway gw = new ZwirGateway(vindvd);
                    res.Add(gw);
                }
            }
            return res;
        }


        /// <summary>
        /// Same as FindGatewaysETH but for USB gateways; it feeds the gateway choice when updating
        /// a USB gateway.
        /// </summary>
        public static List<ZwirGateway> FindGatewaysUSB(CorrelationsManager cm)
        {
            var res = new List<ZwirGateway>();
            List<VEInVDProperties> gwList = cm.IdsToReferences.Values.OfType<VEInVDProperties>().Cast<VEInVDProperties>()
                .Where(v => v != null && v.StandardROMObjectProperties.Protocol == VEProtocol.ZWIR.ToString()
                      && ZwirDevice.WhichType(v.VE) == ZwirDevice.ZwirType.GatewayUSB).ToList();
            foreach (VEInVDProperties vindvd in gwList)
            {
                if (ZwirDevice.IsIncluded(vindvd.VE))
                {
                    ZwirGateway gw = new ZwirGateway(vindvd);
                    res.Add(gw);
                }
            }
            return res;
        }

        /// <summary>
        /// Returns included gateways of both kinds; this is the gateway list offered when
        /// registering or replacing modules and multicasts.
        /// </summary>
        public static List<ZwirGateway> FindGateways(CorrelationsManager cm)
        {
            var res = new List<ZwirGateway>();
            List<VEInVDProperties> gwList = cm.IdsToReferences.Values.OfType<VEInVDProperties>().Cast<VEInVDProperties>()
                .Where(v => v != null && v.StandardROMObjectProperties.Protocol == VEProtocol.ZWIR.ToString()
                      && (ZwirDevice.WhichType(v.VE) == ZwirDevice.ZwirType.GatewayUSB || ZwirDevice.WhichType(v.VE) == ZwirDevice.ZwirType.GatewayETH)).ToList();
            foreach (VEInVDProperties vindvd in gwList)
            {
                if (ZwirDevice.IsIncluded(vindvd.VE))
                {
                    ZwirGateway gw = new ZwirGateway(vindvd);
                    res.Add(gw);
                }
            }
            return res;
        }

        /// <summary>
        /// Starts undefined, which makes PresentState report the selectAction step until SetAction
        /// is called.
        /// </summary>
        private actions selectedAction = actions.undefined;

        public ZwirModel(ProjectViewModel projectViewModel, ZwirViewModel zvm)
            : base(projectViewModel, zvm)
        {
            // Builds the names zmd0 to zmd254, 255 in all, because the byte counter stops before
            // 255.
            zmdInterfacesPool = new List<string>();
            for (byte a = 0; a < 255; a++)
            {
                zmdInterfacesPool.Add("zmd" + a);
            }
            // Names already used by included Ethernet gateways are removed so a newly scanned
            // gateway cannot get an interface that exists in the project.
            var usedGwList = FindGatewaysETH(projectViewModel.HomeDrawingViewModel.Correlations);
            foreach(ZwirGateway gw in usedGwList)
            {
                zmdInterfacesPool.Remove(gw.NetworkInterface);
            }
        }

        /// <summary>
        /// Takes and removes the lowest free name, so each call hands out a different interface;
        /// ElementAt throws ArgumentOutOfRangeException once the pool is empty.
        /// </summary>
        private string GetNextZmdNetworkInterface()
        {
            string res = zmdInterfacesPool.ElementAt(0);
            zmdInterfacesPool.RemoveAt(0);
            return res;
        }

        /// <summary>
        /// Sends a scan, then gathers the reported devices into dataList. Success is true when at
        /// least one device was kept; otherwise ErrorMessage says why, checking a closed connection
        /// first, then a missing gateway, then an empty result.
        /// </summary>
        private ExecutionStatus GetDevices(NameValuePair scanData, out List<ZwirDevice> dataList)
        {
            var res = new ExecutionStatus();
            SendScan(scanData);
            // Short pause after sending the scan command before the first report is awaited.
            System.Threading.Thread.Sleep(100);
            dataList = new List<ZwirDevice>();
            while (scanData.Value > 0)
            {
                ZwirDevice d;
                if (WaitForScanReport(new TimeSpan(0, 0, scanData.Value), out d))
                {
                    // A report is dropped when an earlier one had the same IPv6 address and the
                    // same interface.
                    if(dataList.Count(item => item.IPv6Address == d.IPv6Address 
                                     && item.NetworkInterface == d.NetworkInterface) == 0) //keep unique
                    {
                        // For an Ethernet gateway the check is on IPv6 address alone, because its
                        // reported interface is replaced below. An address that is already listed
                        // is therefore skipped, and a zmd name is not used up for it.
                        if (ZwirDevice.WhichType(d.ClassID) == ZwirDevice.ZwirType.GatewayETH)
                        {
                            bool isUniuqeIP = true;
                            foreach (ZwirDevice z in dataList)
                            {
                                if(z.IPv6Address.Equals(d.IPv6Address))
                                {
                                    isUniuqeIP = false;
                                    break;
                                }
                            }
                            if(isUniuqeIP)
                            {
                                // A gateway found while registering gets a fresh zmd name; when
                                // replacing an Ethernet gateway it keeps the interface of the
                                // gateway being replaced, so project objects linked by interface
                                // name still match.
                                if (selectedAction == actions.registerEthGw || selectedAction == actions.registerModule)
                                {
                                    d.NetworkInterface = GetNextZmdNetworkInterface();
                                }
                                else if (selectedAction == actions.replaceEthGw)
                                {
                                    d.NetworkInterface = selectedGateway.NetworkInterface;
                                }
                                dataList.Add(d);
                            }
                        }
                        else if (ZwirDevice.WhichType(d.ClassID) == ZwirDevice.ZwirType.Module)
                        {
                            // Modules are kept only if they report the interface of the selected
                            // gateway; every other device type is ignored.
                            if (selectedGateway != null && d.NetworkInterface == selectedGateway.NetworkInterface)
                            {
                                dataList.Add(d);
                            }
                        }
                    }
                }
                else
                {
                    // When no report arrived, the loop stops only if the PCB connection has
                    // closed.
                    if (!ConToPcb.Singleton.IsOpened)
                    {
                        break;
                    }
                }
            }
            if (dataList.Count > 0)
            {
                res.Success = true;
            }
            else
            {
                res.Success = false;
                if (!ConToPcb.Singleton.IsOpened)
                {
                    res.ErrorMessage = AddModule_Res.ErrorConToPCB;
                }
                else if (selectedGateway == null)
                {
                    res.ErrorMessage = AddModule_Res.ErrorNoETHGateway;
                }
                else
                {
                    res.ErrorMessage = AddModule_Res.ErrorNoDevicesFound;
                }
            }
            return res;
        }

        /// <summary>
        /// Builds and sends the scan command that matches the action; gateway actions scan for
        /// gateways, module actions scan behind the selected gateway, and other actions send
        /// nothing.
        /// </summary>
        private void SendScan(NameValuePair scanData)
        {
            byte scanTime = (byte)(scanData.Value);
            if (selectedAction == actions.registerEthGw || selectedAction == actions.replaceEthGw)
            {
                // The gateway scan carries the scan time as a 16-bit value in the machine's byte
                // order.
                ConToPcb.Singleton.SendScanGateways(BitConverter.GetBytes((Int16)(scanTime)));
            }
            else if (selectedAction == actions.registerModule || selectedAction == actions.replaceModule)
            {
                var vp = selectedGateway.veInVDProperties.VE;

                if (ZwirDevice.WhichType(vp) == ZwirDevice.ZwirType.GatewayUSB)
                {
                    // USB layout: scan time byte, ASCII interface name, then a zero byte left by
                    // array creation. For example, "zmd3" with time 10 gives six bytes: 10, the
                    // four letters, 0.
                    var zmds = Encoding.ASCII.GetBytes(selectedGateway.NetworkInterface);                 
                    int len = 1 + zmds.Length + 1;
                    byte[] scanCommandData = new byte[len];
                    scanCommandData[0] = scanTime;
                    int indx = 1;
                    Buffer.BlockCopy(zmds, 0, scanCommandData, indx, zmds.Length);
                    ConToPcb.Singleton.SendScanModules(true, scanCommandData);
                }
                else if (ZwirDevice.WhichType(vp) == ZwirDevice.ZwirType.GatewayETH)
                {
                    var zmds = Encoding.ASCII.GetBytes(selectedGateway.NetworkInterface);
                    var ips = Encoding.ASCII.GetBytes(selectedGateway.IPv6Address);
                    // Ethernet layout: scan time, interface name, zero, IPv6 text, zero. The indx
                    // step of name length plus one skips the separator byte, which stays zero from
                    // array creation.
                    int len = 1 + zmds.Length + 1 + ips.Length + 1;
                    byte[] scanCommandData = new byte[len];
                    scanCommandData[0] = scanTime;
                    int indx = 1;
                    Buffer.BlockCopy(zmds, 0, scanCommandData, indx, zmds.Length);
                    indx += zmds.Length + 1;
                    Buffer.BlockCopy(ips, 0, scanCommandData, indx, ips.Length);

                    ConToPcb.Singleton.SendScanModules(false, scanCommandData);
                }
            }
        }

        /// <summary>
        /// Waits up to timeSpan for the report event that matches the action and parses whatever
        /// data came back into a new ZwirDevice. The result is true if the wait succeeded or if
        /// Parse returned true.
        /// </summary>
        private bool WaitForScanReport(TimeSpan timeSpan, out ZwirDevice d)
        {            
            byte[] dataReceived = null;
            bool res = false;
            if (selectedAction == actions.registerEthGw || selectedAction == actions.replaceEthGw)
            {
                // Gateway reports and module reports arrive on different events, so the action
                // must match the scan SendScan sent.
                res = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.ZwirGatewayReport, timeSpan, out dataReceived);
            }
            else if (selectedAction == actions.registerModule || selectedAction == actions.replaceModule)
            {
                res = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.ZwirModulesReport, timeSpan, out dataReceived);
            }
            d = new ZwirDevice();
            res |= d.Parse(dataReceived);
            return res;
        }

        /// <summary>
        /// Inclusion is delegated to the chosen device, whose concrete type was set in
        /// HandleUpdateDevice.
        /// </summary>
        protected override ExecutionStatus Include(NameValuePair c)
        {
            return selectedDevice.Include(c);
        }

        /// <summary>
        /// Runs on the worker thread; the status and list it stores are read by the
        /// RunWorkerCompleted handler in GetDeviceList.
        /// </summary>
        private void ZwirGetDevicesWork(object s, DoWorkEventArgs args)
        {
            var argument = (NameValuePair)args.Argument;
            status = GetDevices(argument, out zwirDevicesList);
        }

        /// <summary>
        /// Going forward scans on a background worker; going back shows the last list again without
        /// scanning.
        /// </summary>
        private void GetDeviceList(NameValuePair c)
        {
            if (forward)
            {
                worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(ZwirGetDevicesWork);
                worker.RunWorkerCompleted += (s, args) =>
                    {
                        if (status.Success)
                        {
                            // The scanned devices are copied out so the list can be cleared and
                            // refilled below.
                            var zwirDevicesList2 = zwirDevicesList.ToArray();
                            // detached creation --> zwirDevicesList have to be reloaded
                            zwirDevicesList.Clear();
                            //second reading
                            foreach (var device in zwirDevicesList2)
                            {
                                var zwirDevice = device;
                                // The picker VM for the device's class supplies the VE template;
                                // devices whose class has no VM are dropped.
                                var vm = OneVEInPickerViewModelFactory.GetVMByProtocolAndClass(projectViewModel.VEPickerViewModel.AddModuleVEs, VEProtocol.ZWIR, zwirDevice.ClassID);
                                if (vm != null)
                                {
                                    device.VeInVDFromCloneVE(vm.VEProperties.CloneAsVEProperties());
                                    // When a previous device exists, such as a device being
                                    // replaced or one the user came back from, only devices of the
                                    // same class stay in the list.
                                    if (previousDevice == null || previousDevice.ClassID == zwirDevice.ClassID)
                                    {
                                        zwirDevicesList.Add(zwirDevice);
                                    }
                                }
                            }
                            SelectDevice(zwirDevicesList);
                        }
                        else
                        {
                            viewModel.SetError(status.ErrorMessage);
                        }
                    };
                worker.RunWorkerAsync(c);
            }
            else
            {
                SelectDevice(zwirDevicesList);
            }
        }

        /// <summary>
        /// Compares against the localized resource strings, so the text passed in must be exactly
        /// one of those captions; anything else resets the action to undefined.
        /// </summary>
        public override void SetAction(string p)
        {
            if (p.Equals(AddModule_Res.RegisterModule))
            {
                selectedAction = actions.registerModule;
            }
            else if (p.Equals(AddModule_Res.RegisterGW))
            {
                selectedAction = actions.registerEthGw;
            }
            else if (p.Equals(AddModule_Res.AddMulticast))
            {
                selectedAction = actions.addMulticast;
            }
            else if (p.Equals(AddModule_Res.ReplaceGW))
            {
                selectedAction = actions.replaceEthGw;
            }
            else if (p.Equals(AddModule_Res.ReplaceMulticast))
            {
                selectedAction = actions.replaceMulticast;
            }
            else if (p.Equals(AddModule_Res.AddOffline))
            {
                selectedAction = actions.addOffline;
            }
            else if (p.Equals(AddModule_Res.ReplaceModule))
            {
                selectedAction = actions.replaceModule;
            }
            else if (p.Equals(AddModule_Res.UpdateGW))
            {
                selectedAction = actions.updateUsbGw;
            }
            else
            {
                selectedAction = actions.undefined;
            }
        }

        /// <summary>
        /// No gateways raises an error. A single gateway is taken without asking, or, when moving
        /// back, cleared so the wizard steps back past this page. Several are shown with the
        /// previously chosen one preselected.
        /// </summary>
        private void SelectGW(List<ZwirGateway> list)
        {
            if (list == null || list.Count == 0)
            {
                viewModel.SetError(AddModule_Res.ErrorNoGWFound);
            }
            else if (list.Count == 1)
            {
                if (forward)
                {
                    // Writes the resolved field directly, so selectedGatewayData is not changed
                    // here.
                    selectedGateway = list[0];
                    HandleNext();
                }
                else
                {
                    selectedGateway = null;
                    HandlePrev();
                }
            }
            else
            {
                // Preselection matches by GatewayID; -1 means no preselection.
                int index = -1;
                if (previousGateway != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].GatewayID == previousGateway.GatewayID)
                        {
                            index = i;
                            break;
                        }
                    }
                }
                viewModel.SelectGW(list, index);
            }
        }

        /// <summary>
        /// Same pattern as SelectGW for devices: error on empty, auto-take or step back on one,
        /// otherwise the view picks with previousDevice preselected through Equals.
        /// </summary>
        private void SelectDevice(List<ZwirDevice> list)
        {
            if(list == null || list.Count == 0)
            {
                viewModel.SetError(AddModule_Res.ErrorNoDevicesFound);
            }
            else if (list.Count == 1)
            {
                if(forward)
                {
                    if (list[0] != null)
                    {
                        selectedDevice = list[0];
                    }
                    else
                    {
                        selectedDevice = new ZwirDevice();
                        selectedDevice.VeInVDFromCloneVE(list[0].veInVDProperties.VE);
                    }
                    HandleNext();
                }
                else
                {
                    selectedDevice = null;
                    HandlePrev();
                }                
            }
            else
            {
                int index = -1;
                if (previousDevice != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if(previousDevice.Equals(list[i]))
                        {
                            index = i;
                            break;
                        }
                    }                    
                }
                viewModel.SelectDevice(list, index);                
            }
        }

        /// <summary>
        /// Derives the step from what is already chosen, checked in order: device, then gateway,
        /// then action. The getter also changes state: while the PCB connection is closed it forces
        /// Action to add.
        /// </summary>
        protected override state PresentState
        {
            get
            {
                if(!ConToPcb.Singleton.IsOpened)
                {
                    Action = AddModuleActions.add;
                }
                if (selectedDevice != null)
                {
                    // A device goes straight to registration when its data is valid or when
                    // adding; otherwise it first goes through the update step.
                    if (selectedDevice.IsDataValid() || Action == AddModuleActions.add)
                    {
                        return state.register;
                    }
                    else
                    {
                        return state.updateDevice;
                    }
                }
                else if (selectedGateway != null)
                {
                    return state.selectDevice;
                }
                else if (selectedAction != actions.undefined)
                {
                    return state.selectGW;
                }
                else
                    return state.selectAction;
            }
        }

        /// <summary>
        /// In replace mode the action is not asked for and the wizard moves on at once.
        /// </summary>
        protected override void HandleSelectAction()
        {
            // SPECIAL CASE REPLACE MODULE/MULTICAST
            if (this.Action == AddModuleActions.replace)
            {
                HandleNext();
            }
            else
            {
                viewModel.SelectAction();
            }
        }

        protected override void HandleSelectGW()
        {
            // Going back clears the gateway so PresentState falls back a step. In register mode
            // the remembered device is dropped too, and in replace mode forward is set again so
            // the code below runs as a forward step.
            if (!forward)
            {
                if (this.Action == AddModuleActions.register)
                {
                    PreviousDevice = null;
                }
                if (Action == AddModuleActions.replace)
                {
                    forward = true;
                }
                SelectedGateway = null;
            }
            switch (selectedAction)
            {
                case actions.updateUsbGw:
                    SelectGW(FindGatewaysUSB(projectViewModel.HomeDrawingViewModel.Correlations));
                    break;
                // Replacing an Ethernet gateway reuses the previous gateway and skips the choice.
                case actions.replaceEthGw:
                    SelectedGateway = PreviousGateway;
                    HandleNext();
                    break;
                case actions.registerModule:
                case actions.addMulticast:
                case actions.replaceModule:
                case actions.replaceMulticast:
                    SelectGW(FindGateways(projectViewModel.HomeDrawingViewModel.Correlations));
                    break;
                // Registering an Ethernet gateway scans for gateways here, because the new gateway
                // is itself the device that will be selected.
                case actions.registerEthGw:
                    NameValuePair delay = new NameValuePair { Name = AddModule_Res.ScanningGateways, Value = SCANNING_TIME};
                    viewModel.Wait(delay);
                    GetDeviceList(delay);
                    break;
                // Offline adding switches Action to add, so PresentState goes straight to register
                // and no hardware is contacted.
                case actions.addOffline:
                    this.Action = AddModuleActions.add;
                    SelectDevice(GetOfflineList());
                    break;
                default:
                    break;
            }
        }



        protected override void HandleSelectDevice()
        {
            // Going back keeps the current device as PreviousDevice so the next list can preselect
            // it, and clears the selection.
            if (!forward)
            {
                PreviousDevice = SelectedDevice;
                SelectedDevice = null;
            }
            switch (selectedAction)
            {
                case actions.registerModule:
                case actions.registerEthGw:
                case actions.replaceEthGw:
                case actions.replaceModule:
                    // Every scan-based action starts a device scan with the wait view shown for
                    // SCANNING_TIME.
                    NameValuePair delay = new NameValuePair { Name = AddModule_Res.ScanningDevices, Value = SCANNING_TIME};
                    viewModel.Wait(delay);
                    GetDeviceList(delay);
                    break;
                case actions.replaceMulticast:
                    // Replacing a multicast or updating a USB gateway reuses the device chosen
                    // before and goes straight to the update step.
                    SelectedDevice = PreviousDevice;
                    HandleUpdateDevice();
                    break;
                case actions.addMulticast:
                    SelectDevice(GetMulticastList());
                    break;
                case actions.updateUsbGw:                    
                    SelectedDevice = PreviousDevice;
                    HandleUpdateDevice();
                    break;
                case actions.addOffline:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs when moving forward or after a failed step, which resets status to success first.
        /// Moving back instead either rescans (register) or steps back (replace).
        /// </summary>
        protected override void HandleUpdateDevice()
        {
            if (forward || !status.Success)
            {
                status = new ExecutionStatus { Success = true, ErrorMessage = ""};                
                // Rejects an IPv6 address already used by a ZWIR object in the project, unless it
                // is the previous device's own address. For example, replacing a module with a
                // device that reports the same address is allowed.
                if (IsOnProject(SelectedDevice) && (PreviousDevice == null || SelectedDevice.IPv6Address != ZwirDevice.GetIPv6Address(PreviousDevice.veInVDProperties.VE)))
                {
                    viewModel.SetError(AddModule_Res.ErrorDuplicate);                    
                }
                else
                {
                    switch (selectedAction)
                    {
                        case actions.replaceEthGw:
                            // The previous gateway's project record is kept and only the new IPv6
                            // address is taken from the scanned device.
                            var ip = selectedDevice.IPv6Address;
                            selectedDevice = previousDevice;
                            selectedDevice.IPv6Address = ip;
                            viewModel.UpdateDevice(ref selectedDevice);
                            break;
                        case actions.registerModule:
                        case actions.registerEthGw:

                            // The action is reset from the real device type, so an Ethernet
                            // gateway found during a module scan is registered as a gateway and
                            // vice versa.
                            if (selectedDevice.WhichType() == ZwirDevice.ZwirType.GatewayETH)
                            {
                                selectedDevice = new ZwirGateway(selectedDevice);
                                selectedAction = actions.registerEthGw;
                            }
                            else
                            {
                                selectedAction = actions.registerModule;
                                selectedDevice = new ZwirModule(selectedDevice) { gateway = selectedGateway };
                            }
                            // Attaches the picker template for the device's class as its VE data.
                            selectedDevice.VeInVDFromCloneVE(OneVEInPickerViewModelFactory.GetVMByProtocolAndClass(projectViewModel.VEPickerViewModel.AddModuleVEs,
                                VEProtocol.ZWIR, selectedDevice.ClassID).VEProperties);
                            viewModel.UpdateDevice(ref selectedDevice);
                            break;
                        case actions.replaceModule:
                            selectedDevice = new ZwirModule(selectedDevice) { gateway = selectedGateway };
                            // The new module takes over the old module's project properties, so
                            // the replaced object keeps its place in the project.
                            selectedDevice.veInVDProperties = previousDevice.veInVDProperties;
                            viewModel.UpdateDevice(ref selectedDevice);
                            break;
                        case actions.replaceMulticast:
                            var res1 = SelectedDevice as ZwirMulticast;
                            res1.gateway = selectedGateway;
                            // A multicast that is being replaced gets a new address only if it has
                            // none.
                            if (string.IsNullOrEmpty(SelectedDevice.IPv6Address))
                            {
                                res1.GenerateMulticastAddress();                                
                            }
                            viewModel.UpdateDevice(ref selectedDevice);
                            break;
                        case actions.addMulticast:
                            // A new multicast gets the next free object id and a generated
                            // address, then skips the update page.
                            int newObjId = projectViewModel.HomeDrawingViewModel.Correlations.GetStandardObjectIdGenerator().GiveNextAvailableId();
                            this.SelectedDevice.veInVDProperties.StandardROMObjectProperties.ObjectId = newObjId;
                            (SelectedDevice as ZwirMulticast).GenerateMulticastAddress();                            
                            HandleNext();                            
                            break;
                        case actions.updateUsbGw:                            
                            viewModel.UpdateDevice(ref selectedDevice);                            
                            break;
                        case actions.addOffline:                            
                            break;
                            
                        default:
                            break;
                    }
                }
            }
            else if (Action == AddModuleActions.register)
            {
                PreviousDevice = SelectedDevice;
                HandleSelectDevice();
            }
            else if (Action == AddModuleActions.replace)
            {
                SelectedDevice = null;
                HandlePrev();
            }
        }

        /// <summary>
        /// Scan-based actions include the device on a background worker and then finish; multicast
        /// actions finish directly; offline adds finish with false and do not contact hardware.
        /// </summary>
        protected override void HandleRegister()
        {            
            switch (selectedAction)
            {
                case actions.updateUsbGw:
                    Registered();
                    break;
                case actions.registerModule:
                case actions.registerEthGw:
                case actions.replaceEthGw:
                case actions.replaceModule:
                    {
                        string name = AddModule_Res.IncludeModule;
                        // The wait caption depends on whether the device is a gateway.
                        if ((selectedDevice as ZwirGateway) != null)
                        {
                            name = AddModule_Res.IncludeGateway;
                        }
                        NameValuePair delay = new NameValuePair { Name = name, Value = REGISTERING_TIME};
                        viewModel.Wait(delay);
                        var includeWorker = new BackgroundWorker();
                        includeWorker.DoWork += new DoWorkEventHandler(IncludeWork);
                        includeWorker.RunWorkerCompleted += (s, args) =>
                        {
                            // Status is set by the include work, which is why the handler reads
                            // the shared field.
                            if (status.Success)
                            {
                                Registered();
                                Media.PlaySuccessSound();
                            }
                            else
                            {
                                viewModel.SetError(status.ErrorMessage);
                            }
                        };
                        includeWorker.RunWorkerAsync(delay);
                        break;
                    }
                case actions.addMulticast:
                case actions.replaceMulticast:
                    Registered();
                    break;
                case actions.addOffline:
                    FinishRegistartion(false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// In register mode an Ethernet gateway also sets ToSystemFloor, a module or multicast
        /// finishes normally, and any other type does not finish. Other modes always finish with
        /// true.
        /// </summary>
        private void Registered()
        {            
            if (Action == AddModuleActions.register)
            {
                if (SelectedDevice.WhichType() == ZwirDevice.ZwirType.GatewayETH)
                {
                    ToSystemFloor = true;
                    FinishRegistartion(true);
                }
                else if (SelectedDevice.WhichType() == ZwirDevice.ZwirType.Module || SelectedDevice.WhichType() == ZwirDevice.ZwirType.Muticast)
                {
                    FinishRegistartion(true);
                }
            }
            else
            {
                FinishRegistartion(true);
            }
        }

        /// <summary>
        /// Builds one multicast template per multicast VE in the ZWIR picker, bound to the current
        /// gateway and sorted by class.
        /// </summary>
        private List<ZwirDevice> GetMulticastList()
        {            
            int protocol = MemCellHelper.GetProtocolValue(VEProtocol.ZWIR);
            var listVMs = OneVEInPickerViewModelFactory.GetVMListForProtocol(projectViewModel.VEPickerViewModel.AddModuleVEs, protocol);
            List<ZwirDevice> list = new List<ZwirDevice>();
            foreach (OneVEInPickerViewModel vm in listVMs)
            {
                if (ZwirDevice.WhichType(vm.VEProperties) == ZwirDevice.ZwirType.Muticast)
                {
                    var mult = new ZwirMulticast { gateway = selectedGateway };
                    mult.VeInVDFromCloneVE(vm.VEProperties);
                    list.Add(mult);
                }
            }
            var res = list.OrderBy(a => a.veInVDProperties.StandardROMObjectProperties.Class).ToList();
            return res;
        }

        /// <summary>
        /// Offers every ZWIR picker VE except the two gateway types, sorted by class, as plain
        /// ZwirDevice templates for offline adding.
        /// </summary>
        private List<ZwirDevice> GetOfflineList()
        {            
            int protocol = MemCellHelper.GetProtocolValue(VEProtocol.ZWIR);
            var listVMs = OneVEInPickerViewModelFactory.GetVMListForProtocol(projectViewModel.VEPickerViewModel.AddModuleVEs, protocol);
            List<ZwirDevice> list = new List<ZwirDevice>();
            foreach (OneVEInPickerViewModel vm in listVMs)
            {
                var  t =  ZwirDevice.WhichType(vm.VEProperties);
                if (t != ZwirDevice.ZwirType.GatewayETH && t != ZwirDevice.ZwirType.GatewayUSB)
                {
                    var dev = new ZwirDevice();
                    dev.VeInVDFromCloneVE(vm.VEProperties);
                    list.Add(dev);
                }
            }
            var res = list.OrderBy(a => a.veInVDProperties.StandardROMObjectProperties.Class).ToList();
            return res;
        }

        /// <summary>
        /// True when any ZWIR object in the project, gateways included, already has this device's
        /// IPv6 address.
        /// </summary>
        private bool IsOnProject(ZwirDevice item)
        {
            var vp =
                projectViewModel.HomeDrawingViewModel.Correlations.IdsToReferences.Values.OfType<VEInVDProperties>().Cast<VEInVDProperties>()
                    .Where(v => v != null && v.StandardROMObjectProperties.Protocol == VEProtocol.ZWIR.ToString()
                                 && ZwirDevice.GetIPv6Address(v.VE) == item.IPv6Address).FirstOrDefault();
            return vp != null;
        }
    }
}
