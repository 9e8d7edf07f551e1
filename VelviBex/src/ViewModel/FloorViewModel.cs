/*
 * Wraps a Floor model for the drawing view. It keeps the floor's display name, the selected vector
 * element, an optional schematic background image, and the dropping of elements onto the floor,
 * including into cells of mobile grids. Visual updates go through the parent
 * HomeDrawingViewModel's Events suggest-invalidate calls rather than direct redraws. Most members
 * dereference FloorModel, so a Floor must be attached with AttachFloorModel first, and its
 * PropertyChanged is then forwarded as a change of every property. SystemFloorViewModel refuses
 * selection and drops and lays its gateways out on a grid with one row per protocol.
 */
namespace VelviBex.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;
    using VelviBex.Mediator;
    using VelviBex.Model;
    using static VelviBex.Model.NotificationMessages;
    using VelviBex.View.Dialogs;
    using VelviBex.ViewModel.Dialogs;
    using ObjectIdGenerators = VelviBex.Model.ObjectIdGenerators;
    using WELLERO.Model;
    using WELLERO.PropertiesOfVisuals;
    using log4net;

    public class FloorViewModel : ViewModelBase
    {
        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ILog AppFlowLog = LogManager.GetLogger("CurrentAppFlowLog");

        /// <summary>
        /// Built in the constructor with the parent view model; PositionVectorElement hands it the
        /// floor, the element and the drawing-space point to place the element.
        /// </summary>
        private VEInVDPropertiesFactory veInVdFactory;
        /// <summary>
        /// Initial opacity handed to AttachSchematicImageSource each time an image is attached;
        /// later changes go through SchematicImageOpacity.
        /// </summary>
        private double fSchematicImageOpacity = 50;
        private bool fHasSchematicImage;
        private Floor floorModel;
        private HomeDrawingViewModel parentHomeDrawingViewModel;
        private SelectedVEViewModel selectedVE;
        private EditableRoomViewModel editableRoomViewModel;

        /// <summary>
        /// No Floor is attached here, so FloorModel stays null until AttachFloorModel is called.
        /// </summary>
        public FloorViewModel(string displayName, HomeDrawingViewModel parentVM)
        {
            DisplayName = displayName;
            ParentHomeDrawingViewModel = parentVM;
            EditableRoomViewModel = new EditableRoomViewModel(parentVM);
            veInVdFactory = new VEInVDPropertiesFactory
                            {
                                ParentHomeDrawingViewModel = ParentHomeDrawingViewModel
                            };
        }

        public virtual bool IsSystem
        {
            get { return false; }
        }

        /// <summary>
        /// Resets the name, the editable room and the floor link; SelectedVE and the schematic
        /// image flag are left as they are.
        /// </summary>
        public void Clear()
        {
            DisplayName = "";
            if (EditableRoomViewModel != null)
                EditableRoomViewModel.Clear();
            DetachFloorModel();
        }

        public void AttachFloorModel(Floor floor)
        {
            // Detaching first makes a previously attached floor stop forwarding its changes to
            // this instance.
            DetachFloorModel();
            FloorModel = floor;
            // Removing before adding keeps the handler subscribed once on this floor.
            FloorModel.PropertyChanged -= iFloor_PropertyChanged;
            FloorModel.PropertyChanged += iFloor_PropertyChanged;
        }

        public void DetachFloorModel()
        {
            if (FloorModel != null)
                FloorModel.PropertyChanged -= iFloor_PropertyChanged;
            FloorModel = null;
        }

        private void iFloor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null property name tells bindings that every property may have changed, so all
            // floor-derived values are re-read.
            OnPropertyChanged(null);
        }

        public Floor FloorModel
        {
            get { return floorModel; }
            private set { floorModel = value; }
        }

        public IRomObject GetElementFromPoint(Point point)
        {
            return GetElementFromPoint(point, true);
        }

        /// <summary>
        /// Mobiles from the parent win over rooms; otherwise the first room whose Visible equals
        /// the flag and whose walls contain the point is returned, or null when none matches.
        /// </summary>
        public IRomObject GetElementFromPoint(Point point, bool visible)
        {
            IRomObject e = ParentHomeDrawingViewModel.GetMobileFromPoint(point);
            if (e == null)
                foreach (var r in FloorModel.Rooms)
                {
                    if (r.Visible != visible)
                        continue;
                    if (!((PropertiesOfVisual) r.Walls).Contains(point))
                        continue;
                    e = r;
                    break;
                }
            return e;
        }

        /// <summary>
        /// Keeps the model name in step only while a floor is attached, and raises DisplayName
        /// explicitly in both cases.
        /// </summary>
        public void UpdateName(string name)
        {
            DisplayName = name;
            if (FloorModel != null)
                FloorModel.Name = name;
            OnPropertyChanged("DisplayName");
        }

        public HomeDrawingViewModel ParentHomeDrawingViewModel
        {
            get { return parentHomeDrawingViewModel; }
            private set { parentHomeDrawingViewModel = value; }
        }

        /// <summary>
        /// Zero-based position of this instance in the parent's Floors, matched by reference, so
        /// the third floor yields 2; an instance not in the list throws.
        /// </summary>
        public int FloorViewModelNumber
        {
            get
            {
                var i = 0;
                foreach (var fvm in ParentHomeDrawingViewModel.Floors)
                {
                    if (ReferenceEquals(fvm, this))
                        return i;
                    i = checked(i + 1);
                }
                throw new Exception("FloorViewModel.FloorViewModelNumber");
            }
        }

        /// <summary>
        /// Replaces any earlier selection with a new selection view model and asks for it to be
        /// drawn; SystemFloorViewModel overrides this to return false.
        /// </summary>
        public virtual bool SelectVE(VEInVDProperties ve)
        {
            UnselectAllVE();
            SelectedVE = new SelectedVEViewModel(ParentHomeDrawingViewModel, ve);
            ParentHomeDrawingViewModel.Events.SuggestInvalidateForAdded(SelectedVE);
            return true;
        }

        /// <summary>
        /// The selection is cleared before the reference is dropped, so its own cleanup runs first.
        /// </summary>
        public void UnselectAllVE()
        {
            if (SelectedVE != null)
            {
                SelectedVE.Clear();
            }
            SelectedVE = null;
        }

        public void ClearSelectedVE()
        {
            if (SelectedVE != null)
                SelectedVE.Clear();
            SelectedVE = null;
        }

        public SelectedVEViewModel SelectedVE
        {
            get { return selectedVE; }
            private set { selectedVE = value; }
        }

        public EditableRoomViewModel EditableRoomViewModel
        {
            get { return editableRoomViewModel; }
            set { editableRoomViewModel = value; }
        }

        //schematic image
        public void AttachSchematicImageSource(ImageSource image)
        {
            // An image already shown is invalidated as deleted and cleared before the new source
            // is attached, so the old one does not stay on screen.
            if (HasSchematicImage)
            {
                HasSchematicImage = false;
                ParentHomeDrawingViewModel.Events.SuggestInvalidateForDeleted(FloorModel.SchematicImage);
                FloorModel.SchematicImage.Clear();
            }
            // The new image takes the current opacity and drawing scale so it matches the zoom
            // level.
            FloorModel.SchematicImage.AttachImageSource(image, SchematicImageOpacity,
                            ParentHomeDrawingViewModel.DTP.Scale);
            ParentHomeDrawingViewModel.Events.SuggestInvalidateForAdded(FloorModel.SchematicImage);
            HasSchematicImage = true;
            // Notified after HasSchematicImage is set, because SchematicImageVisible reads that
            // flag.
            OnPropertyChanged("SchematicImageVisible");
        }

        public double SchematicImageOpacity
        {
            get { return fSchematicImageOpacity; }
            set
            {
                // Equal values return early so no notification or model write happens; otherwise
                // the model image opacity follows the notification.
                if (fSchematicImageOpacity == value)
                    return;
                fSchematicImageOpacity = value;
                OnPropertyChanged("SchematicImageOpacity");
                FloorModel.SchematicImage.Opacity = fSchematicImageOpacity;
            }
        }

        public bool SchematicImageVisible
        {
            get
            {
                // Without an attached image this returns false and never touches FloorModel.
                if (!HasSchematicImage)
                    return false;
                return FloorModel.SchematicImage.Visible;
            }
            set
            {
                FloorModel.SchematicImage.Visible = value;
                OnPropertyChanged("SchematicImageVisible");
                // The new value picks the shown or hidden invalidation so the image is added to or
                // removed from the drawing.
                if (value)
                {
                    ParentHomeDrawingViewModel.Events.SuggestInvalidateForShown(FloorModel.SchematicImage);
                }
                else
                {
                    ParentHomeDrawingViewModel.Events.SuggestInvalidateForHidden(FloorModel.SchematicImage);
                }
            }
        }

        public bool HasSchematicImage
        {
            get { return fHasSchematicImage; }
            set
            {
                if (fHasSchematicImage == value)
                    return;
                fHasSchematicImage = value;
                OnPropertyChanged("HasSchematicImage");
            }
        }

        public int Id
        {
            get { return FloorModel.StandardROMObjectProperties.ObjectId; }
        }

        public bool IsVisible
        {
            // Outside remote-control mode every floor counts as visible; in that mode only floors
            // flagged IsVisibleOnRemoteControl do.
            get { return !ParentHomeDrawingViewModel.IsOnRemoteControl || FloorModel.IsVisibleOnRemoteControl; }
        }

        public void AddRoom(Room room)
        {
            // The room is recorded as a child of this floor in the drawing's correlations before
            // being added to the floor's rooms.
            FloorModel.ParentHomeDrawing.Correlations.CreateParentChildRelationship(FloorModel, room);
            FloorModel.AddRoom(room);
        }

        public bool IsPointInsideAnyRoom(Point p)
        {
            // Display coordinates are turned into drawing coordinates before the model's hit test.
            p = ParentHomeDrawingViewModel.DTP.TransformByRealInversedScale(p);
            return FloorModel.IsPointInsideAnyRoom(p);
        }

        public void TranslateChildrenOf(Room room, double dx, double dy)
        {
            // Only children that are VEInVDProperties are moved; other correlated children are
            // filtered out by OfType.
            IEnumerable<VEInVDProperties> children
                                              = ParentHomeDrawingViewModel.Correlations
                                                                          .GetChildren(
                                                                           room.StandardROMObjectProperties.ObjectId)
                                                                          .OfType<VEInVDProperties>();
            // The moved children are gathered into one invalidation request sent after the loop,
            // while connections are redrawn per child inside it.
            var invalidateSpec = new HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs();
            foreach (var childVe in children)
            {
                childVe.TranslateX += dx;
                childVe.TranslateY += dy;
                // Bounds are recomputed after the translation so they follow the element's new
                // position.
                childVe.FixBoundingRect();
                childVe.VisualRepresentationState = VisualRepresentationState.Moved;
                invalidateSpec.AddVisualRepresentation(childVe);
                ParentHomeDrawingViewModel.RedrawAllConnectionsAndSpecialVesFor(childVe);
            }
            ParentHomeDrawingViewModel.Events.SuggestInvalidate(invalidateSpec);
        }

        public virtual bool IsDropAllowed()
        {
            return true;
        }
        public void AddVectorElementAtPosition(VEInVDProperties veInVD, Point point)
        {
            // The drop point arrives in display coordinates and is placed in drawing coordinates.
            point = ParentHomeDrawingViewModel.DTP.TransformByRealInversedScale(point);
            //preset
            ComposePreset preset = ComposePreset.Default;
            PresetSelectorViewModel psvm = null;
            // The modal preset dialog appears only when the element has more than one active
            // preset; with fewer, no preset is applied at all.
            if (veInVD.VE.ActivePresets.Count() > 1)
            {
                psvm = new PresetSelectorViewModel(ParentHomeDrawingViewModel,
                                                   veInVD);
                var psv = new PresetSelectorView(psvm)
                                                  {
                                                      Owner = Application.Current.MainWindow
                                                  };
                psv.ShowDialog();
                preset = psv.Preset;
            }
            // The chosen preset is applied only after placement succeeds, so a failed drop leaves
            // the element untouched by the preset.
            bool success = PositionVectorElement(veInVD, point);
            if (success)
            {
                if (psvm != null)
                {
                    psvm.ApplyPreset(preset);
                }
                Mediator.NotificationMessageSend(SuccessNotifies.SuccessfullyDropped(TimeSpan.FromSeconds(2)));
            }
            else
            {
                Mediator.NotificationMessageSend(Errors.UnsuccessfullyDropped(TimeSpan.FromSeconds(2)));
            }
            // DragAndDropFinished is sent in both outcomes and carries the success flag.
            Mediator.NotifyColleagues("DragAndDropFinished", success);
        }

        public void AddVectorElementAtPosition(VectorElementsManager.Key key, Point point)
        {
            // Each drop builds a fresh element from the properties the manager returns for the
            // key.
            var ve1 = new VEInVDProperties();
            ve1.AttachVEProperties(VectorElementsManager.GetVEPropertiesCloneForTypeNumber(key));
            AddVectorElementAtPosition(ve1, point);
        }

        private bool PositionVectorElement(VEInVDProperties veInVd,
                                           Point translateVector)
        {
            // Markers are cleared on the parent's selected floor, which is not necessarily this
            // one.
            ParentHomeDrawingViewModel.SelectedFloorViewModel.ClearMobileGridCellMarkers();
            try
            {
                veInVdFactory.Update(FloorModel, veInVd, translateVector);
            }
            catch (ObjectIdGenerators.NoFreeIdException e)
            {
                if (veInVd != null)
                    veInVd.Clear();
                string msg = e.Message;
                string exceptionDetailMsg = e + " Generator: " + e.GeneratorName;
                Mediator.UIMessageSend(msg, exceptionDetailMsg, UIMessageTypes.Error);
                return false;
            }
            return true;
        }

        public void RefreshElementPlacedAtGivenPoint(Point displayPoint)
        {
            // The point argument is not used; every mobile display on the current floor gets a
            // refresh.
            foreach (var mdp in ParentHomeDrawingViewModel.GetAllMobileDisplayPropertiesOnCurrentFloor())
            {
                ParentHomeDrawingViewModel.Events.SuggestInvalidateForRefresh(mdp);
            }
        }

        public bool IsOverMobileGrid(Point displayPoint, bool transform)
        {
            // With transform false the point is taken as already in drawing coordinates.
            Point drawingPoint = displayPoint;
            if (transform)
            {
                drawingPoint = ParentHomeDrawingViewModel.DTP.TransformByRealInversedScale(displayPoint);
            }
            return ParentHomeDrawingViewModel.GetAllMobileDisplayPropertiesOnCurrentFloor()
                                             .Any(mdp => mdp.BoundingRect.Contains(drawingPoint));
        }

        public void ClearMobileGridCellMarkers()
        {
            foreach (var mdp in ParentHomeDrawingViewModel.GetAllMobileDisplayPropertiesOnCurrentFloor())
            {
                // The value -1 means no cell is marked, so only marked mobiles are reset and
                // refreshed, avoiding needless redraws.
                if (mdp.IndexOfCellMarkedForDrop == -1)
                    continue;
                mdp.IndexOfCellMarkedForDrop = -1;
                ParentHomeDrawingViewModel.Events.SuggestInvalidateForRefresh(mdp);
            }
        }

        public void MarkMobileGridCellIfPointIsOverOne(Point displayPoint, bool transform, string protocol, out bool allowDrop)
        {
            // Drop into a cell is allowed only for a non-blank protocol equal to
            // VEProtocol.Homer. Further down it is also narrowed by whether the hovered cell
            // is empty.
            allowDrop = !string.IsNullOrWhiteSpace(protocol) && protocol == VEProtocol.Homer.ToString();
            Point p = displayPoint;
            if (transform)
            {
                p = ParentHomeDrawingViewModel.DTP.TransformByRealInversedScale(displayPoint);
            }
            // A mobile containing the point gets the hovered cell marked, and a mobile not
            // containing it loses any marker, so at most the hovered mobile shows a mark.
            foreach (var mdp in ParentHomeDrawingViewModel.GetAllMobileDisplayPropertiesOnCurrentFloor())
            {
                if (mdp.BoundingRect.Contains(p))
                {
                    List<Rect> cellRectangles = mdp.CellRectangles;
                    for (int i = 0; i < cellRectangles.Count; i = checked(i + 1))
                    {
                        if (cellRectangles[i].Contains(p))
                        {
                            // The out flag is narrowed by cell occupancy; for a Homer protocol
                            // over occupied cell 3 it becomes false and the cell is marked as not
                            // droppable.
                            allowDrop = allowDrop && mdp.IsCellEmpty(i);
                            // A cell already marked is skipped, so repeated moves within one cell
                            // neither redraw nor resend the hint, and AllowDrop keeps its earlier
                            // value.
                            if (mdp.IndexOfCellMarkedForDrop == i)
                                continue;
                            mdp.IndexOfCellMarkedForDrop = i;
                            mdp.AllowDrop = allowDrop;                          
                            ParentHomeDrawingViewModel.Events.SuggestInvalidateForRefresh(mdp);
                            Mediator.NotificationMessageSend(Hints.DropIntoMobileCell(TimeSpan.FromSeconds(2)));
                        }
                    }
                }
                else
                {
                    if (mdp.IndexOfCellMarkedForDrop == -1)
                        continue;
                    mdp.IndexOfCellMarkedForDrop = -1;
                    ParentHomeDrawingViewModel.Events.SuggestInvalidateForRefresh(mdp);
                }
            }
        }
    }

    public class SystemFloorViewModel : FloorViewModel
    {
        /// <summary>
        /// Spacing between gateway slots in drawing units; GetPoint adds a fixed 50 offset before
        /// multiplying by it.
        /// </summary>
        private const int gwSize = 250;
        /// <summary>
        /// Static, so every system floor instance shares it; it maps a protocol to its row index
        /// and the last column used in that row.
        /// </summary>
        private static Dictionary<VEProtocol, Tuple<int, int>> GWsPerProtocolDict =
            new Dictionary<VEProtocol, Tuple<int, int>>();

        public SystemFloorViewModel(string displayName, HomeDrawingViewModel parentVM)
            : base(displayName, parentVM)
        {
        }

        public override bool SelectVE(VEInVDProperties ve)
        {
            // Any existing selection is still cleared before the selection is declined.
            UnselectAllVE();
            return false;
        }

        public override bool IsDropAllowed()
        {
            return false;
        }

        public void AddGateway(VEInVDProperties veinvd)
        {
            // GetPoint advances the protocol's counter and returns a scaled display point, which
            // AddVectorElementAtPosition converts back; without a reset, new gateways follow those
            // already counted.
            Point p = GetPoint(veinvd);
            AddVectorElementAtPosition(veinvd, p);
        }

        public override bool IsSystem
        {
            get { return true; }
        }

        public void Refresh()
        {
            var veinvds = GetMyVeInVDPropertiesList();
            // The dictionary is rebuilt so slots are assigned afresh, and ordering by ObjectId
            // gives the same layout on every refresh.
            GWsPerProtocolDict = new Dictionary<VEProtocol, Tuple<int, int>>();
            foreach (var veinvd in veinvds.OrderBy(a => a.StandardROMObjectProperties.ObjectId))
            {
                Point p = GetPoint(veinvd);
                // GetPoint multiplies by the scale, so the point is mapped back to drawing
                // coordinates before it becomes the translation.
                p = ParentHomeDrawingViewModel.DTP.TransformByRealInversedScale(p);
                // The offset between the new and old position is used to shift attached
                // description displays along with the gateway.
                double tdx = p.X - veinvd.TranslateX;
                double tdy = p.Y - veinvd.TranslateY;
                veinvd.TranslateX = p.X;
                veinvd.TranslateY = p.Y;
                veinvd.FixBoundingRect();
                foreach (var attachedase in veinvd.AllAttachedSpecialVEProperties)
                {
                    if (attachedase is VEDescriptionDisplayVEProperties)
                    {
                        // Only description displays are shifted; the double offset is truncated to
                        // short, so 12.7 moves it by 12, and a value outside the short range
                        // throws OverflowException.
                        attachedase.StandardROMObjectProperties.PosX =
                         checked((short) (attachedase.StandardROMObjectProperties.PosX + (short) tdx));
                        attachedase.StandardROMObjectProperties.PosY =
                         checked((short)(attachedase.StandardROMObjectProperties.PosY + (short)tdy));
                    }
                    // Every attached special element is invalidated as moved, including those
                    // whose position was not shifted.
                    ParentHomeDrawingViewModel.Events.SuggestInvalidateForMoved(attachedase);
                }
                ParentHomeDrawingViewModel.Events.SuggestInvalidateForRefresh(veinvd);
                ParentHomeDrawingViewModel.RedrawAllConnectionsFor(veinvd);
            }
        }

        private IEnumerable<VEInVDProperties> GetMyVeInVDPropertiesList()
        {
            var veinvds = ParentHomeDrawingViewModel.GetAllVeInVDProperties();
            int mid = FloorModel.StandardROMObjectProperties.ObjectId;
            var result = new List<VEInVDProperties>();
            foreach (var v in veinvds)
            {
                int pid = v.StandardROMObjectProperties.ParentId;
                // Keeps only elements whose parent id refers to a Floor and equals this floor's
                // object id.
                if (!(ParentHomeDrawingViewModel.Correlations.IdsToReferences[pid] is Floor))
                    continue;
                if (mid != pid)
                    continue;
                result.Add(v);
            }
            return result;
        }

        private Tuple<int, int> UpdateGatewaysDictionary(VEInVDProperties veinvd)
        {
            Tuple<int, int> tuple;
            // A known protocol keeps its row and advances its column by one, so a second Homer
            // gateway gets row 0, column 1.
            if (GWsPerProtocolDict.TryGetValue(veinvd.VE.Protocol, out tuple))
            {
                var t1 = new Tuple<int, int>(tuple.Item1, checked (tuple.Item2 + 1));
                GWsPerProtocolDict[veinvd.VE.Protocol] = t1;
                tuple = t1;
            }
            else
            {
                // A new protocol gets the next row, equal to the number of protocols already seen,
                // starting at column 0.
                tuple = new Tuple<int, int>(GWsPerProtocolDict.Count, 0);
                GWsPerProtocolDict.Add(veinvd.VE.Protocol, tuple);
            }
            return tuple;
        }

        private Point GetPoint(VEInVDProperties v)
        {
            var t = UpdateGatewaysDictionary(v);
            // x is (50 + column × 250) × Scale; column 2 at Scale 0.5 gives (50 + 500) × 0.5 =
            // 275, and y is computed likewise from the row.
            double x = checked(50 + t.Item2*gwSize) *
                       ParentHomeDrawingViewModel.DTP.Scale;
            double y = checked(50 + t.Item1*gwSize) *
                       ParentHomeDrawingViewModel.DTP.Scale;
            var p = new Point(x, y);
            return p;
        }
    }
}
