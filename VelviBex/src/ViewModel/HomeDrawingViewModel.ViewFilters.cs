/*
 * Controls which kinds of drawing elements are visible, and also holds an event broker the view
 * can subscribe to, a RAM cell editor flow and a hit test for mobile displays. Each toggle command
 * flips one IsShow flag and then calls UpdateViewFilters. That method clears the selection and
 * sets visibility on rooms, vector elements, connections and their sub-elements to match every
 * flag. It then fires one filter-changed event carrying the combined VisualRole mask of hidden
 * roles. ShowUserSettingsDialog asks the view, through the broker, to open an editor over cloned
 * RAM cells; accepting writes the edited values to the element, sends them to the board and
 * requests a RAM backup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using log4net;
using WELLERO.Visuals.DisplayOnly;
using ALDADEX.ConsoleHome.RamBlocks;
using VelviBex.Exceptions;
using VelviBex.Utils;
using WELLERO.VectorSubElements;
using VelviBex.Drawing;
using WELLERO.Model;
using System.Collections;
using VelviBex.Model;
using VelviBex.Utils.VectorAdapters;
using VelviBex.GlobalUserControls;
using WELLERO.Visuals.Messaging;
using VelviBex.Command;


namespace VelviBex.ViewModel
{
    public partial class HomeDrawingViewModel : ViewModelBase
    {
        /// <summary>
        /// Logger named after the declaring type, held statically and shared by all instances.
        /// </summary>
        private static readonly ILog Log =
            LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Second logger, looked up by a fixed name rather than by type.
        /// </summary>
        private static readonly ILog AppFlowLog =
          LogManager.GetLogger("CurrentAppFlowLog");

        #region Events

        public partial class EventBroker
        {
            /// <summary>
            /// Binds the broker to one view model, which every event below reports as its sender
            /// instead of the broker itself.
            /// </summary>
            public EventBroker(HomeDrawingViewModel hdvm)
            {
                this.VM = hdvm;
            }

            private HomeDrawingViewModel VM { get; set; }

            #region Pointer Capture and Release

            public event EventHandler PointerCaptureSuggested;

            /// <summary>
            /// Raises PointerCaptureSuggested with the view model as sender; when nothing is
            /// subscribed the call does nothing.
            /// </summary>
            protected void OnPointerCaptureSuggested(EventArgs ea)
            {
                if (PointerCaptureSuggested != null)
                    PointerCaptureSuggested(VM, ea);
            }

            public void SuggestPointerCapture()
            {
                OnPointerCaptureSuggested(EventArgs.Empty);
            }

            public event EventHandler PointerReleaseSuggested;

            /// <summary>
            /// Same null-guarded raise as the capture pair, used for the release suggestion.
            /// </summary>
            protected void OnPointerReleaseSuggested(EventArgs ea)
            {
                if (PointerReleaseSuggested != null)
                    PointerReleaseSuggested(VM, ea);
            }

            public void SuggestPointerRelease()
            {
                OnPointerReleaseSuggested(EventArgs.Empty);
            }

            #endregion // Pointer Capture and Release

            #region Invalidate

            public event EventHandler<SuggestedInvalidateEventArgs> InvalidateSuggested;

            /// <summary>
            /// Passes the caller's argument object through unchanged; handlers receive the view
            /// model as sender.
            /// </summary>
            protected void OnInvalidateSuggested(SuggestedInvalidateEventArgs ea)
            {

                if (InvalidateSuggested != null)
                    InvalidateSuggested(VM, ea);
            }

            public void SuggestInvalidate(SuggestedInvalidateEventArgs ea)
            {
                OnInvalidateSuggested(ea);
            }

            /// <summary>
            /// Marks the representation as added to the current floor before wrapping it, so the
            /// state change stays on the passed object even if no handler is attached. The new
            /// argument object holds just this one representation.
            /// </summary>
            public void SuggestInvalidateForAdded(IVisualRepresentation vr)
            {
                SuggestedInvalidateEventArgs singleAdd = new SuggestedInvalidateEventArgs();
                vr.VisualRepresentationState = VisualRepresentationState.AddedToCurrentFloor;
                singleAdd.AddVisualRepresentation(vr);
                SuggestInvalidate(singleAdd);
            }

            /// <summary>
            /// Same single-item pattern as the added case, but sets the Deleted state first.
            /// </summary>
            public void SuggestInvalidateForDeleted(IVisualRepresentation vr)
            {
                SuggestedInvalidateEventArgs singleDel = new SuggestedInvalidateEventArgs();
                vr.VisualRepresentationState = VisualRepresentationState.Deleted;
                singleDel.AddVisualRepresentation(vr);
                SuggestInvalidate(singleDel);
            }

            /// <summary>
            /// Each remaining helper follows the same pattern with its own state: overwrite the
            /// representation's state, wrap it alone in a fresh argument object, then raise the
            /// invalidate event.
            /// </summary>
            public void SuggestInvalidateForMoved(IVisualRepresentation vr)
            {
                SuggestedInvalidateEventArgs singleMove = new SuggestedInvalidateEventArgs();
                vr.VisualRepresentationState = VisualRepresentationState.Moved;
                singleMove.AddVisualRepresentation(vr);
                SuggestInvalidate(singleMove);
            }

            public void SuggestInvalidateForHidden(IVisualRepresentation vr)
            {
                SuggestedInvalidateEventArgs singleHide = new SuggestedInvalidateEventArgs();
                vr.VisualRepresentationState = VisualRepresentationState.Hidden;
                singleHide.AddVisualRepresentation(vr);
                SuggestInvalidate(singleHide);
            }

            public void SuggestInvalidateForShown(IVisualRepresentation vr)
            {
                SuggestedInvalidateEventArgs singleShow = new SuggestedInvalidateEventArgs();
                vr.VisualRepresentationState = VisualRepresentationState.Shown;
                singleShow.AddVisualRepresentation(vr);
                SuggestInvalidate(singleShow);
            }

            public void SuggestInvalidateForRefresh(IVisualRepresentation vr)
            {
                SuggestedInvalidateEventArgs singleRefresh = new SuggestedInvalidateEventArgs();
                vr.VisualRepresentationState = VisualRepresentationState.Refresh;
                singleRefresh.AddVisualRepresentation(vr);
                SuggestInvalidate(singleRefresh);
            }

            #endregion // Invalidate

            #region Clear

            public event EventHandler ClearSuggested;

            /// <summary>
            /// Clear request, raised with empty arguments and the view model as sender.
            /// </summary>
            protected void OnClearSuggested(EventArgs ea)
            {
                if (ClearSuggested != null)
                    ClearSuggested(VM, ea);
            }

            public void SuggestClear()
            {
                OnClearSuggested(EventArgs.Empty);
            }

            #endregion // Clear

            #region Cursor Change

            public event EventHandler<SuggestedCursorEventArgs> CursorChangeSuggested;

            protected void OnCursorChangeSuggested(SuggestedCursorEventArgs ea)
            {
                if (CursorChangeSuggested != null)
                    CursorChangeSuggested(VM, ea);
            }

            /// <summary>
            /// Wraps the requested cursor in a new argument object; a null cursor is passed on as
            /// it is.
            /// </summary>
            public void SuggestCursorChange(Cursor suggestedCursor)
            {
                OnCursorChangeSuggested(new SuggestedCursorEventArgs()
                    { SuggestedCursor = suggestedCursor });
            }

            #endregion // Cursor Change
        }
       
        #endregion // Events

        #region User Restart Command

        /// <summary>
        /// Resets every view flag to the user preset: rooms, RF units, displays and shapes on;
        /// connections, drivers and project-specific sub-elements off. Setters that keep a value
        /// raise no notification, but UpdateViewFilters still re-applies every category, so
        /// visibility is rebuilt even when the flags were already in this state.
        /// </summary>
        private void ViewUserCommand_Executed()
        {
            this.IsShowRooms = true;
            this.IsShowRFUnits = true;
            this.IsShowConnections = false;
            this.IsShowDisplays = true;
            this.IsShowShapes = true;
            this.IsShowDrivers = false;
            this.IsShowProjectSpecificVSE = false;

            // Runs only after all seven flags are assigned, since it reads each of them once.
            UpdateViewFilters();

          
            // set full opacity for user view
            this.Events.FireVisualsOpacityChangeRequest(VisualRole.Room, 1);
        }

        #endregion // User Restart Command

        #region View Show/Hide Rooms Commands

        /// <summary>
        /// Created on first access and cached in its field, so every binding gets the same command
        /// instance. Every toggle command below uses the same lazy pattern.
        /// </summary>
        public ICommand ViewRoomsToggleCommand
        {
            get
            {
                if (fViewRoomsToggleCommand == null)
                {
                    fViewRoomsToggleCommand = new RelayCommand(() => ViewRoomsToggleCommand_Executed());
                }
                return fViewRoomsToggleCommand;
            }
        }
        /// <summary>
        /// Flips the flag and then re-applies every filter, not just rooms, which also clears the
        /// current selection.
        /// </summary>
        private void ViewRoomsToggleCommand_Executed()
        {
           
                this.IsShowRooms = !this.IsShowRooms;
                UpdateViewFilters();
                                 
        }

        public ICommand ViewRFUnitsToggleCommand
        {
            get
            {
                if (fViewRFUnitsToggleCommand == null)
                {
                    fViewRFUnitsToggleCommand = new RelayCommand(() => ViewRFUnitsToggleCommand_Executed());
                }
                return fViewRFUnitsToggleCommand;
            }
        }

        /// <summary>
        /// Same flip-and-reapply sequence as the rooms toggle, for RF units.
        /// </summary>
        private void ViewRFUnitsToggleCommand_Executed()
        {
           
            this.IsShowRFUnits = !this.IsShowRFUnits;
            UpdateViewFilters();
            
        }

        public ICommand ViewDriversToggleCommand
        {
            get
            {
                if (fViewDriversToggleCommand == null)
                {
                    fViewDriversToggleCommand = new RelayCommand(() => ViewDriversToggleCommand_Executed());
                }
                return fViewDriversToggleCommand;
            }
        }
        private void ViewDriversToggleCommand_Executed()
        {

            this.IsShowDrivers = !this.IsShowDrivers;
            UpdateViewFilters();
            
        }

        public ICommand ViewConnectionsToggleCommand
        {
            get
            {
                if (fViewConnectionsToggleCommand == null)
                {
                    fViewConnectionsToggleCommand = new RelayCommand(() => ViewConnectionsToggleCommand_Executed());
                }
                return fViewConnectionsToggleCommand;
            }
        }
        /// <summary>
        /// Turning connections off hides both the connection objects and the input and output
        /// sub-elements of every element.
        /// </summary>
        private void ViewConnectionsToggleCommand_Executed()
        {
           
            this.IsShowConnections = !this.IsShowConnections;
            UpdateViewFilters();
                      
        }

        public ICommand ViewShapesToggleCommand
        {
            get
            {
                if (fViewShapesToggleCommand == null)
                {
                    fViewShapesToggleCommand = new RelayCommand(() => ViewShapesToggleCommand_Executed());
                }
                return fViewShapesToggleCommand;
            }
        }
        private void ViewShapesToggleCommand_Executed()
        {
            this.IsShowShapes = !this.IsShowShapes;
            UpdateViewFilters();
            
        }


        public ICommand ViewDisplaysToggleCommand
        {
            get
            {
                if (fViewDisplaysToggleCommand == null)
                {
                    fViewDisplaysToggleCommand = new RelayCommand(() => ViewDisplaysToggleCommand_Executed());
                }
                return fViewDisplaysToggleCommand;
            }
        }
        private void ViewDisplaysToggleCommand_Executed()
        {
           
            this.IsShowDisplays = !this.IsShowDisplays;
            UpdateViewFilters();
                        
        }

        #endregion // View Show/Hide Rooms Commands


        #region View Filters

        /// <summary>
        /// Setting this only raises a change notification when the value differs; it does not
        /// change any visibility by itself.
        /// </summary>
        public bool IsShowRooms
        {
            get
            {
                return fIsShowRooms;
            }
            set
            {
                if (fIsShowRooms == value) return;
              
                fIsShowRooms = value;
                
                OnPropertyChanged(IsShowRoomsPropertyName);
            }
        }

        public bool IsShowRFUnits
        {
            get
            {
                return fIsShowRFUnits;
            }
            set
            {
                if (fIsShowRFUnits == value) return;
               
                fIsShowRFUnits = value;
               
                OnPropertyChanged(IsShowRFUnitsPropertyName);
            }
        }

        public bool IsShowDrivers
        {
            get
            {
                return fIsShowDrivers;
            }
            set
            {
                if (fIsShowDrivers == value) return;
               
                fIsShowDrivers = value;
               
                OnPropertyChanged(IsShowDriversPropertyName);
            }
        }

        public bool IsShowConnections
        {
            get
            {
                return fIsShowConnections;
            }
            set
            {
                if (fIsShowConnections == value) return;
              
                fIsShowConnections = value;
                
                OnPropertyChanged(IsShowConnectionsPropertyName);
            }
        }

        public bool IsShowShapes
        {
            get
            {
                return fIsShowShapes;
            }
            set
            {
                if (fIsShowShapes == value) return;
               
                fIsShowShapes = value;
               
                OnPropertyChanged(IsShowShapesPropertyName);
            }
        }

        public bool IsShowDisplays
        {
            get
            {
                return fIsShowDisplays;
            }
            set
            {
                if (fIsShowDisplays == value) return;
                
                fIsShowDisplays = value;
               
                OnPropertyChanged(IsShowDisplaysPropertyName);
            }
        }

        /// <summary>
        /// Same guarded setter as the other flags, but it notifies with a literal property name
        /// instead of a name constant.
        /// </summary>
        public bool IsShowProjectSpecificVSE
        {
            get
            {
                return fIsShowProjectSpecificVSE;
            }
            set
            {
                if (fIsShowProjectSpecificVSE == value)
                    return;

                fIsShowProjectSpecificVSE = value;

                OnPropertyChanged("IsShowProjectSpecificVSE");
            }
        }

        #endregion // View Filters

        #region View Filter State Switcher
        

        /// <summary>
        /// Rebuilds visibility from all seven flags in a fixed order, then publishes one combined
        /// mask. Each hidden category ORs its role into the mask, so with rooms and connections
        /// hidden the mask becomes HighestLevel | Room | Connection. Selection is cleared at the
        /// start of every call, whatever the flags are.
        /// </summary>
        private void UpdateViewFilters()
        {
            UnselectAllObjects();
            var filter = VisualRole.HighestLevel; // in effect, we hide nothing by default
            // Rooms and classifications
            if (!this.IsShowRooms)
            {
                filter |= VisualRole.Room;                
                this.HideRooms();
            }
            else
            {
              
                this.ShowRooms();
            }
            // Named shapes
            if (IsShowShapes == false)
            {
                // Shapes, displays, drivers and RF units all go through ShowHideByFilterCategory,
                // which also writes the visibility of each matching element's connection targets.
                // A target reached from elements of two categories therefore ends with the value
                // of the later pass in this order.
                filter |= VisualRole.VectorElementShape;
                HideShapes();
            }
            else
            {
                ShowShapes();
            }
            // Displays that can use memory cells from other objects
            if (!IsShowDisplays)
            {
                filter |= VisualRole.VectorElementDisplay;
                HideDisplays();
            }
            else
            {
                ShowDisplays();
            }
            // Simple memory cell source objects (No filters, no actions)
            if (!IsShowDrivers)
            {
                filter |= VisualRole.VectorElementDriver;
                HideDrivers();
            }
            else
            {
                ShowDrivers();
            }
            // Memory cell consumer, and its derivatives like effectors and repeaters and switches.
            if (!IsShowRFUnits)
            {
                filter |= VisualRole.VectorElementRFUnit;
                HideRFUnits();
            }
            else
            {
                ShowRFUnits();
            }
            // Elements representing inputs and outputs for other elements
            if (!IsShowConnections)
            {
                // One role bit covers two actions: hiding the connection objects and hiding every
                // element's input and output sub-elements.
                filter |= VisualRole.Connection;
                HideInputAndOutputVSEs();
                HideConnections();
            }
            else
            {
                ShowInputAndOutputVSEs();
                ShowConnections();
            }
            if (!IsShowProjectSpecificVSE)
            {
                // This pass only changes a per-element flag on each element; it does not set
                // Visible.
                filter |= VisualRole.ProjectViewSpecificVSE;
                HideProjectSpecificVSEs();
            }
            else
            {
                ShowProjectSpecificVSEs();
            }            

            // Fired exactly once, after all model visibility has been set, whether or not anything
            // changed.
            this.Events.FireVisualsFilterChanged(filter);
        }

        /// <summary>
        /// Walks every floor, not only the current one, setting each room's Visible flag.
        /// </summary>
        private void HideRooms()
        {
            foreach (var flvm in Floors)
            {
                foreach (Room room in flvm.FloorModel.Rooms)
                {
                    room.Visible = false;
                }
            }
        }

        private void ShowRooms()
        {
            foreach (var flvm in Floors)
            {
                foreach (Room room in flvm.FloorModel.Rooms)
                {
                    room.Visible = true;
                }
            }
        }

        /// <summary>
        /// Hides every connection of every source in the correlation map; an empty map leaves
        /// nothing to do.
        /// </summary>
        private void HideConnections()
        {
            foreach(var item in Correlations.Connections)
            {
                foreach (var con in item.Value.AllConnections)
                {
                    con.Visible = false;
                }

            }
        }

        private void ShowConnections()
        {
            foreach (var item in Correlations.Connections)
            {
                foreach (var con in item.Value.AllConnections)
                {
                    con.Visible = true;
                }
            }
        }

        /// <summary>
        /// Thin wrapper that passes one filter category and a visibility value to the shared scan,
        /// as do the other category hide and show methods.
        /// </summary>
        private void HideRFUnits()
        {
            ShowHideByFilterCategory(VEFilterCategory.RFUnits, false);
        }

        private void HideShapes()
        {
            ShowHideByFilterCategory(VEFilterCategory.Shapes, false);


        }

        private void HideDisplays()
        {
            ShowHideByFilterCategory(VEFilterCategory.Displays, false);

           

        }
        private void HideDrivers()
        {
            ShowHideByFilterCategory(VEFilterCategory.Drivers, false);

           

        }

        private void ShowRFUnits()
        {
            ShowHideByFilterCategory(VEFilterCategory.RFUnits, true);
        }

        private void ShowShapes()
        {
            ShowHideByFilterCategory(VEFilterCategory.Shapes, true);
        }


        private void ShowDisplays()
        {
            ShowHideByFilterCategory(VEFilterCategory.Displays, true);
        }
        private void ShowDrivers()
        {
            ShowHideByFilterCategory(VEFilterCategory.Drivers, true);
        }

        /// <summary>
        /// Scans every vector element and sets Visible on those whose category matches. Elements
        /// with no entry in the connection map stop there. For the rest, the target of each of
        /// their connections gets the same value. For example, hiding a driver with object id 7 and
        /// two connections hides the driver and both targets.
        /// </summary>
        private void ShowHideByFilterCategory(VEFilterCategory filterCategory, bool show)
        {
            foreach (VEInVDProperties ve in AllVectorElements)
            {
                if (ve.VE.FilterCategory == filterCategory)
                {
                    ve.Visible = show;

                    // The object id is the key into the connection map.
                    int id = ve.StandardROMObjectProperties.ObjectId;

                    if (!Correlations.Connections.ContainsKey(id))
                        continue;

                    // apply the same visibility to its consumers
                    foreach (MemCellsConnection con in Correlations.Connections[id].AllConnections)
                    {
                        con.GetTarget().Visible = show;
                    }
                }
            }
        }

        /// <summary>
        /// Applies to every element regardless of category, for both input and output sub-elements.
        /// </summary>
        private void HideInputAndOutputVSEs()
        {
            foreach (VEInVDProperties ve in AllVectorElements)
            {
                ve.VE.AreInputVSEsVisible = false;
                ve.VE.AreOutputVSEsVisible = false;
            }
        }

        private void ShowInputAndOutputVSEs()
        {
            foreach (VEInVDProperties ve in AllVectorElements)
            {
                ve.VE.AreInputVSEsVisible = true;
                ve.VE.AreOutputVSEsVisible = true;
            }
        }

        /// <summary>
        /// Sets the on-user-view flag of every element to true; ShowProjectSpecificVSEs sets it to
        /// false.
        /// </summary>
        private void HideProjectSpecificVSEs()
        {
            foreach (VEInVDProperties ve in AllVectorElements)
            {
                ve.VE.AreVSEsOnUserView = true;
            }
        }

        private void ShowProjectSpecificVSEs()
        {
            foreach (VEInVDProperties ve in AllVectorElements)
            {
                ve.VE.AreVSEsOnUserView = false;
            }
        }

        #endregion // View Filter State Switcher

        /// <summary>
        /// Collects only RAM cells that have a value editor and hands the editor the results of
        /// Clone, not the element's own cell objects. The list is exposed read-only and the element
        /// travels in the arguments. The accept command routes back to
        /// MemCellsEditorAcceptCommandExecuted. An element with no editable cells still raises the
        /// request, with an empty collection.
        /// </summary>
        public void ShowUserSettingsDialog(VEInVDProperties ve)
        {
            var args = new EventBroker.SuggestedMemCellsEditorWindowEventArgs();
            List<MEMCellData> monitor = new List<MEMCellData>();

            args.CellType = MemCellType.RAM;
            foreach (MEMCellData cell in ve.VE.RAMCells)
            {
                if (cell.MemCellValueEditor != MemCellValueEditorTypes.None)
                    monitor.Add((MEMCellData)cell.Clone());
            }

            args.MemCells = new ReadOnlyCollection<MEMCellData>(monitor);
            var command = new RelayCommand<EventBroker.SuggestedMemCellsEditorWindowEventArgs>(MemCellsEditorAcceptCommandExecuted);
            args.AcceptCommand = command;
            args.VE = ve;
            Events.SuggestMemCellsEditorWindow(args);


        }

        /// <summary>
        /// Only RAM cell edits are handled; any other cell type falls through the switch and
        /// nothing is written.
        /// </summary>
        private void MemCellsEditorAcceptCommandExecuted(EventBroker.SuggestedMemCellsEditorWindowEventArgs param)
        {
            MemCellType cellType = param.CellType;
            switch (cellType)
            {
                case MemCellType.RAM:
                    ManuallyUpdateRamCells(param.MemCells, Correlations, param.VE);
                    break;
            }
        }

        /// <summary>
        /// Runs the whole write inside a RAM update guard, which the using block disposes even if a
        /// step throws. The index table is built once and shared by block creation and the
        /// held-vector update, so both map cells the same way. The steps are: write edited values
        /// into the element, build write blocks, flatten them to bytes, wait, send, update the held
        /// RAM vector, request a backup.
        /// </summary>
        private void ManuallyUpdateRamCells(IEnumerable<MEMCellData> cells, 
            CorrelationsManager correlations, VEInVDProperties ve )
        {
            using(var ramOp = ConToPcb.Singleton.RamQuery.ProtectAgainstConcurrentRamUpdate("HomeDrawingViewModel.ManuallyUpdateRamCells"))
            {
                int[] ramVectorInMapIDSubVectorIndexMultiDimensionalArray = correlations.GenerateRAMIndexTable();

                RamOperationsHelper.UpdateVERamCellValues(cells, ve);

                RamWriteBlockData[] ramWriteBlocks =
                    RamOperationsHelper.CreateRamWriteBlocksForVE(cells, ve, correlations,
                        ramVectorInMapIDSubVectorIndexMultiDimensionalArray);


                byte[] ramWriteBytes = RamOperationsHelper.RamWriteBlocksToRamWriteBytes(ramWriteBlocks);

               

                // Blocks the calling thread for one second while the guard is still held.
                Thread.Sleep(1000);
                ConToPcb.Singleton.SendWriteRamMultiAddress(ramWriteBytes);

                RamOperationsHelper.UpdateCurrentlyHoldRamVectorWithVECells(ve, correlations,
                    ramVectorInMapIDSubVectorIndexMultiDimensionalArray,
                    ConToPcb.Singleton.RamQuery);

                // The backup is requested only after the locally held RAM vector has been updated.
                ConToPcb.Singleton.SendSaveRAMbackup();
            }
        }

        /// <summary>
        /// Re-points connections whose source sub-element is hidden in the element's current preset
        /// to another visible sub-element of the same kind. Elements without an entry in the
        /// connection map are left unchanged.
        /// </summary>
        public void UpdateConnectionsForTheSameCellVSEs(VEInVDProperties veinvd)
        {
            int id = veinvd.StandardROMObjectProperties.ObjectId;

            if (Correlations.Connections.ContainsKey(id) == false)
                return;
         
            Preset preset = veinvd.VE.GetCurrentPreset();
            ConnectionDescriptor cd = Correlations.Connections[id];

            // handle source VSE, if current one is not visible
            foreach (MemCellsConnection item in cd.InputToOutputConnections)
            {
                // Connections whose current source is visible are left alone.
                if (preset.GetChangeFor(item.SourceVSEName).IsVisible)
                    continue;

                foreach (VSEInVEProperties vse in veinvd.VE.VectorSubElements)
                {
                    if (vse.Type != VectorSubElementType.Input)
                        continue;

                    if (vse.Name == item.SourceVSEName)
                        continue;

                    if (!preset.GetChangeFor(vse.Name).IsVisible)
                        continue;

                    // A candidate with no cell id passes this check; one bound to a different cell
                    // than the connection's source cell is skipped.
                    if (vse.MemCellId.HasValue && vse.MemCellId.Value != item.SourceMemCellId)
                        continue;

                    // The loop does not stop at the first match, so each qualifying sub-element
                    // overwrites the source and target names and the last one in enumeration order
                    // wins. With hidden source A and visible inputs B and C on the same cell, the
                    // result is C.
                    item.SourceVSEName = vse.Name;
                    item.GetTarget().TargetVSEName = vse.Name;
                }
            }

            // Same search, restricted to output sub-elements; the target's name is also set to the
            // chosen output name.
            foreach (MemCellsConnection item in cd.OutputToInputConnections)
            {
                if (preset.GetChangeFor(item.SourceVSEName).IsVisible)
                    continue;

                foreach (VSEInVEProperties vse in veinvd.VE.VectorSubElements)
                {
                    if (vse.Type != VectorSubElementType.Output)
                        continue;

                    if (vse.Name == item.SourceVSEName)
                        continue;

                    if (!preset.GetChangeFor(vse.Name).IsVisible)
                        continue;

                    if (vse.MemCellId.HasValue && vse.MemCellId.Value != item.SourceMemCellId)
                        continue;

                    item.SourceVSEName = vse.Name;
                    item.GetTarget().TargetVSEName = vse.Name;
                }
            }
        }


        #region Detection of various elements under mouse pointer

        /// <summary>
        /// Hit-tests mobile displays on the current floor in enumeration order and returns the
        /// first whose bounding rectangle contains the point. cellId is the index of the first cell
        /// rectangle containing the point, or -1 when the point is inside the display but on no
        /// cell; the method still returns true then. For example, with cells [r0, r1] and the point
        /// only inside r1, cellId is 1. When no display contains the point it returns false, with
        /// null and -1.
        /// </summary>
        public bool SelectMobileDisplayUnderPoint(Point point, out MobileDisplayProperties mobileDisplay, out int cellId)
        {
            cellId = -1;
            mobileDisplay = null;

            foreach(MobileDisplayProperties mdp in GetAllMobileDisplayPropertiesOnCurrentFloor())
            {
                if(((SpecialVEProperties)mdp).BoundingRect.Contains(point))
                {
                    mobileDisplay = mdp;

                    List<Rect> rects = mdp.CellRectangles;
                    for(int i = 0; i < rects.Count; i++)
                    {
                        if(rects[i].Contains(point))
                        {
                            cellId = i;
                            return true;
                        }
                    }

                    return true;
                }
            }

            return false;
        }
        #endregion // Detection of various elements under mouse pointer
    }
}
