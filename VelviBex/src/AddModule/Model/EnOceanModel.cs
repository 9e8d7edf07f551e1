/*
 * Drives the EnOcean steps of the add-module wizard. PresentState picks the step from Action, the
 * board connection and SelectedDevice, and the Handle overrides move between offering a profile
 * from the picker, teaching a device in through the board, and finishing. Teaching in runs on a
 * BackgroundWorker whose DoWork is IncludeWork. Its completion handler reads the shared status and
 * doBreak fields. Include sends the inclusion request with the device's RORG and parses the
 * board's reply into that device's ID and RORG. A closed board connection forces the add action,
 * which skips teaching in and only offers profiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelviBex.AddModule.DataObjects;
using System.ComponentModel;
using VelviBex.ViewModel.MainWorkArea;
using VelviBex.Model;
using VelviBex.ViewModel;
using VelviBex.AddModule.ViewModel;
using VelviBex.AddModule.View;
using System.IO;
using WELLERO.Helpers;
using WELLERO.Model;

namespace VelviBex.AddModule.Model
{
    class EnOceanModel : AddModuleModel<EnOceanDevice>
    {
        /// <summary>
        /// Seconds put into the wait status that Register passes to the worker. Include uses the
        /// Value of the pair it receives as the timeout for the inclusion reply.
        /// </summary>
        public const Int32 REGISTERING_TIME = 20;

        public EnOceanModel(ProjectViewModel projectViewModel, EnOceanViewModel enOvm)
            : base(projectViewModel, enOvm)
        {
            // A new model starts by teaching a device in. PresentState switches this to add
            // whenever the board connection is closed.
            this.Action = AddModuleActions.register;            
        }

        protected override state PresentState
        {
            get
            {
                // This getter has a side effect: reading the state while the board is disconnected
                // changes Action to add.
                if (!ConToPcb.Singleton.IsOpened)                
                    Action = AddModuleActions.add;

                if (Action == AddModuleActions.add && SelectedDevice == null)
                    return state.selectDevice;
                // Any selected device with valid data goes to the update step. Every other case
                // ends in register, including a selected device with invalid data and register or
                // replace mode with no selection.
                if (SelectedDevice != null && SelectedDevice.IsDataValid())
                    return state.updateDevice;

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
            switch (Action)
            {
                case AddModuleActions.register:
                case AddModuleActions.replace:
                    Register();
                    break;
                case AddModuleActions.add:
                    SelectDevice();
                    break;
            }
        }
                
        protected override void HandleUpdateDevice()
        {            
            // Moving forward finishes with the taught-in device. Otherwise Continue clears the
            // selection and recomputes Action.
            if (forward)
                FinishRegistartion(true);
            else
                Continue();

            return;
        }

        protected override void HandleRegister()
        {
            // In add mode nothing is taught in, so the registration is finished with false.
            // Register and replace start a new inclusion.
            switch (Action)
            {
                case AddModuleActions.register:
                case AddModuleActions.replace:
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
        /// mode returns to register, but a closed connection then forces add again, so add wins
        /// whenever the board is disconnected.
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
        /// Offers the profiles from GetList. With exactly one match the view is bypassed: moving
        /// forward selects it and advances, and moving back clears it and steps back, so the
        /// single-option page is skipped in both directions.
        /// </summary>
        private void SelectDevice()
        {
            List<EnOceanDevice> selectedDevices = GetList();
            if (selectedDevices == null || selectedDevices.Count == 0)
            {                
                viewModel.SetError(AddModule_Res.ErrorNoDevicesFound);
                return;
            }
            
            if (selectedDevices.Count == 1)
            {
                if (forward)
                {
                    SelectedDevice = selectedDevices[0];
                    HandleNext();
                }
                else
                {
                    SelectedDevice = null;
                    HandlePrev();
                }

                return;
            }

            // Preselects the previous device by Equals. The index stays -1 when there is no
            // previous device or it is not in the list.
            int index = -1;
            if (PreviousDevice != null)
                for (int i = 0; i < selectedDevices.Count; ++i)
                    if (PreviousDevice.Equals(selectedDevices[i]))
                    {
                        index = i;
                        break;
                    }

            viewModel.SelectDevice(selectedDevices, index);           
        }

        /// <summary>
        /// Shows a 20-second wait, prepares SelectedDevice and starts IncludeWork in the background
        /// with the wait status as its argument. Replace reuses PreviousDevice, so its RORG is sent
        /// with the request and checked against the reply. Register starts from a new
        /// EnOceanDevice.
        /// </summary>
        private void Register()
        {
            NameValuePair waitStatus = new NameValuePair();
            waitStatus.Name = AddModule_Res.EnOceanInclude;
            waitStatus.Value = REGISTERING_TIME;
            viewModel.Wait(waitStatus);
            
            switch (Action)
            {
                case AddModuleActions.replace:
                    SelectedDevice = PreviousDevice;
                    break;
                case AddModuleActions.register:
                    SelectedDevice = new EnOceanDevice();
                    break;
            }

            worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(IncludeWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
            delegate(object s, RunWorkerCompletedEventArgs args)
            {
                // A cancelled run ends silently, because doBreak is checked before any result is
                // used.
                if (status.Success)
                {
                    if (!doBreak)
                    {
                        // A device already on the project counts as a duplicate unless it is the
                        // one being replaced. For example, replacing a device with ID 0x1234 and
                        // teaching 0x1234 in again passes, while teaching in any other ID already
                        // on the project fails.
                        if (IsOnProject(SelectedDevice) && (PreviousDevice == null || SelectedDevice.ID != EnOceanDevice.GetEnOceanID(PreviousDevice.veInVDProperties.VE)))
                        {
                            viewModel.SetError(AddModule_Res.ErrorDuplicate);
                        }
                        else
                        {                            
                            Registered();
                            Utils.Media.PlaySuccessSound();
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
        /// After a new device is taught in, its RORG narrows the list in SelectDevice. A
        /// replacement keeps the previous device's profile and finishes at once.
        /// </summary>
        private void Registered()
        {
            switch (Action)
            {
                case AddModuleActions.register:
                    SelectDevice();
                    break;
                case AddModuleActions.replace:
                    FinishRegistartion(true);
                    break;
            }
        }                  

        /// <summary>
        /// Searches every non-gateway EnOcean element among the drawing's correlations for one
        /// whose EnOcean ID equals item.ID.
        /// </summary>
        private bool IsOnProject(EnOceanDevice item)
        {
            List<EnOceanDevice> list = new List<EnOceanDevice>();

            VEInVDProperties props = projectViewModel.HomeDrawingViewModel.Correlations.IdsToReferences.Values.OfType<VEInVDProperties>().Cast<VEInVDProperties>()
                .Where(v => v != null && v.StandardROMObjectProperties.Protocol == VEProtocol.EnOcean.ToString()
                    && !Utils.RomHelper.VEIsGateway(v) && EnOceanDevice.GetEnOceanID(v.VE) == item.ID)
                .FirstOrDefault();

            return props != null;
        }
        
        /// <summary>
        /// Builds one candidate per EnOcean picker element, each seeded from SelectedDevice and
        /// given that element's properties. Gateways are dropped, and when SelectedDevice is set,
        /// only elements whose EnOcean type equals its RORG remain. The result is sorted by class.
        /// </summary>
        private List<EnOceanDevice> GetList()
        {
            int protValue = MemCellHelper.GetProtocolValue(VEProtocol.EnOcean);
            List<OneVEInPickerViewModel> veList = OneVEInPickerViewModelFactory.GetVMListForProtocol(projectViewModel.VEPickerViewModel.AddModuleVEs, protValue);

            List<EnOceanDevice> selectedDevices = new List<EnOceanDevice>();
            foreach (OneVEInPickerViewModel item in veList)
            {
                EnOceanDevice enOceanDevice = new EnOceanDevice(SelectedDevice);
                enOceanDevice.VeInVDFromCloneVE(item.VEProperties);

                if (!Utils.RomHelper.VEIsGateway(enOceanDevice.veInVDProperties) 
                    && (SelectedDevice == null || EnOceanDevice.GetEnOceanType(item.VEProperties) == SelectedDevice.RORG))
                    selectedDevices.Add(enOceanDevice);
            }

            List<EnOceanDevice> list = selectedDevices.OrderBy(a => a.veInVDProperties.StandardROMObjectProperties.Class).ToList();
            return list;
        }

        /// <summary>
        /// Sends the inclusion request and waits up to c.Value seconds for the inclusion status. A
        /// valid reply is six bytes: a zero status, the ID in bytes 1 to 4 read by BitConverter in
        /// the machine's byte order, and the RORG in byte 5. A requested RORG of 0 accepts any
        /// type; otherwise the reply's RORG must match it.
        /// </summary>
        protected override ExecutionStatus Include(NameValuePair c)
        {
            ExecutionStatus ret = new ExecutionStatus();

            try
            {
                SendInclusion(SelectedDevice.RORG);
                byte[] retData = null;
                doBreak = false;
                ret.Success = WaitForInclusionStatus(out retData, TimeSpan.FromSeconds(c.Value), ref doBreak);

                if (!ret.Success)
                {                    
                    ret.ErrorMessage = AddModule_Res.ErrorTimeoutDuringWaitingForPCBConfirmation;
                }
                else if (retData[0] != 0)
                {
                    ret.Success = false;
                    ret.ErrorMessage = AddModule_Res.ErrorPCBReturnedInvalidStatusCode + retData[0];
                }
                else if (retData.Length != 6)
                {
                    ret.Success = false;
                    ret.ErrorMessage = AddModule_Res.ErrorPCBReturnedInvalidDataStructure;
                }
                else if (SelectedDevice.RORG > 0 && SelectedDevice.RORG != retData[5])
                {
                    ret.Success = false;
                    ret.ErrorMessage = AddModule_Res.ErrorDeviceTypeDoesNotMatch;
                }
                else
                {
                    SelectedDevice.ID = BitConverter.ToUInt32(retData, 1);
                    SelectedDevice.RORG = retData[5];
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

            // A cancel overrides any error and reports success, which leaves the outcome to the
            // completion handler's doBreak check.
            if (doBreak)
                ret.Success = true;

            return ret;
        }

        private void SendInclusion(byte rorg)
        {
            ConToPcb.Singleton.SendEnOceanInclusion(new byte[] { rorg });
        }

        private bool WaitForInclusionStatus(out byte[] retData, TimeSpan timeout, ref bool doBreak)
        {
            retData = null;
            return ConToPcb.Singleton.WaitForEvent(RecCommandsEvents.EnOceanInclusionStatus, timeout, out retData, ref doBreak);
        }
    }
}
