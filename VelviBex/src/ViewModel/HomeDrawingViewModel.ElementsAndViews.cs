/*
 * Handles the drawing editor's object life cycle. It selects the mobile deleter tool, shows
 * context menus and forwards key presses to the active edit tool. It creates and removes vector
 * elements, rooms, floors, memory cell displays, user settings and description displays, mobile
 * grids and their connections. All of this is kept consistent through the shared Correlations
 * registry. Creators register an object id and then announce the new visual through Events.
 * Removers first mark visuals as Deleted and suggest an invalidate, and only then unregister ids
 * and clear the objects. Floor removal cascades into room and vector element removal, and room
 * removal cascades into vector element removal. The view commands set the show flags, reapply the
 * filters and change visual opacity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VelviBex.Command;
using VelviBex.Model;
using VelviBex.Model.Events.Load;
using VelviBex.Model.ObjectIdGenerators;
using VelviBex.UIHelpers;
using VelviBex.Utils;
using VelviBex.ViewModel.Dialogs;
using VelviBex.ViewModel.Tools;
using WELLERO;
using WELLERO.Model;
using VelviBex.Properties;
using VelviBex.Mediator;
using VelviBex.Model.Undo;
using VelviBex.Model.Undo.ObjectDescriptors;
using Utils;
using WELLERO.VectorElements;
using WELLERO.VectorSubElements;
using WELLERO.Visuals.DisplayOnly;

namespace VelviBex.ViewModel
{
    public partial class HomeDrawingViewModel: ViewModelBase
    {
        // re mobile deleter
        private void SelectToolMobileDeleter(OptionCommandViewModel<EditToolTypes> param)
        {
            // Selection and every tool option are cleared before param is marked, so param is the
            // only one of the options reset by DeselectAllTools that ends up selected.
            UnselectAllObjects();
            DeselectAllTools();
            param.IsSelected = true;
            SelectedEditTool = new EditToolMobileDeleter();
        }

        /// <summary>
        /// Resets IsSelected on all nine tool option view models. A tool option not listed here
        /// keeps its flag when another tool is chosen, so two options could appear selected at
        /// once.
        /// </summary>
        private void DeselectAllTools()
        {
            EditToolPointerOCVM.IsSelected = false;
            EditToolPointerForRemoteControlOCVM.IsSelected = false;
            EditToolRoomCreatorOCVM.IsSelected = false;
            EditToolRoomEditerOCVM.IsSelected = false;
            AdjustSchematicImageOCVM.IsSelected = false; // Adjust schematic
            EditToolRoomDeleterOCVM.IsSelected = false;
            EditToolMobileCreatorOCVM.IsSelected = false;
            EditToolMobileEditorOCVM.IsSelected = false;
            EditToolMobileDeleterOCVM.IsSelected = false;
        }

        //
        // Events from Model to ViewModel
        //

        private EventBroker fEvents;

        /// <summary>
        /// The broker is created on first access with this view model as its owner, and every later
        /// access returns that same instance.
        /// </summary>
        public EventBroker Events
        {
            get
            {
                if (fEvents == null)
                    fEvents = new EventBroker(this);
                return fEvents;
            }
        }
        //
        // DTP translation matrix
        //

        //
        // Display Transform Projection
        //
        private DisplayTransformProjection fDTP;

        public DisplayTransformProjection DTP
        {
            get { return fDTP; }
            set
            {
                // A reference comparison means assigning the same projection again raises no
                // notification.
                if (fDTP == value) return;
                fDTP = value;
                OnPropertyChanged("DTP");
            }
        }

        /// <summary>
        /// Reacts to changes inside the current projection, where the DTP reference itself stays
        /// the same. Re-raising "DTP" makes bindings read it again, and the invalidate is suggested
        /// with null instead of a list of changed visuals.
        /// </summary>
        private void DTP_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("DTP");
            Events.SuggestInvalidate(null);
        }

        public void DoContextMenu(Point point)
        {
            // The context menu is requested only when InitializeCommands reports true for this
            // point.
            if(ContextMenuViewModel.InitializeCommands(point))
                Events.SuggestContextMenu();
        }

        public void DoContextMenu(IDictionary<ContextMenuCommandType, IList<ViewModelBase>> commands)
        {
            // An empty dictionary leaves the context menu view model untouched and raises no menu
            // request.
            if (commands.Count > 0)
            {
                ContextMenuViewModel.Initialize(commands);
                Events.SuggestContextMenu();
            }
        }

        IContextMenuViewModel fContextMenuViewModel;
        public IContextMenuViewModel ContextMenuViewModel
        {
            get { return fContextMenuViewModel; }
            private set { fContextMenuViewModel = value; }
        }

        /// <summary>
        /// Keys are dropped when no edit tool is active. The current mouse position is obtained
        /// from the work area through an event query and converted with the inverse real scale of
        /// DTP. The tool therefore receives the key together with a position in drawing coordinates
        /// rather than the raw work area position.
        /// </summary>
        internal void ProcessKey(Key key)
        {
            if (SelectedEditTool != null)
            {
                EventBroker.QueryWorkAreaMousePositionEventArgs args =
                    new EventBroker.QueryWorkAreaMousePositionEventArgs();
                Events.DoQueryWorkAreaMousePosition(args);
                Point pt = DTP.TransformByRealInversedScale(args.MousePos);
                SelectedEditTool.KeyDown(this, key, pt);
            }
        }

        bool fIsOnRemoteControl;
        public bool IsOnRemoteControl
        {
            get { return fIsOnRemoteControl; }
            private set { fIsOnRemoteControl = value; }
        }

        /// <summary>
        /// Does nothing for an element without an entry in Correlations.Connections. Otherwise
        /// every input-to-output and output-to-input connection of the element is marked Moved and
        /// sent in a single invalidate batch. Matching connections held by other descriptors,
        /// meaning those with the same VisualRepresentationId, are collected on the way. After the
        /// invalidate, each match receives the moved connection's SourceStepsIconRect as its
        /// TargetStepsIconRect.
        /// </summary>
        internal void RedrawAllConnectionsFor(VEInVDProperties vectorElement)
        {
            if (Correlations.Connections.ContainsKey(vectorElement.StandardROMObjectProperties.ObjectId))
            {
                ConnectionDescriptor currentlyEdited =
                    Correlations.Connections[vectorElement.StandardROMObjectProperties.ObjectId];

                EventBroker.SuggestedInvalidateEventArgs args =
                new EventBroker.SuggestedInvalidateEventArgs();

                // Maps a moved connection (key) to its counterpart found in another descriptor
                // (value).
                Dictionary<MemCellsConnection, MemCellsConnection> dictOfMovedCellsToCorrespondingCells
                    = new Dictionary<MemCellsConnection, MemCellsConnection>();

                MemCellsConnection connection;
                foreach (MemCellsConnection memCellsConnection in currentlyEdited.InputToOutputConnections)
                {
                    connection = memCellsConnection;
                    connection.VisualRepresentationState = VisualRepresentationState.Moved;
                    args.AddVisualRepresentation(connection);
                    // Input-to-output connections are passed with inputs false, so counterparts
                    // are searched in other descriptors' OutputToInputConnections. The second loop
                    // does the reverse.
                    UpdateCellsOnDifferentFloors(dictOfMovedCellsToCorrespondingCells, currentlyEdited, connection, false);
                }
                foreach (MemCellsConnection memCellsConnection in currentlyEdited.OutputToInputConnections)
                {
                    connection = memCellsConnection;
                    connection.VisualRepresentationState = VisualRepresentationState.Moved;
                    args.AddVisualRepresentation(connection);
                    UpdateCellsOnDifferentFloors(dictOfMovedCellsToCorrespondingCells, currentlyEdited, connection, true);
                }

                Events.SuggestInvalidate(args);

                //Update cells on different Floors
                foreach (var updatedCell in dictOfMovedCellsToCorrespondingCells)
                {
                    // The rectangle copy happens only after the invalidate has been suggested for
                    // the moved connections.
                    updatedCell.Value.TargetStepsIconRect = updatedCell.Key.SourceStepsIconRect;
                }
            }
        }

        /// <summary>
        /// After the connections, attached special elements are marked Moved and invalidated as a
        /// second batch. That batch is sent only when it actually holds changes.
        /// </summary>
        internal void RedrawAllConnectionsAndSpecialVesFor(VEInVDProperties vectorElement)
        {
            RedrawAllConnectionsFor(vectorElement);
            var args = new EventBroker.SuggestedInvalidateEventArgs();
            foreach (var specialVe in vectorElement.AllAttachedSpecialVEProperties)
            {
                specialVe.VisualRepresentationState = VisualRepresentationState.Moved;
                args.AddVisualRepresentation(specialVe);
            }
            if (args.Changes != null && args.Changes.Count > 0)
                Events.SuggestInvalidate(args);
        }

        /// <summary>
        /// Scans every descriptor in Correlations.Connections except movedCD, compared by
        /// reference. With inputs true it searches InputToOutputConnections, otherwise
        /// OutputToInputConnections, for a connection with movedMemCell's VisualRepresentationId.
        /// Each hit is stored under movedMemCell as the key. Dictionary.Add rejects a duplicate
        /// key, so a second hit for the same moved connection throws ArgumentException.
        /// </summary>
        private void UpdateCellsOnDifferentFloors(IDictionary<MemCellsConnection, MemCellsConnection> cellsToUpdate,
            ConnectionDescriptor movedCD,
            MemCellsConnection movedMemCell, 
            bool inputs)
        {
            foreach (ConnectionDescriptor cd in Correlations.Connections.Values)
            {
                if(ReferenceEquals(cd, movedCD))
                {
                    continue;
                } else
                if (inputs)
                {
                    foreach (var cell in cd.InputToOutputConnections)
                    {
                        if (cell.VisualRepresentationId == movedMemCell.VisualRepresentationId)
                        {
                            cellsToUpdate.Add(movedMemCell, cell);
                        }
                    }
                }
                else
                {
                    foreach (var cell in cd.OutputToInputConnections)
                    {
                        if (cell.VisualRepresentationId == movedMemCell.VisualRepresentationId)
                        {
                            cellsToUpdate.Add(movedMemCell, cell);
                        }
                    }
                }
            }
        }

        internal void CreateMemCellInVEProperties(int veID, MemCellType memCellType, int cellId)
        {
            // The id must be registered and refer to a VEInVDProperties. Otherwise the dictionary
            // lookup or the cast throws before anything is created.
            VEInVDProperties ve = (VEInVDProperties) Correlations.IdsToReferences[veID];
            // The display is placed 200 units below the element's bottom edge and 200 units left
            // of its left edge. For example, Left 1000 and Bottom 500 give x 800 and y 700.
            short y = (short) (ve.FixedBoundingRect.Bottom + 200);
            short x = (short) (ve.FixedBoundingRect.Left - 200);
            MEMCellData cellData = null;
            // Any memCellType other than RAM or ROM leaves cellData null and still builds the
            // display object.
            switch (memCellType)
            {
                case MemCellType.RAM:
                    cellData = ve.VE.GetRAMCell(cellId);
                    break;
                case MemCellType.ROM:
                    cellData = ve.VE.GetROMCell(cellId);
                    break;
            }
            
            MemCellInVEProperties memCellInVEProps = new MemCellInVEProperties(ve, cellData, memCellType,
                 12, 8, 24) { StandardROMObjectProperties = { Class = (int)SPECNames.SPEC_OBJECT_TYPE.PropertyMemCell } };
            // When no free id is available, the display is cleared and an error message is sent.
            // Nothing is then attached to the element. Exceptions of any other type are not caught
            // here.
            try
            {
                Correlations.RegisterAndAssignObjectId(memCellInVEProps);
                ve.AddMemCellInVEProperties(memCellInVEProps);
                // Z order 10 is shared by all three attached display kinds created in this class;
                // mobile grids use 8.
                memCellInVEProps.DisplayZOrderPriority = 10;
                memCellInVEProps.StandardROMObjectProperties.PosY = y;
                memCellInVEProps.StandardROMObjectProperties.PosX = x;
                // The graphics come from the DisplayRamCellValueSpecialVE template via
                // CloneAsVEProperties.
                memCellInVEProps.Graphics = DisplayRamCellValueSpecialVE.CloneAsVEProperties();
                memCellInVEProps.Visible = true;
                Events.SuggestInvalidateForAdded(memCellInVEProps);
            }
            catch (NoFreeIdException nfie)
            {
                memCellInVEProps.Clear();
                var message = nfie.Message;
                // The caption joins the exception's ToString text with the name of the id
                // generator that ran out.
                var caption = nfie + " Generator: " + nfie.GeneratorName;
                Mediator.Mediator.UIMessageSend(message, caption, UIMessageTypes.Error);
            }
        }

        /// <summary>
        /// Uses the first display on the element whose type and cell id both match, and does
        /// nothing if there is none. The deletion is announced while the object is still registered
        /// and filled. After that its id is unregistered, it is cleared and it is dropped from the
        /// element's list.
        /// </summary>
        internal void DeleteMemCellInVEProperties(int veID, MemCellType memCellType, int cellId)
        {
            MemCellInVEProperties memCellInVEProps = null;

            VEInVDProperties ve = (VEInVDProperties) Correlations.IdsToReferences[veID];
            foreach (MemCellInVEProperties existingVEProp in ve.MemCellInVEPropertiesList)
            {
                if (existingVEProp.MemCellType.Equals(memCellType) && existingVEProp.MemCell.Id.Equals(cellId))
                {
                    memCellInVEProps = existingVEProp;
                    break;
                }
            }
            if (memCellInVEProps != null)
            {
                Events.SuggestInvalidateForDeleted(memCellInVEProps);
                Correlations.RemoveObjectById(memCellInVEProps.StandardROMObjectProperties.ObjectId);
                memCellInVEProps.Clear();
                ve.MemCellInVEPropertiesList.Remove(memCellInVEProps);
            }
        }

        /// <summary>
        /// A deferred query: each enumeration walks the current floors and their element lists
        /// again, across all floors rather than only the selected one.
        /// </summary>
        public IEnumerable<VEInVDProperties> AllVectorElements
        {
            get
            {
                return from floor in HomeDrawing.Floors
                       from vdObject in floor.VectorDrawing.VectorElements
                       select vdObject;
            }
        }

        /// <summary>
        /// The element is removed from the selected floor's drawing first. Its own visual, its
        /// connections and its attached special elements are then collected as Deleted into one
        /// invalidate batch. The element is also detached from every mobile display. The
        /// non-movable flag is set and the id is unregistered only after the invalidate has been
        /// suggested.
        /// </summary>
        public void RemoveVectorElementFromCurrentlySelectedFloor(VEInVDProperties ve)
        {
            AppFlowLog.Debug(string.Format("Removing VE: {0}", ve.ToShortString()));

            SelectedFloorViewModel.FloorModel.VectorDrawing.VectorElements.Remove(ve);

            EventBroker.SuggestedInvalidateEventArgs args =
                new EventBroker.SuggestedInvalidateEventArgs();

            ve.VisualRepresentationState = VisualRepresentationState.Deleted;
            args.AddVisualRepresentation(ve);
            // The id is read up front because the same id serves as the Connections key and is
            // unregistered at the end.
            var veObjectId = ve.StandardROMObjectProperties.ObjectId;
            if (Correlations.Connections.ContainsKey(veObjectId))
            {
                var inputToOutputConnections = Correlations.Connections[veObjectId].InputToOutputConnections;
                var outputToInputConnections = Correlations.Connections[veObjectId].OutputToInputConnections;

                foreach (var memCellsConnection in inputToOutputConnections)
                {
                    memCellsConnection.VisualRepresentationState = VisualRepresentationState.Deleted;
                    args.AddVisualRepresentation(memCellsConnection);
                }

                foreach (var memCellsConnection in outputToInputConnections)
                {
                    memCellsConnection.VisualRepresentationState = VisualRepresentationState.Deleted;
                    args.AddVisualRepresentation(memCellsConnection);
                }
            }

            foreach (var specialVe in ve.AllAttachedSpecialVEProperties)
            {
                specialVe.VisualRepresentationState = VisualRepresentationState.Deleted;
                args.AddVisualRepresentation(specialVe);
            }

            // Mobile displays on every floor are searched, not only those on the selected floor.
            foreach (MobileDisplayProperties mobileDisplay in GetAllMobileDisplayProperties())
            {
                RemoveFromMobileDisplay(ve, mobileDisplay);
            }

            Events.SuggestInvalidate(args);

            ve.IsMovable = false;
            Correlations.RemoveObjectById(veObjectId);
        }

        /// <summary>
        /// Remove the attached VE from the mobile Display
        /// </summary>
        /// <param name="ve"></param>
        /// <param name="mobileDisplay"></param>
        private void RemoveFromMobileDisplay(VEInVDProperties ve, MobileDisplayProperties mobileDisplay)
        {
            // Matching is by reference on the attached value. The keys are materialised with
            // ToList so the collection is not modified while the Where query is still enumerating
            // it.
            List<int> keysToRemove = mobileDisplay.AttachedVeProperties.Where(
                (attachedVe) => attachedVe.Value == ve
                ).Select((attachedVe) => attachedVe.Key).ToList();

            foreach (int key in keysToRemove)
            {
                mobileDisplay.AttachedVeProperties.Remove(key);
            }
        }

        /// <summary>
        /// Child ids of the room are first turned into a separate list of objects, so the child set
        /// is not enumerated while the removals run. Only VEInVDProperties children are removed;
        /// children of other kinds stay registered. The room's child set is then cleared and
        /// dropped. The room is announced as deleted, taken out of the selected floor's rooms,
        /// unregistered and cleared, in that order.
        /// </summary>
        public void RemoveRoomFromCurrentlySelectedFloor(Room roomToRemove)
        {
            AppFlowLog.Debug("Room removed: " + roomToRemove);

            int roomObjectId = roomToRemove.StandardROMObjectProperties.ObjectId;
            if (Correlations.Correlations.ContainsKey(roomObjectId))
            {
                List<IRomObject> childRomObjects = new List<IRomObject>();
                foreach (var childId in Correlations.Correlations[roomObjectId])
                {
                    childRomObjects.Add(Correlations.IdsToReferences[childId]);
                }
                foreach (var childRomObject in childRomObjects)
                {
                    if (childRomObject is VEInVDProperties)
                    {
                        RemoveVectorElementFromCurrentlySelectedFloor(childRomObject as VEInVDProperties);
                    }
                }
                Correlations.Correlations[roomObjectId].Clear();
                Correlations.Correlations.Remove(roomObjectId);
            }
            Events.SuggestInvalidateForDeleted(roomToRemove);
            SelectedFloorViewModel.FloorModel.Rooms.Remove(roomToRemove);
            Correlations.RemoveObjectById(roomObjectId);
            roomToRemove.Clear();
        }

        /// <summary>
        /// Refuses to remove the last remaining floor. Children are gathered into a list before any
        /// removal starts. Rooms and vector elements go through their own removal methods, and
        /// mobile displays are simply unregistered. The floor's child set is then dropped, and the
        /// floor model is unregistered, detached from HomeDrawing and cleared. Finally the floor
        /// view model is unhooked, cleared and removed.
        /// </summary>
        public void RemoveCurrentlySelectedFloor()
        {
            if (Floors.Count <= 1)
                return;

            AppFlowLog.Debug("Removing Floor: " + SelectedFloorViewModel.FloorModel);

            int floorObjectId = SelectedFloorViewModel.FloorModel.StandardROMObjectProperties.ObjectId;
            if (Correlations.Correlations.ContainsKey(floorObjectId))
            {
                List<IRomObject> childRomObjects = new List<IRomObject>();
                foreach (var childId in Correlations.Correlations[floorObjectId])
                {
                    var childRomObject = Correlations.IdsToReferences[childId];
                    // A mobile display's own children are queued before the display itself, so
                    // they are handled earlier in the removal loop.
                    if (childRomObject is MobileDisplayProperties)
                    {
                        if (Correlations.Correlations.ContainsKey(childRomObject.StandardROMObjectProperties.ObjectId))
                        {
                            foreach (var mobileChildId in Correlations.Correlations[childRomObject.StandardROMObjectProperties.ObjectId])
                            {
                                childRomObjects.Add(Correlations.IdsToReferences[mobileChildId]);
                            }
                        }
                    }
                    childRomObjects.Add(Correlations.IdsToReferences[childId]);
                }
                foreach (var childRomObject in childRomObjects)
                {
                    if (childRomObject is Room)
                        RemoveRoomFromCurrentlySelectedFloor(childRomObject as Room);
                    if (childRomObject is VEInVDProperties)
                        RemoveVectorElementFromCurrentlySelectedFloor(childRomObject as VEInVDProperties);
                    if (childRomObject is MobileDisplayProperties)
                    {
                        MobileDisplayProperties mobileDisplayProperties = childRomObject as MobileDisplayProperties;
                        Correlations.RemoveObjectById(mobileDisplayProperties.StandardROMObjectProperties.ObjectId);
                    }
                }
                Correlations.Correlations[floorObjectId].Clear();
                Correlations.Correlations.Remove(floorObjectId);
            }

            Correlations.RemoveObjectById(floorObjectId);
            HomeDrawing.Floors.Remove(SelectedFloorViewModel.FloorModel);
            SelectedFloorViewModel.FloorModel.Clear();

            // The handler is detached before Clear so the view model stops notifying this class
            // about a floor that is gone.
            SelectedFloorViewModel.PropertyChanged -= AnyFloor_PropertyChanged;
            SelectedFloorViewModel.Clear();

            Floors.Remove(SelectedFloorViewModel);

            // Remaining floors get ParentId values renumbered from 0 in list order. For example,
            // removing B from floors A, B and C leaves A at 0 and C at 1.
            int i = 0;
            foreach (FloorViewModel floorVM in Floors)
            {
                floorVM.FloorModel.StandardROMObjectProperties.ParentId = i++;
            }
        }

        /// <summary>
        /// Places the settings display 300 units below the bottom edge and 300 units left of the
        /// left edge. For example, Left 1000 and Bottom 500 give x 700 and y 800. The id is
        /// registered before the duplicate check. A second settings display for the same element
        /// throws a plain Exception, which the NoFreeIdException handler does not catch.
        /// </summary>
        internal void CreateUserSettingsDisplayVEProperties(VEInVDProperties ve)
        {
            short y = (short)(ve.FixedBoundingRect.Bottom + 300);
            short x = (short)(ve.FixedBoundingRect.Left - 300);
            UserSettingsDisplayVEProperties usdvep = new UserSettingsDisplayVEProperties(ve)
            {
                StandardROMObjectProperties = {Class = (int)SPECNames.SPEC_OBJECT_TYPE.PropertyUserSettings}
            };
            try
            {
                Correlations.RegisterAndAssignObjectId(usdvep);
                if (ve.UserSettingsDisplayVEProperties != null)
                    throw new Exception("UserSettingsDisplayVEProperties is already set!");
                ve.UserSettingsDisplayVEProperties = usdvep;
                usdvep.DisplayZOrderPriority = 10;
                usdvep.StandardROMObjectProperties.PosY = y;
                usdvep.StandardROMObjectProperties.PosX = x;
                usdvep.Graphics = UserSettingsSpecialVE.CloneAsVEProperties();
                usdvep.Visible = true;
                Events.SuggestInvalidateForAdded(usdvep);
            }
            catch (NoFreeIdException nfie)
            {
                usdvep.Clear();
                var message = nfie.Message;
                var caption = nfie + " Generator: " + nfie.GeneratorName;
                Mediator.Mediator.UIMessageSend(message, caption, UIMessageTypes.Error);
            }
        }

        /// <summary>
        /// Precondition: the element must currently have a settings display, otherwise this throws.
        /// Setting the reference back to null lets CreateUserSettingsDisplayVEProperties run again
        /// for this element.
        /// </summary>
        internal void DeletedUserSettingsDisplayVEProperties(VEInVDProperties ve)
        {
            if (ve.UserSettingsDisplayVEProperties == null)
                throw new Exception("UserSettingsDisplayVEProperties is null!");
            Events.SuggestInvalidateForDeleted(ve.UserSettingsDisplayVEProperties);
            Correlations.RemoveObjectById(ve.UserSettingsDisplayVEProperties.StandardROMObjectProperties.ObjectId);
            ve.UserSettingsDisplayVEProperties.Clear();
            ve.UserSettingsDisplayVEProperties = null;
        }

        /// <summary>
        /// When veDescProps is null, a new object with the description class is built. A supplied
        /// object is used as it is, including its Class. The display is placed 300 units below the
        /// bottom edge and 600 units right of the left edge, so Left 1000 and Bottom 500 give x
        /// 1600 and y 800.
        /// </summary>
        internal void CreateVEDescriptionDisplayVEProperties(VEInVDProperties ve, VEDescriptionDisplayVEProperties veDescProps = null)
        {
            short y = (short)(ve.FixedBoundingRect.Bottom + 300);
            short x = (short)(ve.FixedBoundingRect.Left + 600);
            if (veDescProps == null)
            {
                veDescProps = new VEDescriptionDisplayVEProperties(ve) { StandardROMObjectProperties = { Class = (int)SPECNames.SPEC_OBJECT_TYPE.PropertyVEDescription } };
            }
            try
            {
                Correlations.RegisterAndAssignObjectId(veDescProps);
                // As with the settings display, the id is already registered when a duplicate is
                // detected. The thrown Exception is not caught by the NoFreeIdException handler.
                if (ve.VEDescriptionDisplayVEProperties != null)
                    throw new Exception("VEDescriptionDisplayVEProperties is already set!");
                ve.VEDescriptionDisplayVEProperties = veDescProps;
                veDescProps.DisplayZOrderPriority = 10;
                veDescProps.StandardROMObjectProperties.PosY = y;
                veDescProps.StandardROMObjectProperties.PosX = x;
                veDescProps.Graphics = VEDescriptionSpecialVE.CloneAsVEProperties();
                veDescProps.Visible = true;
                Events.SuggestInvalidateForAdded(veDescProps);
            }
            catch (NoFreeIdException nfie)
            {
                veDescProps.Clear();
                var message = nfie.Message;
                var caption = nfie + " Generator: " + nfie.GeneratorName;
                Mediator.Mediator.UIMessageSend(message, caption, UIMessageTypes.Error);
            }
        }

        /// <summary>
        /// Precondition: a description display must exist, otherwise this throws. It is announced,
        /// unregistered, cleared and unlinked, in that order.
        /// </summary>
        internal void DeletedVEDescriptionDisplayVEProperties(VEInVDProperties ve)
        {
            if (ve.VEDescriptionDisplayVEProperties == null)
                throw new Exception("VEDescriptionDisplayVEProperties is null!");
            Events.SuggestInvalidateForDeleted(ve.VEDescriptionDisplayVEProperties);
            Correlations.RemoveObjectById(ve.VEDescriptionDisplayVEProperties.StandardROMObjectProperties.ObjectId);
            ve.VEDescriptionDisplayVEProperties.Clear();
            ve.VEDescriptionDisplayVEProperties = null;
        }

        /// <summary>
        /// The grid takes its rows, columns and description from the dialog's view model and uses
        /// the Mobile protocol. After it is registered, it is tied to the selected floor as a
        /// child. That link is what RemoveCurrentlySelectedFloor walks when it collects mobile
        /// displays.
        /// </summary>
        internal void CreateMobileDisplayProperties(short x, short y, MobileGridConfigViewModel mobileGridConfigViewModel)
        {
            MobileDisplayProperties mobdp = new MobileDisplayProperties
            {
                StandardROMObjectProperties = { Class = (int)SPECNames.SPEC_OBJECT_TYPE.MobileDisplay, Protocol = VEProtocol.Mobile.ToString() },
                RowCount = mobileGridConfigViewModel.RowCount,
                ColumnCount = mobileGridConfigViewModel.ColumnCount,
                Description = mobileGridConfigViewModel.Description
            };

            try
            {
                Correlations.RegisterAndAssignObjectId(mobdp);
                Correlations.CreateParentChildRelationship(SelectedFloorViewModel.FloorModel, mobdp);
                // Z order 8 is below the 10 used for the attached displays.
                mobdp.DisplayZOrderPriority = 8;
                mobdp.StandardROMObjectProperties.PosX = x;
                mobdp.StandardROMObjectProperties.PosY = y;
                mobdp.Visible = true;
                Events.SuggestInvalidateForAdded(mobdp);
            }
            catch (NoFreeIdException nfie)
            {
                mobdp.Clear();
                var message = nfie.Message;
                var caption = nfie + " Generator: " + nfie.GeneratorName;

                Mediator.Mediator.UIMessageSend(message, caption, UIMessageTypes.Error);
            }
        }


        /// <summary>
        /// Every call scans the whole registry and returns a new list, covering elements on all
        /// floors.
        /// </summary>
        public IEnumerable<VEInVDProperties> GetAllVeInVDProperties()
        {
            var veList = new List<VEInVDProperties>();
            foreach (var obj in Correlations.IdsToReferences.Values)
            {
                if (obj is VEInVDProperties)
                {
                    var ve = (VEInVDProperties)obj;
                    veList.Add(ve);
                }
            }
            return veList;
        }


        /// <summary>
        /// Returns all MobileDisplayProperties on all floors
        /// </summary>
        public IEnumerable<MobileDisplayProperties> GetAllMobileDisplayProperties()
        {
            var mobList = new List<MobileDisplayProperties>();
            foreach (var obj in Correlations.IdsToReferences.Values)
            {
                if (obj is MobileDisplayProperties)
                {
                    var mob = (MobileDisplayProperties) obj;
                    mobList.Add(mob);
                }
            }
            return mobList;
        }

        /// <summary>
        /// Returns all MobileDisplayProperties on current floor.
        /// </summary>
        public IEnumerable<MobileDisplayProperties> GetAllMobileDisplayPropertiesOnCurrentFloor()
        {
            var list = GetAllMobileDisplayProperties();
            var result = new List<MobileDisplayProperties>();
            var currentFloorId = SelectedFloorViewModel.FloorModel.StandardROMObjectProperties.ObjectId;

            foreach (var item in list)
            {
                var parentId = item.StandardROMObjectProperties.ParentId;
                if (!(Correlations.IdsToReferences[parentId] is Floor))
                {
                    throw new Exception("Mobile Grid should lay on the Floor.");
                }
                else
                {
                    if (currentFloorId == parentId)
                    {
                        result.Add(item);
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Retrieves a mobile display based of the position on a floor.
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public MobileDisplayProperties GetMobileFromPoint(Point pt)
        {
            MobileDisplayProperties mobileFound = null;
            var mobiles = GetAllMobileDisplayPropertiesOnCurrentFloor();
            foreach (var item in mobiles)
            {
                if (item.BoundingRect.Contains(pt))
                {
                    mobileFound = item;
                    break;
                }
            }

            return mobileFound;
        }

        /// <summary>
        /// These templates supply, through CloneAsVEProperties, the Graphics of the settings,
        /// description and memory cell displays created above.
        /// </summary>
        VEProperties UserSettingsSpecialVE { get; set; }
        VEProperties VEDescriptionSpecialVE { get; set; }
        VEProperties DisplayRamCellValueSpecialVE { get; set; }

        /// <summary>
        /// Receives the element, its visual list and the parent-translation flag for each adorner
        /// paint. While it is null, paint events are ignored.
        /// </summary>
        Action<VEInVDProperties, IList<DisplayOnlyVisual>, bool> fVEAdornerPaintCallback;

        private Action<VEInVDProperties, IList<DisplayOnlyVisual>, bool> VEAdornerPaintCallback
        {
            get { return fVEAdornerPaintCallback; }
            set { fVEAdornerPaintCallback = value; }
        }

        /// <summary>
        /// Each call adds another subscription. Attaching the same element twice runs the handler,
        /// and so the callback, twice per paint.
        /// </summary>
        internal void AttachAdornerPaintEvent(VEInVDProperties ve)
        {
            ve.AdornerPaint += VEInVDProperties_AdornerPaint;
        }

        void VEInVDProperties_AdornerPaint(object sender, AdornerPaintEventArgs e)
        {
            // The sender must be a VEInVDProperties, otherwise the cast throws.
            VEInVDProperties ve = (VEInVDProperties)sender;
            if (VEAdornerPaintCallback != null)
                VEAdornerPaintCallback(ve, e.VisualList, e.AddParentTranslation);
        }

        /// <summary>
        /// Only sub-elements hidden in the element's current preset are affected. A hidden input
        /// loses its incoming connection. A hidden output has each outgoing connection announced as
        /// deleted, and then all of them are removed from Correlations together. Visible
        /// sub-elements and other sub-element types keep their connections.
        /// </summary>
        public void RemoveAllConnectionsForInvisibleVSEsInCurrentPreset(VEInVDProperties veinvd)
        {
            foreach (var vse in veinvd.VE.VectorSubElements)
            {
                if (veinvd.VE.GetCurrentPreset().GetChangeFor(vse.Name).IsVisible)
                    continue;
                var veID = veinvd.StandardROMObjectProperties.ObjectId;
                var vseName = vse.Name;
                if (vse.Type == VectorSubElementType.Input)
                {
                    RemoveInputConnection(veID, vseName);
                }
                if (vse.Type == VectorSubElementType.Output)
                {
                    var outConnections = Correlations.GetOutputConnectionsFor(veID, vseName);
                    if (outConnections != null)
                    {
                        foreach (MemCellsConnection connection in outConnections)
                        {
                            Events.SuggestInvalidateForDeleted(connection);
                        }
                        Correlations.RemoveOutputConnections(veID, vseName);
                    }

                }
            }
        }

        /// <summary>
        /// Returns true only when a connection existed. In that case it is announced as deleted
        /// before being removed from Correlations. Returns false when nothing was connected.
        /// </summary>
        public bool RemoveInputConnection(int veID, string vseName)
        {
            var conn = Correlations.GetInputMemCellsConnectionFor(veID, vseName);
            if (conn != null)
            {
                Events.SuggestInvalidateForDeleted(conn);
                Correlations.RemoveInputConnection(veID, vseName);
                return true;
            }
            return false;
        }

        #region ViewAllCommand

        ICommand fViewAllCommand;

        public ICommand ViewAllCommand
        {
            get
            {
                if (fViewAllCommand == null)
                {
                    // The command is created on first access and reused afterwards.
                    fViewAllCommand = new RelayCommand(ViewAllCommand_Executed);
                }
                return fViewAllCommand;
            }
        }

        /// <summary>
        /// Turns every show flag on and reapplies the filters. All visuals are then set back to
        /// full opacity 1.
        /// </summary>
        private void ViewAllCommand_Executed()
        {
            IsShowRooms = true;
            IsShowRFUnits = true;
            IsShowConnections = true;
            IsShowDisplays = true;
            IsShowShapes = true;
            IsShowDrivers = true;
            IsShowProjectSpecificVSE = true;
            UpdateViewFilters();
            Events.FireVisualsOpacityChangeRequest(VisualRole.All, 1);
        }

        #endregion

        #region ViewProjectCommand

        ICommand fViewProjectCommand;

        public ICommand ViewProjectCommand
        {
            get
            {
                if (fViewProjectCommand == null)
                {
                    // The command is built once and cached in fViewProjectCommand.
                    fViewProjectCommand = new RelayCommand(ViewProjectCommand_Executed);
                }
                return fViewProjectCommand;
            }
        }

        /// <summary>
        /// Same as View All, except that shapes are hidden and all visuals are faded to opacity
        /// 0.3.
        /// </summary>
        private void ViewProjectCommand_Executed()
        {
            IsShowRooms = true;
            IsShowRFUnits = true;
            IsShowConnections = true;
            IsShowDisplays = true;
            IsShowShapes = false;
            IsShowDrivers = true;
            IsShowProjectSpecificVSE = true;
            UpdateViewFilters();
            Events.FireVisualsOpacityChangeRequest(VisualRole.All, 0.3);
        }

        #endregion

        #region ViewUserCommand

        ICommand fViewUserCommand;

        public ICommand ViewUserCommand
        {
            get
            {
                if (fViewUserCommand == null)
                {
                    // Follows the same lazy pattern: one RelayCommand wrapping
                    // ViewUserCommand_Executed, created on first access.
                    fViewUserCommand = new RelayCommand(ViewUserCommand_Executed);
                }
                return fViewUserCommand;
            }
        }
        #endregion
    }
}
