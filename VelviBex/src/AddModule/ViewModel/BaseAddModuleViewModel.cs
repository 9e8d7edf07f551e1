/*
 * Declares the abstract base for add-module view models. It holds the project view model, the
 * add-module view and a model reference that only derived classes can assign and that Model
 * exposes. Derived classes supply the behaviour: Init from a VEInVDProperties, moving between tabs
 * with HandleNext and HanldePrev, tab validation, adding offline and cancelling a pending request.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows;
using Divelements.SandRibbon;
using DriversLite.Model;
using WELLERO.DB;
using WELLERO.Helpers;
using WELLERO.Model;
using VelviBex.AddModule;
using VelviBex.AddModule.DataObjects;
using VelviBex.Components.HwPicker;
using VelviBex.Helper;
using VelviBex.Helper.OneVECreate;
using VelviBex.Helper.OneVERTUInterface;
using VelviBex.Helper.OneVEZWInterface;
using VelviBex.Interfaces;
using VelviBex.Logger;
using VelviBex.Model.DataObjects;
using log4net;
using LocalEditLib.Model;
using VelviBex.Model;
using VelviBex.Model.OnlineOperations.Commands;
using VelviBex.ViewModel.MainWorkArea.EventsEditor;
using VelviBex.ViewModel.MainWorkArea;
using VelviBex.AddModule.ViewModel;
using VelviBex.AddModule.Model;

namespace VelviBex.AddModule.ViewModel
{
    public abstract class BaseAddModuleViewModel
    {
        /// <summary>
        /// Values count up from protocols = 0 in declaration order, so scanning is 4.
        /// </summary>
        public enum tabs {protocols = 0, modulesForProtocol, gatewaysInProject, presets, scanning, error, devicesZWIR, registerGayewayZWIR, registerModuleZWIR, selectActionZWIR };

        protected AddModuleView addModuleView;
        protected VelviBex.ViewModel.MainWorkArea.ProjectViewModel projectViewModel;
        /// <summary>
        /// Nothing in this class assigns it, so Model returns null until a derived class sets it.
        /// </summary>
        protected BaseAddModuleModel model;
        public BaseAddModuleModel Model { get { return model; } }
        private bool startFromVeInVDValue;
        public abstract void AddOffline();
        public abstract void HandleNext();
        public abstract void HanldePrev();
        public abstract void ValidateTab();
        public abstract void CancelPendingRequest();
        public abstract void Init(VEInVDProperties v);

        /// <summary>
        /// Defaults to false, and only derived classes can change it.
        /// </summary>
        public bool startFromVeInVD { get { return startFromVeInVDValue; } protected set { startFromVeInVDValue = value; } }

        /// <summary>
        /// Both references are stored without null checks, and model is left unset.
        /// </summary>
        public BaseAddModuleViewModel(ProjectViewModel projectViewModel, AddModuleView addModuleView)
        {
            this.projectViewModel = projectViewModel;
            this.addModuleView = addModuleView;
        }

    }
}
