/*
 * Drives the Homer steps of the add-module wizard. PresentState chooses between offering a profile
 * and registering. The handlers then either pick from the offline list, re-pair the device being
 * replaced, or pair a new one through the board. Init reserves one object ID, which Include sends
 * with the device's class and a timeout in a two-phase SetNetDevice exchange run on a
 * BackgroundWorker. For a new device, the class the board reports back is then mapped to a picker
 * profile. Init must run before Register or Replace; otherwise 0 is sent as the object ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using WELLERO.Helpers;
using WELLERO.Model;
using VelviBex.AddModule.DataObjects;
using VelviBex.ViewModel.MainWorkArea;
using VelviBex.Model;
using VelviBex.ViewModel;
using VelviBex.Mediator;
using VelviBex.AddModule.ViewModel;
using VelviBex.AddModule.View;
using System.Windows;

namespace VelviBex.AddModule.Model
{
    class HomerModel : AddModuleModel<HomerDevice>, IColleague
    {
        /// <summary>
        /// Seconds for the initial wait. The value also goes to the board as a single timeout byte,
        /// which Include caps at 255.
        /// </summary>
        private const int REGISTERING_TIME = 240;
        /// <summary>
        /// Object ID reserved for this device. The value 0 means none has been reserved yet, which
        /// is how Init assigns it only once.
        /// </summary>
        private Byte objectId = 0;

        public HomerModel(ProjectViewModel projectViewModel, HomerViewModel hvm)
            : base(projectViewModel, hvm)
        {
            // Subscribes to DragAndDropFinished so the reserved ID can be handed back when that
            // message arrives.
            Mediator.Mediator.Register(this, new string[1] { "DragAndDropFinished" });
        }

        public override void Init()
        {
            // A replacement reuses the previous device's object ID, while register and add take
            // the next free ID from the drawing's RFM generator.
            if (objectId == 0)
            {
                switch (Action)
                {
                    case AddModuleActions.replace:
                        objectId = (Byte)(this.PreviousDevice.veInVDProperties.StandardROMObjectProperties.ObjectId);
                        break;
                    case AddModuleActions.register:
                    case AddModuleActions.add:
                        objectId = (Byte)(projectViewModel.HomeDrawingViewModel.Correlations.GetRFMObjectIdGenerator().GiveNextAvailableId());
                        break;
                }
            }
        }

        public virtual void MessageNotification(String message, object args)
        {
            if (message == "DragAndDropFinished")
            {
                // When the flag is false, a newly reserved ID goes back to the pool. A
                // replacement's ID belongs to the existing device and is kept.
                if (!((Boolean)args))
                {
                    if (Action == AddModuleActions.register || Action == AddModuleActions.add)
                    {
                        projectViewModel.HomeDrawingViewModel.Correlations.GetRFMObjectIdGenerator().RequestReturnIdToAvailablePool(objectId);
                    }
                }

                // The model unregisters after the first DragAndDropFinished whatever the flag, so
                // later messages are not handled.
                Mediator.Mediator.UnRegister(this);
            }
        }

        protected override state PresentState
        {
            get
            {
                // Reading the state with the board disconnected switches Action to add. There is
                // no update step here: once a device is selected, or in register and replace mode,
                // the step is register.
                if (!ConToPcb.Singleton.IsOpened)
                    Action = AddModuleActions.add;

                if (Action == AddModuleActions.add && SelectedDevice == null)
                    return state.selectDevice;

                return state.register;
            }
        }

        protected override void HandleSelectAction()
        {
            Continue();
        }

        protected override void HandleSelectGW()
        {
            Continue();
        }

        protected override void HandleSelectDevice()
        {
            SelectDevices();
        }

        /// <summary>
        /// Offers the Homer profiles. A single profile is taken when moving forward and cleared
        /// when moving back, so that page is skipped. With several, the view opens with
        /// PreviousDevice preselected, or -1 when it is absent.
        /// </summary>
        private void SelectDevices()
        {
            List<HomerDevice> selectedDevices = GetOfflineList();
            if (selectedDevices == null || selectedDevices.Count == 0)
            {                
                viewModel.SetError(AddModule_Res.ErrorNoDevicesFound);
                return;
            }

            if (selectedDevices.Count == 1)
            {
                if(forward)
                {
                    SelectedDevice = selectedDevices[0];
                    HandleNext();
                }
                else
                {
                    this.selectedDevice = null;
                    HandlePrev();
                }
            }
            else
            {
                int index = -1;
                if (this.PreviousDevice != null)
                    for (int i = 0; i < selectedDevices.Count; ++i)
                        if (this.PreviousDevice.Equals(selectedDevices[i]))
                        {
                            index = i;
                            break;
                        }

                viewModel.SelectDevice(selectedDevices, index);
            }
        }

        /// <summary>
        /// The update step does not finish anything; it resets through Continue.
        /// </summary>
        protected override void HandleUpdateDevice()
        {
            Continue();            
        }

        /// <summary>
        /// Replace re-pairs PreviousDevice with its own class, register pairs a new device, and add
        /// finishes without the board.
        /// </summary>
        protected override void HandleRegister()
        {
            switch (Action)
            {
                case AddModuleActions.replace:
                    Replace();
                    break;
                case AddModuleActions.register:
                    Register();
                    break;
                case AddModuleActions.add:
                    FinishRegistartion(false);
                    break;
            }

            return;
        }

        /// <summary>
        /// Clears the selection and recomputes Action before advancing. Stepping back out of add
        /// mode returns to register, and a disconnected board forces add again.
        /// </summary>
        private void Continue()
        {
            SelectedDevice = null;
            if (!forward && Action == AddModuleActions.add)
                Action = AddModuleActions.register;
            if (!ConToPcb.Singleton.IsOpened)
                Action = AddModuleActions.add;
            
            HandleNext();
        }

        /// <summary>
        /// Shows the wait and starts IncludeWork with PreviousDevice as the selection, so the board
        /// receives the previous device's class and the reserved object ID. Success finishes at
        /// once because the profile is already known.
        /// </summary>
        private void Replace()
        {
            NameValuePair waitStatus = new NameValuePair();            
            waitStatus.Name = AddModule_Res.HomerConnecting;
            waitStatus.Value = REGISTERING_TIME;
            viewModel.Wait(waitStatus);
            SelectedDevice = PreviousDevice;
            
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(IncludeWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
            delegate(object s, RunWorkerCompletedEventArgs args)
            {
                if (status.Success)
                {
                    if (!doBreak)
                    {
                        FinishRegistartion(true);
                        Utils.Media.PlaySuccessSound();
                    }
                }
                else
                {
                    viewModel.SetError(status.ErrorMessage);
                }
            }
            );

            worker.RunWorkerAsync(waitStatus);
        }

        /// <summary>
        /// Pairs a fresh HomerDevice. Include overwrites its ClassId with the class the board
        /// reports, and the completion handler then looks that class up among the Homer picker
        /// elements.
        /// </summary>
        private void Register()
        {
            NameValuePair waitStatus = new NameValuePair();
            waitStatus.Name = AddModule_Res.HomerConnecting;
            waitStatus.Value = REGISTERING_TIME;
            viewModel.Wait(waitStatus);
            
            SelectedDevice = new HomerDevice();
            
            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(IncludeWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
            delegate(object s, RunWorkerCompletedEventArgs args)
            {
                if (status.Success)
                {
                    if (!doBreak)
                    {
                        // If no Homer picker element has the reported class, the class is shown as
                        // not recognised and nothing is finished.
                        OneVEInPickerViewModel selectedItem = OneVEInPickerViewModelFactory.GetVMByProtocolAndClass(projectViewModel.VEPickerViewModel.AddModuleVEs,
                            VEProtocol.Homer, SelectedDevice.ClassId);
                        if (selectedItem != null)
                        {
                            SelectedDevice.VeInVDFromCloneVE(selectedItem.VEProperties);
                            // The cloned profile brings its own ObjectId, so the reserved one is
                            // written back before finishing.
                            SelectedDevice.veInVDProperties.StandardROMObjectProperties.ObjectId = objectId;
                            FinishRegistartion(true);
                            Utils.Media.PlaySuccessSound();
                            return;
                        }
                        else
                        {
                            string msg = AddModule_Res.DeviceId + " " + SelectedDevice.ClassId + " " + AddModule_Res.ErrorIsNotRecognized;
                            viewModel.SetError(msg);
                        }
                    }                    
                }
                else
                {
                    viewModel.SetError(status.ErrorMessage);
                }                
            }
            );

            worker.RunWorkerAsync(waitStatus);
        }
        
        /// <summary>
        /// Lists every non-gateway Homer picker element, sorted by class. Each entry is already
        /// stamped with the reserved object ID.
        /// </summary>
        private List<HomerDevice> GetOfflineList()
        {
            int protValue = MemCellHelper.GetProtocolValue(VEProtocol.Homer);            
            List<OneVEInPickerViewModel> veList = OneVEInPickerViewModelFactory.GetVMListForProtocol(projectViewModel.VEPickerViewModel.AddModuleVEs, protValue);

            List<HomerDevice> selectedDevices = new List<HomerDevice>();
            foreach (OneVEInPickerViewModel item in veList)
            {
                HomerDevice homerDevice = new HomerDevice();
                homerDevice.VeInVDFromCloneVE(item.VEProperties);
                if (!Utils.RomHelper.VEIsGateway(homerDevice.veInVDProperties))
                {
                    homerDevice.veInVDProperties.StandardROMObjectProperties.ObjectId = objectId;
                    selectedDevices.Add(homerDevice);
                }
            }

            List<HomerDevice> list = selectedDevices.OrderBy(a => a.veInVDProperties.StandardROMObjectProperties.Class).ToList();
            return list;
        }

        /// <summary>
        /// Runs SetNetDevice in two phases. Phase one sends objectId, ClassId and a timeout byte,
        /// then waits up to 30 seconds for a two-byte reply whose byte 0 must be 1 and whose byte 1
        /// must be a nonzero wait time. Phase two waits for the final result. step counts how far
        /// this got, so a cancel knows whether the board must be told to stop.
        /// </summary>
        protected override ExecutionStatus Include(NameValuePair timeout)
        {
            int step = 0;
            ExecutionStatus ret = new ExecutionStatus();
            byte[] retData = null;

            doBreak = false;

            #region data exchange            
            try
            {
                // Clamps the timeout to one byte: 240 is sent as 240, while 300 would be sent as
                // 255.
                Byte timeout8bit = 255;
                if (timeout.Value < 255)
                    timeout8bit = (byte)timeout.Value;

                ConToPcb.Singleton.SendSetNetDevice(
                    new Byte[] { objectId, SelectedDevice.ClassId, timeout8bit });
                // step becomes 1 only after the send returns, so an exception in the send leaves
                // it at 0 and a cancel then sends nothing.
                step++;
                ret.Success = WaitForSetNetDeviceReturn(out retData, ref doBreak);

                if (!ret.Success)
                {
                    // A cancelled wait gets an empty message, and the cancel block below decides
                    // the final result.
                    if (doBreak)
                        ret.ErrorMessage = "";
                    else
                        ret.ErrorMessage = AddModule_Res.ErrorTimeoutDuringDataPreparation;
                }
                else if (retData.Length != 2)
                {
                    ret.Success = false;
                    ret.ErrorMessage = AddModule_Res.ErrorPCBReturnedInvalidDataStructure;
                }
                else if (retData[0] != 1)
                {
                    ret.Success = false;
                    ret.ErrorMessage = AddModule_Res.ErrorPCBReturnedIinvalidWaitState;
                }
                else if (retData[1] == 0)
                {
                    ret.Success = false;
                    ret.ErrorMessage = AddModule_Res.ErrorPCBReturneIinvalidWaitTime;
                }
            }
            catch (IOException)
            {
                ret.Success = false;
                ret.ErrorMessage = AddModule_Res.ErrorConToPCB;
            }
            catch (Exception e)
            {
                ret.Success = false;
                ret.ErrorMessage = e.Message;
            }                                
            #endregion            
            
            if (ret.Success)
            {
                step++;
                // The board's wait time plus one second replaces Value, and Name is changed, in
                // the same NameValuePair, so anything holding that object sees the new phase. The
                // wait adds another 10 seconds: a reported 60 becomes 61 and a 71-second wait.
                timeout.Value = retData[1] + 1;

                #region wait step            
                timeout.Name = AddModule_Res.HomerRegister;            
                try
                {
                    retData = null;
                    Boolean success = WaitForSetNetDeviceReturn(out retData, TimeSpan.FromSeconds(timeout.Value + 10), ref doBreak);

                    ret.Success = success;
                    if (!success)
                    {
                        if (doBreak)
                            ret.ErrorMessage = "";
                        else
                            ret.ErrorMessage = AddModule_Res.ErrorTimeoutDuringWaitingForPCBConfirmation;
                    }
                    else if (retData.Length != 1 && retData.Length != 2)
                    {
                        ret.Success = false;                    
                        ret.ErrorMessage = AddModule_Res.ErrorPCBReturnedInvalidDataStructure;
                    }
                    else if (retData[0] == 3)
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorDeviceWasNotProgrammedInSpecifiedTime;
                    }
                    else if (retData[0] == 4)
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorDeviceTypeDoesNotMatchProgrammedElementType;
                    }
                    else if (retData[0] != 2)
                    {
                        ret.Success = false;
                        ret.ErrorMessage = AddModule_Res.ErrorPCBReturnedInvalidStatusCode;
                    }
                    else
                    {
                        SelectedDevice.ClassId = retData[1];
                        step++;
                    }
                }
                catch (IOException)
                {
                    ret.Success = false;
                    ret.ErrorMessage = AddModule_Res.ErrorConToPCB;
                }
                catch (Exception e)
                {
                    ret.Success = false;
                    ret.ErrorMessage = e.Message;
                }            
                #endregion
            }

            // On cancel after a command went out, the single byte 0x03 is sent and its reply
            // awaited for 5 seconds, and that wait's result becomes the result. A new flag
            // starting at false is passed so the already raised doBreak is not handed to this
            // wait. If nothing was sent, the cancel counts as success.
            if (doBreak)
            {
                try
                {
                    if (step > 0)
                    {
                        ConToPcb.Singleton.SendSetNetDevice(new Byte[] { 0x03 });
                        Boolean doBreakWaitForSetNetDeviceRetun = false;
                        ret.Success = WaitForSetNetDeviceReturn(out retData, TimeSpan.FromSeconds(5), ref doBreakWaitForSetNetDeviceRetun);
                    }
                    else
                    {
                        ret.Success = true;
                    }

                    if (!ret.Success)
                    {
                        ret.ErrorMessage = AddModule_Res.ErrorCanceledByUser;
                    }
                }
                catch (IOException)
                {
                    ret.Success = false;
                    ret.ErrorMessage = AddModule_Res.ErrorConToPCB;
                    return ret;
                }
                catch (Exception e)
                {
                    ret.Success = false;
                    ret.ErrorMessage = e.Message;
                    return ret;
                }
            }

            return ret;
        }

        /// <summary>
        /// retData stays null unless an event arrived. The 30-second overload below serves phase
        /// one.
        /// </summary>
        private Boolean WaitForSetNetDeviceReturn(out Byte[] retData, TimeSpan timeout, ref Boolean doBreak)
        {
            retData = null;
            Byte[] recData;
            Boolean ret = ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.SetNetDevice, timeout , out recData, ref doBreak);
            
            if (ret) 
                retData = recData;
            
            return ret;
        }

        private Boolean WaitForSetNetDeviceReturn(out Byte[] retData, ref Boolean doBreak)
        {
            return WaitForSetNetDeviceReturn(out retData, TimeSpan.FromSeconds(30), ref doBreak);
        }
    }
}
