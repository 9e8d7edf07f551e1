/*
 * Runs a wizard-style add-module process as a state machine over the steps for choosing the
 * action, gateway and device, updating the device, and registering. HandleNext runs the handler of
 * the current state and HandlePrev the handler of the previous one; each first sets forward so the
 * subclass handler can tell the direction. SetAction handles the offline and cancel choices,
 * deferring its work until a busy BackgroundWorker completes. IncludeWork is the worker body that
 * stores the result of Include in status. FinishRegistartion marks the selected device, updates
 * its ROM and notifies mediator colleagues.
 */
using System;
using VelviBex.ViewModel.MainWorkArea;
using WELLERO.Model;
using WELLERO.Service.VirtualDevice;
using System.Windows;
using WELLERO.Service.ROMMapping;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Controls;
using WELLERO.Hardware;
using VelviBex.AddModule.ViewModel;
using VelviBex.AddModule.View;
using VelviBex.AddModule.DataObjects;

namespace VelviBex.AddModule.Model
{
    public abstract class AddModuleModel<D> : BaseAddModuleModel where D : Device, new()
    {
        /// <summary>
        /// Passed as the Value of the wait pair shown while cancelling.
        /// </summary>
        protected const int CANCELING_TIME = 5;           // wait for 5 sec. before cancel
        protected AddModuleViewModel<D> viewModel;        // the viewModel for this object
        /// <summary>
        /// True after HandleNext and false after HandlePrev, set before the handler runs.
        /// </summary>
        protected bool forward;
        protected ExecutionStatus status;
        protected D selectedDevice;    // selected device (if not selected prev selected )
        protected D previousDevice;    // previously selected device
        /// <summary>
        /// Set true by SetAction for both the offline choice and the cancel choice.
        /// </summary>
        protected bool doBreak;        // do break and do not continue
        protected BackgroundWorker worker;               // used for thread relating

        /* the states of adding module process*/
        protected enum state
        {
            /// <summary>
            /// HandleNext and HandlePrev have no case for undefined, succes or error, so neither
            /// does anything in those states.
            /// </summary>
            undefined, selectAction, selectGW, selectDevice, updateDevice, register, succes, error
        };

        // getter and setter
        protected virtual state PresentState { get; set; }
        public virtual GatewayData SelectedGateway { get; set; }
        public virtual GatewayData PreviousGateway { get; set; }
        public virtual D SelectedDevice { get { return selectedDevice; } set { selectedDevice = value; } }
        public virtual D PreviousDevice { get { return previousDevice; } set { previousDevice = value; } }

        /**************************  handlers***********************/
        protected abstract void HandleSelectAction();
        protected abstract void HandleSelectGW();
        protected abstract void HandleSelectDevice();
        protected abstract void HandleUpdateDevice();
        protected abstract void HandleRegister();
    
        public AddModuleModel(ProjectViewModel p, AddModuleViewModel<D> vm) : base(p)
        {
            viewModel = vm;
        }

        public void HandlePrev()
        {
            forward = false;
            // Going back from selectAction does nothing. From any later step, the previous step's
            // handler runs; for example, from updateDevice this runs HandleSelectDevice.
            switch (PresentState)
            {
                case state.selectAction: break;
                case state.selectGW: HandleSelectAction(); break;
                case state.selectDevice: HandleSelectGW(); break;
                case state.updateDevice: HandleSelectDevice(); break;
                case state.register: HandleUpdateDevice(); break;
            }
        }
        public void HandleNext()
        {
            forward = true;
            // Going forward reruns the handler of the current state, which may then advance it.
            switch (PresentState)
            {
                case state.selectAction: HandleSelectAction(); break;
                case state.selectGW: HandleSelectGW(); break;
                case state.selectDevice: HandleSelectDevice(); break;
                case state.updateDevice: HandleUpdateDevice(); break;
                case state.register: HandleRegister(); break;
            }

        }

        public virtual void SetAction(string p)
        {
            NameValuePair c;
            // Offline choice: the wait message is shown, then the flow restarts with the add
            // action and no selected device. If the worker is busy, the restart waits until its
            // work completes.
            if (AddModule_Res.AddOffline.Equals(p))
            {
                c = new NameValuePair() { Name = AddModule_Res.Cancelling, Value = CANCELING_TIME };
                viewModel.Wait(c);
                if (worker != null && worker.IsBusy)
                {
                    // The handler is added on each call, so repeated choices while the worker
                    // stays busy each run HandleNext once it completes.
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender1, e1) =>
                    {
                        Action = AddModuleActions.add;
                        SelectedDevice = null;
                        HandleNext();
                    });
                }
                else
                {
                    Action = AddModuleActions.add;
                    SelectedDevice = null;
                    HandleNext();
                }
                doBreak = true;
            }
            else if (AddModule_Res.Cancelling.Equals(p))
            {
                c = new NameValuePair() { Name = AddModule_Res.Cancelling, Value = CANCELING_TIME };
                viewModel.Wait(c);
                if (worker != null && worker.IsBusy)
                {
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender1, e1) =>
                    {
                        c = new NameValuePair() { Name = AddModule_Res.CanceledByUser, Value = 0 };
                        viewModel.WaitStop(c);
                    });
                }
                doBreak = true;
            }
        }

        public override VEInVDProperties VeInVD
        {
            get
            {
                // Null when no device is selected.
                if (SelectedDevice != null)
                    return SelectedDevice.veInVDProperties;
                else
                    return null;
            }
        }


        protected void FinishRegistartion(bool registered)
        {
            // Registered must run before UpdateRom, because UpdateRom may read the tag;
            // EnOceanDevice writes its id only when the tag is 1.
            SelectedDevice.Registered(registered);
            SelectedDevice.UpdateRom();
            VelviBex.Mediator.Mediator.NotifyColleagues("DragAndDropFinished", true);

        }

        protected void IncludeWork(object o, DoWorkEventArgs args)
        {
            // The worker thread takes the culture named by the "language" app setting, so text
            // produced during Include uses it.
            System.Globalization.CultureInfo _cultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture(
               System.Configuration.ConfigurationManager.AppSettings["language"]);
            System.Windows.Forms.Application.CurrentCulture = _cultureInfo;
            System.Threading.Thread.CurrentThread.CurrentCulture = _cultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = _cultureInfo;

            // RunWorkerAsync must be given a NameValuePair; any other argument type makes this
            // cast throw.
            NameValuePair c = (NameValuePair)args.Argument;

            // Kept in a field so the result can be read after the worker completes.
            status = Include(c);
        }
        protected abstract ExecutionStatus Include(NameValuePair c);

    }
}
