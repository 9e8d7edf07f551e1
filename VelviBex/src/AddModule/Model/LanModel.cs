/*
 * Lets the add-module wizard place BACnet or Modbus devices without involving the board. The model
 * starts and stays in add mode, and PresentState moves from selecting a profile to the update step
 * once SelectedDevice is set. The update step finishes the registration, and Include succeeds
 * without sending anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELLERO.Helpers;
using WELLERO.Model;
using VelviBex.AddModule.DataObjects;
using VelviBex.ViewModel.MainWorkArea;
using VelviBex.Model;
using VelviBex.ViewModel;
using VelviBex.AddModule.ViewModel;
using VelviBex.AddModule.View;

namespace VelviBex.AddModule.Model
{
    class LanModel : AddModuleModel<Device>
    {
        public const Int32 REGISTERING_TIME = 240;
                    
        public LanModel(ProjectViewModel projectViewModel, LanViewModel lvm)
            : base(projectViewModel, lvm)
        {
            // LAN devices are only picked from the list, and no handler here changes this action.
            this.Action = AddModuleActions.add;
        }


        protected override state PresentState
        {
            get
            {
                // Setting SelectedDevice in SelectDevice is what moves the wizard on, since the
                // next read of the state gives updateDevice.
                if (SelectedDevice != null)
                    return state.updateDevice;
                
                return state.selectDevice;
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
            SelectDevice();
        }

        protected override void HandleUpdateDevice()
        {            
            FinishRegistartion(true);
            return;
        }

        /// <summary>
        /// There is no register step; it only clears the selection and advances.
        /// </summary>
        protected override void HandleRegister()
        {
            Continue();
            return;
        }

        /// <summary>
        /// LAN devices are never taught in through the board, so there is nothing to send.
        /// </summary>
        protected override ExecutionStatus Include(NameValuePair c)
        {
            return new ExecutionStatus { Success = true };
        }

        private void Continue()
        {
            SelectedDevice = null;
            HandleNext();
        }

        private void SelectDevice()
        {
            List<Device> selectedDevices = GetList();
            if (selectedDevices == null || selectedDevices.Count == 0)
            {                
                viewModel.SetError(AddModule_Res.ErrorNoDevicesFound);
                return;
            }
            
            // A single profile is taken without the view and without HandleNext, and the direction
            // is not checked.
            if (selectedDevices.Count == 1)
            {
                SelectedDevice = selectedDevices[0];
                return;
            }

            int index = -1;
            // Preselects PreviousDevice by Equals, or passes -1 when it is absent.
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
        /// Collects BACnet elements first and Modbus elements second, with no gateway filter, then
        /// sorts by class. OrderBy is stable, so for an equal class BACnet entries stay ahead of
        /// Modbus.
        /// </summary>
        private List<Device> GetList()
        {
            List<Device> selectedDevices = new List<Device>();

            int protValue = MemCellHelper.GetProtocolValue(VEProtocol.BACnet);
            List<OneVEInPickerViewModel> veList = OneVEInPickerViewModelFactory.GetVMListForProtocol(projectViewModel.VEPickerViewModel.AddModuleVEs, protValue);
            foreach (OneVEInPickerViewModel item in veList)
            {
                Device BACnetDevice = new Device();
                BACnetDevice.VeInVDFromCloneVE(item.VEProperties);
                selectedDevices.Add(BACnetDevice);
            }

            protValue = MemCellHelper.GetProtocolValue(VEProtocol.Modbus);
            veList = OneVEInPickerViewModelFactory.GetVMListForProtocol(projectViewModel.VEPickerViewModel.AddModuleVEs, protValue);
            foreach (OneVEInPickerViewModel item in veList)
            {
                Device Device = new Device();
                Device.VeInVDFromCloneVE(item.VEProperties);
                selectedDevices.Add(Device);
            }

            List<Device> list = selectedDevices.OrderBy(a => a.veInVDProperties.StandardROMObjectProperties.Class).ToList();
            return list;
        }
    }
}
