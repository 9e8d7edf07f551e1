/*
 * Implements the room-drawing tool. Each click adds a corner to a temporary editable polyline on
 * the selected floor, and pointer moves drag the pending segment. An auxiliary-button click turns
 * the polyline into a named Room and adds it to the floor. Every incoming point is first passed
 * through TransformByRealScale and then snapped to horizontal and vertical guidelines. The
 * guidelines come from existing room corners and, while drawing, from the polyline's own corners.
 * The iCreatingRoom flag, together with whether a temporary polyline exists, decides whether a
 * click starts a new room or extends the current one, and how wide the snap threshold is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.Editable;
using VelviBex.Mediator;
using VelviBex.Model;
using VelviBex.Utils;
using log4net;
using ObjectIdGenerators = VelviBex.Model.ObjectIdGenerators;

namespace VelviBex.ViewModel.Tools
{
    public class EditToolRoom : EditToolObject
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ILog AppFlowLog = LogManager.GetLogger("CurrentAppFlowLog");

        /// <summary>
        /// Set when a click attaches a new temporary polyline, and cleared only once a finished
        /// room has been given a name. While it is false, a click starts a fresh polyline even if
        /// one is still attached.
        /// </summary>
        private bool iCreatingRoom = false;

        public override void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            //Get point where mouse is clicked and where is available, round it to whole points, etc.
            point = vm.DTP.TransformByRealScale(point);
            FloorViewModel selectedFloor = vm.SelectedFloorViewModel;
            
            double? xSnap, ySnap;
            CalcSnapToGuidelines(vm, out xSnap, out ySnap, point);
            if (xSnap != null)
                point.X = (double)xSnap;
            if (ySnap != null)
                point.Y = (double)ySnap;
            // Only the auxiliary button with a polyline in progress finishes the room. Every other
            // click, including an auxiliary click with no polyline, goes to the else branch and
            // starts or extends a polyline.
            if (button == PointerButtonsEnum.Auxiliary &&
                selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline != null)
            {
                Mediator.Mediator.NotificationMessageSend(NotificationMessages.Hints.CreatingRoom(TimeSpan.Zero));
                vm.Events.SuggestPointerRelease();
                // Scales the drawn corners by the inverse scale about the origin before cloning
                // them. The room's walls are then stored in the space that CalcSnapToGuidelines
                // maps back through TransformByRealScale when it reads them.
                selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline.Scale(vm.DTP.AsRealInversedScale, vm.DTP.AsRealInversedScale, 0, 0);
                PropertiesOfPolyline poly = selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline.Properties.CloneAsPropertiesOfPolyline();
                selectedFloor.EditableRoomViewModel.DettachTemporaryEditablePolyline();
                Room room = new Room() { Walls = poly };
                // room.Name is read after this event returns, so a handler has to fill it in. A
                // blank name drops the room: the polyline is already detached, none of the steps
                // below run, and iCreatingRoom stays set.
                vm.Events.SuggestSetRoomName(new HomeDrawingViewModel.EventBroker.SetRoomNameSuggestedEventArgs() { Room = room });
                if (!string.IsNullOrWhiteSpace(room.Name))
                {
                    bool successfullyRegisteredAndAdded = false;
                    try
                    {
                        vm.Correlations.RegisterAndAssignObjectId(room);
                        // The flag is set once an id has been assigned, and it gates the
                        // invalidation below. When no id is free, the error goes to the UI and the
                        // room is neither added nor invalidated, but the tool is still reset.
                        successfullyRegisteredAndAdded = true;
                        vm.SelectedFloorViewModel.AddRoom(room);
                    }
                    catch (ObjectIdGenerators.NoFreeIdException ex)
                    {
                        String stdMEss = ex.Message;
                        String extendedLog = ex + " Generator: " + ex.GeneratorName;
                        Mediator.Mediator.UIMessageSend(stdMEss, extendedLog, UIMessageTypes.Error);
                    }
                    // Clears the length readout and snap guides and returns to the pointer tool,
                    // whether or not the room was added.
                    vm.Events.SuggestProjection(null);
                    vm.SelectPointerTool();
                    iCreatingRoom = false;
                    vm.Events.DoSnapToGuidelines(null, null, false);
                    if (successfullyRegisteredAndAdded)
                    {
                        vm.Events.SuggestInvalidateForAdded(room);
                        vm.Events.SuggestInvalidateForRefresh(room);
                    }
                    AppFlowLog.Debug(string.Format("Created Room: {0} On parent Floor: {1}", room, vm.SelectedFloorViewModel.FloorModel));
                }
            }
            else
            {
                // A missing polyline or a cleared flag starts a new room at this point and
                // captures the pointer. The creating-room hint is sent with TimeSpan.MaxValue
                // here, against TimeSpan.Zero when the room is finished.
                if (selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline == null || !iCreatingRoom)
                {
                    iCreatingRoom = true;
                    selectedFloor.EditableRoomViewModel.AttachTemporaryEditablePolyline(point);
                    vm.Events.SuggestPointerCapture();
                    Mediator.Mediator.NotificationMessageSend(NotificationMessages.Hints.CreatingRoom(TimeSpan.MaxValue));
                }
                else
                {
                    selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline.AddPoint(point);
                }
            }

        }

        public override void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            FloorViewModel selectedFloor = vm.SelectedFloorViewModel;
            point = vm.DTP.TransformByRealScale(point);
            double? xSnap, ySnap;
            // The returned flag is true when no room is being drawn, not when a guideline matched.
            // In that case the move only updates the guides shown.
            bool snapped = CalcSnapToGuidelines(vm, out xSnap, out ySnap, point);
            if (xSnap != null)
                point.X = (double)xSnap;
            if (ySnap != null)
                point.Y = (double)ySnap;
            vm.Events.DoSnapToGuidelines(xSnap, ySnap, snapped);
            if (snapped)
            {
            }
            else
            {

                var uncorrectedPoint = point;
                // prev is the handle at HandleCount - 1, while the handle moved below is at index
                // HandleCount. The projected length is measured between the two.
                var prev = selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline.GetHandle(selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline.HandleCount - 1);
                
                var correctedPoint = uncorrectedPoint;

                // Holding Shift or Control leaves the point free. Otherwise ConstrainToWholeAngles
                // adjusts correctedPoint relative to prev, taking the snapped coordinates into
                // account.
                if((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift && (Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                    Utils.Math.ConstrainToWholeAngles(ref correctedPoint, uncorrectedPoint, prev, xSnap, ySnap);

                selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline.MoveHandleTo(correctedPoint, selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline.HandleCount);
                var p = new Vector(correctedPoint.X - prev.X, correctedPoint.Y - prev.Y);
                // The segment length is divided by DTP.Scale before formatting: a 200-unit segment
                // at scale 2 is passed on as 100.
                vm.Events.SuggestProjection(Projection.LogicalToRealAsString(p.Length * (1 / vm.DTP.Scale)));
            }

        }

        /// <summary>
        /// Does nothing; corners are added on button down.
        /// </summary>
        public override void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
        }

        /// <summary>
        /// Returns true when no room is in progress. Only while drawing are the polyline's own
        /// points used as guides, skipping its last point, and the threshold then widens from 2 to
        /// 10. Control alone disables snapping; Control with Shift does not, because Modifiers must
        /// equal Control exactly.
        /// </summary>
        private bool CalcSnapToGuidelines(HomeDrawingViewModel vm, out double? xSnap, out double? ySnap, Point point)
        {
            FloorViewModel selectedFloor = vm.SelectedFloorViewModel;
            bool useTemporaryEditablePolyline = selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline == null || !iCreatingRoom;
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                xSnap = null;
                ySnap = null;
                return useTemporaryEditablePolyline;
            }
            CalcSnapToGuidelines(vm, !useTemporaryEditablePolyline, !useTemporaryEditablePolyline ? selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline.Properties.Points.Length - 1 : 0, null, useTemporaryEditablePolyline ? 2 : 10, point, out xSnap, out ySnap);
            return useTemporaryEditablePolyline;
        }

        /// <summary>
        /// Builds sets of x and y guideline values from every wall corner of every room on the
        /// floor except skipRoom, which is matched by reference; these corners pass through
        /// TransformByRealScale. When asked, it also adds the temporary polyline's points as
        /// stored, except index skipHandleNr. The HashSets drop duplicate coordinates.
        /// </summary>
        internal static void CalcSnapToGuidelines(HomeDrawingViewModel vm, bool useTemporaryEditablePolyline, int skipHandleNr, Room skipRoom, double snapTreshold, Point point, out double? xSnap, out double? ySnap)
        {
            //Prepare guidelines (horizontal and vertical), based on existing polylines and temporary editable polyline
            FloorViewModel selectedFloor = vm.SelectedFloorViewModel;
            var xHintLines = new HashSet<double>();
            var yHintLines = new HashSet<double>();
            foreach (var roomModel in selectedFloor.FloorModel.Rooms)
            {
                if (skipRoom != null && ReferenceEquals(skipRoom, roomModel))
                {
                    continue;
                }
                foreach (var wallPoint in roomModel.Walls.Points)
                {
                    Point p = vm.DTP.TransformByRealScale(wallPoint);
                    xHintLines.Add(p.X);
                    yHintLines.Add(p.Y);
                }
            }
            if (useTemporaryEditablePolyline)
            {
                var pts = selectedFloor.EditableRoomViewModel.TemporaryEditablePolyline.Properties.Points.ToArray();
                for (int idx = 0; idx < pts.Length; idx++)
                {
                    if (idx == skipHandleNr) continue;
                    xHintLines.Add(pts[idx].X);
                    yHintLines.Add(pts[idx].Y);
                }
            }

            //Based on guidelines and app settings treshold value, calculate the next x and y values to snap to
            double xPos = point.X;
            double yPos = point.Y;
            xSnap = null;
            ySnap = null;
            // x and y snap independently to the nearest value in each set. With point.X 103,
            // guides 100 and 110 and threshold 10, the distances are 3 and 7, so xSnap becomes
            // 100; with threshold 2 it stays null. An empty set leaves the distance at MaxValue,
            // so nothing snaps. On equal distances the first value enumerated wins, because the
            // test is strict.
            double xd = double.MaxValue, yd = double.MaxValue;
            double xPrev = 0, yPrev = 0;
            foreach (var xh in xHintLines)
            {
                double h = (double)xh;
                if (System.Math.Abs(h - xPos) < xd)
                {
                    xd = System.Math.Abs(h - xPos);
                    xPrev = h;
                }
            }
            foreach (var yh in yHintLines)
            {
                double h = (double)yh;
                if (System.Math.Abs(h - yPos) < yd)
                {
                    yd = System.Math.Abs(h - yPos);
                    yPrev = h;
                }
            }
            if (xd <= snapTreshold)
            {
                xSnap = xPrev;
            }
            if (yd <= snapTreshold)
            {
                ySnap = yPrev;
            }
        }
    }
}
