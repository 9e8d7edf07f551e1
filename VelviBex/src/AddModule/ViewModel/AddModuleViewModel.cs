/*
 * Drives the add-module wizard. These view models sit between an AddModuleView, whose tab control
 * holds one page per AddDevicePage value, and a protocol-specific model that decides the wizard
 * flow. The model calls back into SelectDevice, SelectGW, SelectAction, UpdateDevice, Wait,
 * WaitStop and SetError to switch pages and fill lists. The view calls HandleNext, HanldePrev and
 * ValidateTab to move forward and to set the buttons for the current page. Each subclass must
 * assign the shared model field in its constructor before anything reads Model, and Init picks
 * between adding a device and replacing an existing one. ZwirViewModel also records which callback
 * ran last, so that HandleNext hands the matching selection to the model before advancing.
 */
using VelviBex.AddModule.DataObjects;
using VelviBex.AddModule.Model;
using VelviBex.AddModule.View;
using VelviBex.ViewModel.MainWorkArea;
using System;
using System.Collections.Generic;
using System.Windows;
using VelviBex.Utils;
using VelviBex.AddModule.LibCommunication;
using System.Windows.Controls;
using VelviBex.Model;
using VelviBex.AddModule.Model.HomeManagementPeripheralousLibrary;

namespace VelviBex.AddModule.ViewModel
{
    /// <summary>
    /// Generic over the device type D that its model works with. Subclasses only choose D, create
    /// the matching model and adjust page handling.
    /// </summary>
    public class AddModuleViewModel<D> : BaseAddModuleViewModel where D : Device, new()
    {
        public AddModuleViewModel(ProjectViewModel projectViewModel, AddModuleView addModuleView) : base(projectViewModel, addModuleView)
        {

        }
        /// <summary>
        /// The getter uses `as`, so a model field that is not an AddModuleModel&lt;D&gt; yields
        /// null, and every forwarding method below would then throw NullReferenceException. The
        /// setter writes the untyped base field.
        /// </summary>
        public AddModuleModel<D> Model
        {
            get { return model as AddModuleModel<D>; }
            set { model = value; }
        }

        /// <summary>
        /// Binds the candidate list, preselects the entry at id (WPF treats -1 as no selection),
        /// then shows the device list page.
        /// </summary>
        internal virtual void SelectDevice(List<D> list, int id)
        {
            addModuleView.modulesForProtocol.ItemsSource = list;
            addModuleView.modulesForProtocol.SelectedIndex = id;
            addModuleView.tab.SelectedIndex = (int)AddDevicePage.modulesForProtocol;
        }

        /// <summary>
        /// Empty by default; only the Zwir flow has an action choice page.
        /// </summary>
        internal virtual void SelectAction()
        {
            
        }
        /// <summary>
        /// Empty by default; only the Zwir flow picks a gateway.
        /// </summary>
        internal virtual void SelectGW(List<ZwirGateway> list, int id)
        {
            
        }
        /// <summary>
        /// Shows the working page with the back button collapsed and starts the scanning display
        /// with c.
        /// </summary>
        internal virtual void Wait(NameValuePair c)
        {
            addModuleView.tab.SelectedIndex = (int)AddDevicePage.working;
            addModuleView.prev.Visibility = Visibility.Collapsed;
            addModuleView.scanning.Start(c);
        }
        /// <summary>
        /// Stores c in the scanning control before stopping it and restores the back button. The
        /// current page is left unchanged.
        /// </summary>
        internal virtual void WaitStop(NameValuePair c)
        {
            addModuleView.scanning.values = c;
            addModuleView.prev.Visibility = Visibility.Visible;
            addModuleView.scanning.Stop();
        }
        /// <summary>
        /// When the view is not loaded, the message is dropped: no text, no page change, no sound.
        /// </summary>
        internal virtual void SetError(string message)
        {
            if (addModuleView.IsLoaded)
            {
                addModuleView.errorText.Text = message;
                addModuleView.tab.SelectedIndex = (int)AddDevicePage.error;
                Media.PlayErrorSound();
            }
        }
        /// <summary>
        /// Empty by default. ZwirViewModel overrides it to show an edit page for the chosen device.
        /// </summary>
        internal virtual void UpdateDevice(ref D selectedDevice)
        {

        }
        public override void HanldePrev()
        {
            Model.HandlePrev();
        }
        public override void HandleNext()
        {
            Model.HandleNext();
        }

        /// <summary>
        /// Cancelling is passed as an action string to the model rather than through a dedicated
        /// call.
        /// </summary>
        public override void CancelPendingRequest()
        {
            Model.SetAction(AddModule_Res.Cancelling);
        }

        public override void AddOffline()
        {
            Model.SetAction(AddModule_Res.AddOffline);
        }

        /// <summary>
        /// A null v means a new device is added; any other value means an existing one is replaced.
        /// The contents of v are not used here.
        /// </summary>
        public override void Init(WELLERO.Model.VEInVDProperties v)
        {
            Model.Action = v == null ? AddModuleActions.add : AddModuleActions.replace;
        }


        /// <summary>
        /// Every call first resets the buttons to defaults (prev and next visible, add and other
        /// collapsed, widths 65) and then adjusts them for the selected page. Pages without a case
        /// keep the defaults.
        /// </summary>
        public override void ValidateTab()
        {
            int index = addModuleView.tab.SelectedIndex;
            addModuleView.other.Visibility = Visibility.Collapsed;
            addModuleView.next.Visibility = Visibility.Visible;
            addModuleView.prev.Visibility = Visibility.Visible;
            addModuleView.add.Visibility = Visibility.Collapsed;
            addModuleView.next.Content = AddModule_Res.next;
            addModuleView.add.Width = 65;
            addModuleView.next.Width = 65;
            switch (index)
            {
                case (int)AddDevicePage.gatewaysInProject:
                    // Next stays disabled until a gateway is chosen, and there is no way back from
                    // this page.
                    addModuleView.next.IsEnabled = addModuleView.gateways.SelectedIndex >= 0; ;
                    addModuleView.prev.Visibility = Visibility.Hidden;
                    break;

                case (int)AddDevicePage.modulesForProtocol:
                    // Copies the current list selection into the model on each validation. With no
                    // selection, the cast passes null through.
                    Model.SelectedDevice = (D)addModuleView.modulesForProtocol.SelectedItem;
                    addModuleView.next.IsEnabled = addModuleView.modulesForProtocol.SelectedIndex >= 0;
                    // Back navigation from the device list is offered only while the ConToPcb
                    // connection is open.
                    if (!ConToPcb.Singleton.IsOpened)
                    {
                        addModuleView.prev.Visibility = Visibility.Hidden;
                    }
                    break;
                case (int)AddDevicePage.working:
                    addModuleView.next.Visibility = Visibility.Hidden;
                    addModuleView.prev.Visibility = Visibility.Hidden;
                    // The add button shows, widened to 180, only for non-replace actions, but it
                    // is enabled in every case.
                    if (Model.Action != AddModuleActions.replace)
                    {
                        addModuleView.add.Visibility = Visibility.Visible;
                        addModuleView.add.Width = 180;
                    }
                    addModuleView.add.IsEnabled = true;
                    break;
                // On the error page, back remains visible so the user can retry.
                case (int)AddDevicePage.error:
                    addModuleView.next.Visibility = Visibility.Hidden;
                    break;
            }
        }
    }

    /// <summary>
    /// Uses plain Device and always starts as an add. The base Init still runs and switches to
    /// replace when given a VE.
    /// </summary>
    internal class LanViewModel : AddModuleViewModel<Device>
    {
        public LanViewModel(ProjectViewModel projectViewModel, AddModuleView addModuleView) : base(projectViewModel, addModuleView)
        {
            model = new LanModel(projectViewModel, this);
            model.Action = AddModuleActions.add;
        }
        /// <summary>
        /// Unlike the base, back is always collapsed, so the LAN flow moves forward only. Only the
        /// device list page gets extra handling.
        /// </summary>
        public override void ValidateTab()
        {
            int index = addModuleView.tab.SelectedIndex;
            addModuleView.next.Visibility = Visibility.Visible;
            addModuleView.other.Visibility = Visibility.Collapsed;
            addModuleView.prev.Visibility = Visibility.Collapsed;
            addModuleView.add.Visibility = Visibility.Collapsed;
            addModuleView.next.Content = AddModule_Res.next;
            addModuleView.add.Width = 65;
            addModuleView.next.Width = 65;
            switch (index)
            {
                case (int)AddDevicePage.modulesForProtocol:
                    Model.SelectedDevice = (Device)addModuleView.modulesForProtocol.SelectedItem;
                    addModuleView.next.IsEnabled = addModuleView.modulesForProtocol.SelectedIndex >= 0;
                    break;
                case (int)AddDevicePage.error:
                    break;
            }
        }
    }

    /// <summary>
    /// Starts in register mode rather than add.
    /// </summary>
    internal class EnOceanViewModel : AddModuleViewModel<EnOceanDevice>
    {
        public EnOceanViewModel(ProjectViewModel projectViewModel, AddModuleView addModuleView) : base(projectViewModel, addModuleView)
        {
            model = new EnOceanModel(projectViewModel, this);
            model.Action = AddModuleActions.register;
        }
        /// <summary>
        /// A null v leaves the register action set by the constructor, unlike the base Init, which
        /// would set add.
        /// </summary>
        public override void Init(WELLERO.Model.VEInVDProperties v)
        {
            if (v != null)
            {
                Model.PreviousDevice = new EnOceanDevice(v);
                Model.Action = AddModuleActions.replace;
            }
        }
    }

    /// <summary>
    /// Starts in register mode, like EnOcean.
    /// </summary>
    internal class HomerViewModel : AddModuleViewModel<HomerDevice>
    {
        public HomerViewModel(ProjectViewModel projectViewModel, AddModuleView addModuleView) : base(projectViewModel, addModuleView)
        {
            model = new HomerModel(projectViewModel, this);
            model.Action = AddModuleActions.register;
        }

        /// <summary>
        /// Replacing wraps the existing VE in a new HomerDevice that the model keeps as the
        /// previous device.
        /// </summary>
        public override void Init(WELLERO.Model.VEInVDProperties v)
        {
            if (v != null)
            {
                HomerDevice oldDItem = new HomerDevice();
                oldDItem.veInVDProperties = v;
                // The checked cast throws OverflowException when the element class does not fit in
                // a byte (0–255).
                oldDItem.ClassId = checked((byte)v.StandardROMObjectProperties.Class);
                Model.PreviousDevice = oldDItem;
                Model.Action = AddModuleActions.replace;
            }
            // Runs in both cases, after Action and PreviousDevice are final, so the model
            // initialises with the chosen mode.
            Model.Init();
        }
        
    }

    /// <summary>
    /// Z-wir wizard. It has an extra action page and a gateway page, an edit page for gateways,
    /// modules and multicasts, and both a register-style device list and a protocol module list.
    /// </summary>
    public class ZwirViewModel : AddModuleViewModel<ZwirDevice>
    {
        /// <summary>
        /// The radio button chosen last. When the action page is shown again, it is checked again
        /// instead of being recomputed from the project and connection state.
        /// </summary>
        private RadioButton lastRadioButton;
        /// <summary>
        /// Action text handed to Model.SetAction when Next is pressed while waitingState is action.
        /// </summary>
        private string actionString;
        private enum modelWaitFor { nothing, action, gateway, device, updateDevice };
        /// <summary>
        /// Set by SelectAction, SelectGW, SelectDevice and UpdateDevice so HandleNext knows which
        /// on-screen selection to copy into the model. It starts as nothing, in which case
        /// HandleNext only advances.
        /// </summary>
        private modelWaitFor waitingState;
        public ZwirViewModel(ProjectViewModel projectViewModel, AddModuleView addModuleView) : base(projectViewModel, addModuleView)
        {
            // Unlike the other subclasses, no initial Action is set here. The model's own default
            // applies until Init changes it.
            model = new ZwirModel(projectViewModel, this);
        }

        /// <summary>
        /// The radio content must be a string; anything else makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public void SetAction(RadioButton rb)
        {
            lastRadioButton = rb;
            actionString = (string)lastRadioButton.Content;
        }
        public void SetAction(string p)
        {
            actionString = p;
        }

        /// <summary>
        /// Rebuilds the gateway list from scratch on each call, tagging each entry as a gateway
        /// already in the project. For example, two gateways with id 1 select the second entry,
        /// while a single gateway is always preselected whatever id is.
        /// </summary>
        private void PrepareZwirGatewaysInProjectList(List<ZwirGateway> list, int id)
        {
            addModuleView.GatewaysList = new System.Collections.ObjectModel.ObservableCollection<GatewayData>();
            GatewayData g;
            foreach (ZwirGateway ve in list)
            {
                g = new GatewayData()
                {
                    GatewayId = ve.GatewayID,
                    ProtocolId = WELLERO.Helpers.MemCellHelper.GetProtocolValue(ve.veInVDProperties.VE.Protocol),
                    ProtocolName = ve.veInVDProperties.VE.ProtocolName,
                    GatewayType = (int)GatewayData.GatewayClass.GatewayInProject
                };
                addModuleView.GatewaysList.Add(g);
            }
            addModuleView.tab.SelectedIndex = (int)AddDevicePage.gatewaysInProject;
            addModuleView.gateways.ItemsSource = addModuleView.GatewaysList;
            if (addModuleView.GatewaysList.Count == 1)
            {
                addModuleView.gateways.SelectedIndex = 0;
            }
            else
            {
                addModuleView.gateways.SelectedIndex = id;
            }
        }

        public override void ValidateTab()
        {
            int index = addModuleView.tab.SelectedIndex;
            addModuleView.other.Visibility = Visibility.Collapsed;
            addModuleView.next.Visibility = Visibility.Visible;
            addModuleView.prev.Visibility = Visibility.Visible;
            addModuleView.add.Visibility = Visibility.Collapsed;
            addModuleView.next.Content = AddModule_Res.next;
            addModuleView.add.Width = 65;
            addModuleView.next.Width = 65;
            switch (index)
            {
                // In replace mode the action was already fixed by Init, so this page is skipped by
                // advancing at once.
                case (int)AddDevicePage.choseZwirAction:
                    if (Model.Action == AddModuleActions.replace)
                    {
                        HandleNext();
                    }
                    else
                    {
                        // Restores the previously chosen radio. The disabling branches below run
                        // only when no remembered radio matches.
                        if (lastRadioButton == addModuleView.radioRegisterModule)
                        {
                            addModuleView.radioRegisterModule.IsChecked = true;
                        }
                        else if (lastRadioButton == addModuleView.radioRegisterGW)
                        {
                            addModuleView.radioRegisterGW.IsChecked = true;
                        }
                        else if (lastRadioButton == addModuleView.radioAddMulticast)
                        {
                            addModuleView.radioAddMulticast.IsChecked = true;
                        }
                        else if (lastRadioButton == addModuleView.radioAddOffline)
                        {
                            addModuleView.radioAddOffline.IsChecked = true;
                        }
                        else if (!ConToPcb.Singleton.IsOpened)
                        {
                            addModuleView.radioRegisterModule.IsEnabled = false;
                            addModuleView.radioRegisterModule.Foreground = System.Windows.Media.Brushes.Gray;
                            addModuleView.radioAddMulticast.IsEnabled = false;
                            addModuleView.radioAddMulticast.Foreground = System.Windows.Media.Brushes.Gray;
                            addModuleView.radioRegisterGW.IsEnabled = false;
                            addModuleView.radioRegisterGW.Foreground = System.Windows.Media.Brushes.Gray;
                            addModuleView.radioAddOffline.IsChecked = true;
                            HandleNext();
                        }
                        else if (ZwirModel.FindGateways(projectViewModel.HomeDrawingViewModel.Correlations).Count == 0)
                        {
                            addModuleView.radioRegisterModule.IsEnabled = false;
                            addModuleView.radioRegisterModule.Foreground = System.Windows.Media.Brushes.Gray;
                            addModuleView.radioAddMulticast.IsEnabled = false;
                            addModuleView.radioAddMulticast.Foreground = System.Windows.Media.Brushes.Gray;
                            addModuleView.radioRegisterGW.IsChecked = true;
                        }
                        else
                        {
                            addModuleView.radioRegisterModule.IsChecked = true;
                        }
                        addModuleView.next.IsEnabled = true;
                        addModuleView.prev.Visibility = Visibility.Hidden;
                    }
                    break;
                case (int)AddDevicePage.modulesForProtocol:
                    // Back is hidden when no ConToPcb connection is open, as in the base class.
                    if (!ConToPcb.Singleton.IsOpened)
                    {
                        addModuleView.prev.Visibility = Visibility.Hidden;
                    }
                    addModuleView.next.IsEnabled = addModuleView.modulesForProtocol.SelectedIndex >= 0;
                    break;
                case (int)AddDevicePage.gatewaysInProject:
                    addModuleView.next.IsEnabled = addModuleView.gateways.SelectedIndex >= 0;
                    // In replace mode the gateway was fixed by Init, so there is no going back to
                    // the action page.
                    if (Model.Action == AddModuleActions.replace)
                    {
                        addModuleView.prev.Visibility = Visibility.Hidden;
                    }
                    break;
                case (int)AddDevicePage.working:
                    addModuleView.next.Visibility = Visibility.Hidden;
                    addModuleView.prev.Visibility = Visibility.Hidden;
                    // Unlike the base class, the add button stays hidden on the working page here.
                    // The width of 130 takes effect only if it is shown elsewhere.
                    addModuleView.add.Visibility = Visibility.Hidden;
                    addModuleView.add.Width = 130;
                    break;
                case (int)AddDevicePage.error:
                    addModuleView.next.Visibility = Visibility.Hidden;
                    // Only the exact "no gateway found" message hides back; other errors allow a
                    // retry.
                    if (AddModule_Res.ErrorNoGWFound.Equals(addModuleView.errorText.Text))
                    {
                        addModuleView.prev.Visibility = Visibility.Hidden;
                    }
                    break;
                case (int)AddDevicePage.ZwirDeviceList:
                    addModuleView.next.IsEnabled = addModuleView.ZwirDevices.SelectedIndex >= 0;
                    break;
                case (int)AddDevicePage.updateGatewayUSB:
                    // The same page serves every gateway type. A USB gateway gets the extended
                    // panel with no way back, while other gateways offer a "more" button instead.
                    if (Model.SelectedDevice.WhichType() == ZwirDevice.ZwirType.GatewayUSB)
                    {
                        addModuleView.ZwirGWmore.Visibility = Visibility.Visible;
                        addModuleView.ZwirGWbase.Visibility = Visibility.Collapsed;
                        addModuleView.prev.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        addModuleView.other.Visibility = Visibility.Visible;
                        addModuleView.other.Content = AddModule_Res.more;
                    }
                    // Next is allowed only once the device's entered data passes its own
                    // validation.
                    addModuleView.next.IsEnabled = Model.SelectedDevice.IsDataValid();
                    break;
                case (int)AddDevicePage.updateModuleMulticast:
                    // Back is hidden when the gateway list is null or has fewer than two items.
                    if (addModuleView.gateways.Items == null || addModuleView.gateways.Items.Count < 2)
                    {
                        addModuleView.prev.Visibility = Visibility.Hidden;
                    }
                    addModuleView.next.IsEnabled = Model.SelectedDevice.IsDataValid();
                    break;
            }
        }

        /// <summary>
        /// A null v leaves Action as it is. A non-null v always switches to replace, even for a
        /// class that matches no case, in which case nothing else is prepared.
        /// </summary>
        public override void Init(WELLERO.Model.VEInVDProperties v)
        {
            if (v != null)
            {
                ZwirGateway zwirGateway = null;
                GatewayData gatewayData = null;
                Model.Action = AddModuleActions.replace;
                // The element class selects the replace action and builds the previous device and
                // gateway that the model will compare against.
                switch (ZwirDevice.WhichType(v.StandardROMObjectProperties.Class))
                {
                    case ZwirDevice.ZwirType.GatewayUSB:
                        Model.SetAction(AddModule_Res.UpdateGW);
                        
                        zwirGateway = new ZwirGateway(v);

                        // This case reads the protocol from the new gateway's VE, while the other
                        // cases read it from v.VE directly.
                        gatewayData = new GatewayData()
                        {                            
                            ProtocolId = WELLERO.Helpers.MemCellHelper.GetProtocolValue(zwirGateway.veInVDProperties.VE.ProtocolName),
                            ProtocolName = zwirGateway.veInVDProperties.VE.ProtocolName,
                            GatewayId = zwirGateway.GatewayID                            
                        };

                        // Attaches the picker view model that the add-module VEs offer for this
                        // protocol.
                        gatewayData.ViewModel = OneVEInPickerViewModelFactory.GetVMGWByProtocol(projectViewModel.VEPickerViewModel.AddModuleVEs, gatewayData.ProtocolId);

                        Model.PreviousDevice = zwirGateway;
                        Model.PreviousGateway = gatewayData;
                        // For gateways the gateway being replaced is also preselected, which makes
                        // the gateway page unnecessary.
                        Model.SelectedGateway = Model.PreviousGateway;
                        break;
                    case ZwirDevice.ZwirType.GatewayETH:
                        Model.SetAction(AddModule_Res.ReplaceGW);
                        zwirGateway = new ZwirGateway(v);

                        gatewayData = new GatewayData()
                        {                            
                            ProtocolId = WELLERO.Helpers.MemCellHelper.GetProtocolValue(v.VE.ProtocolName),
                            ProtocolName = v.VE.ProtocolName,
                            
                        };
                        if(zwirGateway != null)
                        {
                            gatewayData.GatewayId = zwirGateway.GatewayID;
                        }
                        gatewayData.ViewModel = OneVEInPickerViewModelFactory.GetVMGWByProtocol(projectViewModel.VEPickerViewModel.AddModuleVEs, gatewayData.ProtocolId);

                        Model.PreviousGateway = gatewayData;
                        Model.PreviousDevice = zwirGateway;
                        Model.SelectedGateway = Model.PreviousGateway;
                        break;
                    case ZwirDevice.ZwirType.Module:
                        Model.SetAction(AddModule_Res.ReplaceModule);
                        // Looks up, among the project correlations, the gateway the module belongs
                        // to. When none is found, the gateway data keeps its default GatewayId and
                        // the module gets a null gateway.
                        zwirGateway = ZwirModel.FindGatewayForModule(projectViewModel.HomeDrawingViewModel.Correlations, v);
                        gatewayData = new GatewayData()
                        {                            
                            ProtocolId = WELLERO.Helpers.MemCellHelper.GetProtocolValue(v.VE.ProtocolName),
                            ProtocolName = v.VE.ProtocolName                           
                        };
                        if (zwirGateway != null)
                        {
                            gatewayData.GatewayId = zwirGateway.GatewayID;
                        }
                        gatewayData.ViewModel = OneVEInPickerViewModelFactory.GetVMGWByProtocol(projectViewModel.VEPickerViewModel.AddModuleVEs, gatewayData.ProtocolId);

                        // Only PreviousGateway is set for modules and multicasts; SelectedGateway
                        // is left to the gateway page.
                        Model.PreviousGateway = gatewayData;
                        Model.PreviousDevice = new ZwirModule(v, zwirGateway);
                        break;
                    case ZwirDevice.ZwirType.Muticast:
                        Model.SetAction(AddModule_Res.ReplaceMulticast);
                        // Multicasts resolve their gateway the same way as modules, but it is
                        // assigned to the field after construction.
                        zwirGateway = ZwirModel.FindGatewayForModule(projectViewModel.HomeDrawingViewModel.Correlations, v);
                        gatewayData = new GatewayData()
                        {                            
                            ProtocolId = WELLERO.Helpers.MemCellHelper.GetProtocolValue(v.VE.ProtocolName),
                            ProtocolName = v.VE.ProtocolName                           
                        };
                        if (zwirGateway != null)
                        {
                            gatewayData.GatewayId = zwirGateway.GatewayID;
                        }
                        gatewayData.ViewModel = OneVEInPickerViewModelFactory.GetVMGWByProtocol(projectViewModel.VEPickerViewModel.AddModuleVEs, gatewayData.ProtocolId);

                        Model.PreviousGateway = gatewayData;
                        ZwirMulticast multicast = new ZwirMulticast(v);
                        multicast.gateway = zwirGateway;
                        Model.PreviousDevice = multicast;
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the selection that matches the last callback into the model, then asks the model
        /// for the next step. For updateDevice nothing is copied, because the edit page works on
        /// the device set as DataContext.
        /// </summary>
        public override void HandleNext()
        {
            switch (waitingState)
            {
                case modelWaitFor.action:
                    Model.SetAction(actionString);
                    break;
                case modelWaitFor.gateway:
                    Model.SelectedGateway = (GatewayData)addModuleView.gateways.SelectedItem;
                    break;
                case modelWaitFor.device:
                    // Devices can come from either list page, so the current tab decides which
                    // control to read.
                    if (addModuleView.tab.SelectedIndex == (int)AddDevicePage.ZwirDeviceList)
                    {
                        Model.SelectedDevice = (ZwirDevice)addModuleView.ZwirDevices.SelectedItem;
                    }
                    else if (addModuleView.tab.SelectedIndex == (int)AddDevicePage.modulesForProtocol)
                    {
                        Model.SelectedDevice = (ZwirDevice)addModuleView.modulesForProtocol.SelectedItem;
                    }
                    break;
                case modelWaitFor.updateDevice:
                    break;
            }
            Model.HandleNext();
        }

        internal override void SelectAction()
        {
            // The state must be set before the page switch: switching pages can trigger
            // ValidateTab, which may call HandleNext at once.
            waitingState = modelWaitFor.action;
            addModuleView.tab.SelectedIndex = (int)AddDevicePage.choseZwirAction;
        }

        internal override void SelectGW(List<ZwirGateway> list, int id)
        {
            waitingState = modelWaitFor.gateway;
            PrepareZwirGatewaysInProjectList(list, id);
        }
        /// <summary>
        /// Reads list[0], so an empty list throws. Adds and multicast lists use the protocol module
        /// list; other register or replace flows use the Z-wir device list, which is filled from a
        /// copy of list.
        /// </summary>
        internal override void SelectDevice(List<ZwirDevice> list, int id)
        {
            waitingState = modelWaitFor.device;
            if ((Model.Action == AddModuleActions.add || list[0] is ZwirMulticast))
            {
                addModuleView.tab.SelectedIndex = (int)AddDevicePage.modulesForProtocol;
                addModuleView.modulesForProtocol.ItemsSource = list;
                addModuleView.modulesForProtocol.SelectedIndex = id;
            }
            else
            {
                addModuleView.tab.SelectedIndex = (int)AddDevicePage.ZwirDeviceList;
                addModuleView.ZwirDevicesList = new System.Collections.ObjectModel.ObservableCollection<ZwirDevice>(list);
                addModuleView.ZwirDevices.ItemsSource = addModuleView.ZwirDevicesList;
                addModuleView.ZwirDevices.SelectedIndex = id;
            }
        }

        /// <summary>
        /// The ref parameter is never reassigned. Modules and multicasts share one page, with the
        /// password grid shown only for modules, while gateways get their own page.
        /// </summary>
        internal override void UpdateDevice(ref ZwirDevice selectedDevice)
        {
            waitingState = modelWaitFor.updateDevice;
            if (selectedDevice is ZwirModule)
            {
                addModuleView.tab.SelectedIndex = (int)AddDevicePage.updateModuleMulticast;
                addModuleView.ZwirModulePasswordGrid.Visibility = Visibility.Visible;
            }
            else if (selectedDevice is ZwirGateway)
            {
                addModuleView.tab.SelectedIndex = (int)AddDevicePage.updateGatewayUSB;
            }
            else if (selectedDevice is ZwirMulticast)
            {
                addModuleView.tab.SelectedIndex = (int)AddDevicePage.updateModuleMulticast;
                addModuleView.ZwirModulePasswordGrid.Visibility = Visibility.Hidden;
            }
            // Bound for every device type, including types that match no branch above, so the page
            // edits the selected device itself.
            addModuleView.DataContext = selectedDevice;
        }
        /// <summary>
        /// Unlike the base version, the add button is hidden too, matching ValidateTab's
        /// working-page case.
        /// </summary>
        internal override void Wait(NameValuePair c)
        {
            addModuleView.tab.SelectedIndex = (int)AddDevicePage.working;
            addModuleView.next.Visibility = Visibility.Hidden;
            addModuleView.prev.Visibility = Visibility.Hidden;
            addModuleView.add.Visibility = Visibility.Hidden;
            addModuleView.scanning.Start(c);
        }
    }
}
