/*
 * Moves or reshapes a room on the selected floor, and moves or renames its name label, by working
 * on a temporary editable polyline that stands in for the hidden room. A press hits a handle or
 * the name of the room already selected; otherwise it picks a new room under the pointer and
 * starts a whole-room move. The SelectionMode chosen at press then decides what each move does to
 * the temporary visuals, which live in real-scale display coordinates and can snap to other rooms'
 * wall points. Release writes the points back in model coordinates, adds the name offset and
 * requests a redraw. The room stays selected for the next press.
 */
using WELLERO.Visuals.Editable;
using WELLERO.PropertiesOfVisuals;
using VelviBex.Model;
using VelviBex.ViewModel.DisplayTransformationParameters;
using VelviBex.Utils;
using System.Windows;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using Math = System.Math;

namespace VelviBex.ViewModel.Tools
{
    public class EditToolRoomMoverEditer : EditToolMoverBase
    {
        /// <summary>
        /// Set at each press and read by PointerMove and PointerButtonUp; None after a press means
        /// nothing was hit.
        /// </summary>
        private enum SelectionMode
        {
            None, RoomMove, RoomEdit, NameMove, NameEdit
        };

        /// <summary>
        /// Milliseconds allowed between two presses on the name for the second press to count as a
        /// rename.
        /// </summary>
        private const int NameDoubleClickDelay = 250;

        private SelectionMode iSelectMode = SelectionMode.None;
        private Room iSelectedRoom = null;
        /// <summary>
        /// Handle index from MakeHitTest; only values above zero count as a handle hit.
        /// </summary>
        private int iMovedHandle;
        /// <summary>
        /// Set by any drag or by a rename double press; release writes the room back only when this
        /// is true.
        /// </summary>
        private bool iRoomModified;
        /// <summary>
        /// Pointer position of the press that started a room move; move offsets are measured from
        /// it.
        /// </summary>
        private Point iRoomMoveClickPoint;
        /// <summary>
        /// Display-space translation already applied to the temporary visuals during the current
        /// room move, so each move applies only the remainder.
        /// </summary>
        private double iRoomMoveCurrentXTranslation;
        private double iRoomMoveCurrentYTranslation;
        /// <summary>
        /// Name offset accumulated in display units during one drag; release converts it to model
        /// units, adds it to the room and clears it.
        /// </summary>
        double iNameTranslationX;
        double iNameTranslationY;
        /// <summary>
        /// Tick count of the last press on the name, compared against the next press.
        /// </summary>
        private int iLastClickMS;

        public override void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            // Each press starts out unmodified, so a plain click without a drag writes nothing
            // back at release.
            iRoomModified = false;
            iSelectMode = SelectionMode.None;
            FloorViewModel fvm = vm.SelectedFloorViewModel;
            Point realPoint = vm.DTP.TransformByRealScale(point);


            // Handles and the name are tried first, and only on the room already selected; the
            // room search below runs only when neither is hit.
            EditablePolyline temporaryEditablePolyline = fvm.EditableRoomViewModel.TemporaryEditablePolyline;
            if (iSelectedRoom != null &&
                temporaryEditablePolyline != null &&
                temporaryEditablePolyline.IsSelected)
            {
                // These hit tests use the real-scale point, whereas the room search below tests
                // the raw pointer point.
                iMovedHandle = temporaryEditablePolyline.MakeHitTest(realPoint);
                if (iMovedHandle > 0)
                {
                    PointerDown(vm, point);
                    IsInUse = true;
                    vm.Events.SuggestPointerCapture();
                    iSelectMode = SelectionMode.RoomEdit;
                }
                else if (fvm.EditableRoomViewModel.TemporaryTransformableName != null &&
                    fvm.EditableRoomViewModel.TemporaryTransformableName.Properties.BoundingRect.Contains(realPoint))
                {
                    // The point lies inside the name's bounding rectangle, so the name offset
                    // starts from zero for this drag.
                    PointerDown(vm, point);
                    IsInUse = true;
                    iNameTranslationX = 0.0;
                    iNameTranslationY = 0.0;
                    // The tick difference wraps with the counter, and a negative difference counts
                    // as too long. A second press within 250 ms switches to rename mode.
                    if (unchecked((uint)(Environment.TickCount - iLastClickMS)) < NameDoubleClickDelay)
                    {
                        iSelectMode = SelectionMode.NameEdit;
                        // Marking the room modified lets release carry out the rename even if the
                        // pointer never moves.
                        iRoomModified = true;
                    }
                    iLastClickMS = Environment.TickCount;
                    vm.Events.SuggestPointerCapture();
                    // A single press, or a second one after the delay, drags the name instead.
                    if (iSelectMode != SelectionMode.NameEdit) iSelectMode = SelectionMode.NameMove;
                }
            }

            if (iSelectMode == SelectionMode.None)
            {
                // Nothing of the current selection was hit, so it is restored and dropped before a
                // new room is looked for; a press on empty space leaves no room selected.
                UnselectAll(vm);

                ObservableCollection<Room> rooms = fvm.FloorModel.Rooms;
                for (int i = 0; i < rooms.Count; i++)
                {
                    if (!rooms[i].Visible) continue;

                    if (rooms[i].Walls.Contains(point))
                    {
                        PointerDown(vm, point);
                        IsInUse = true;
                        vm.Events.SuggestPointerCapture();
                        iSelectedRoom = rooms[i];
                        // The move starts with zero translation applied, measured from this press
                        // point.
                        iRoomMoveClickPoint = point;
                        iRoomMoveCurrentXTranslation = 0.0;
                        iRoomMoveCurrentYTranslation = 0.0;
                        AttachScreenVisuals(vm, fvm);
                        // The room is hidden after its temporary copy has been attached, so only
                        // the copy is drawn while it moves.
                        iSelectedRoom.Visible = false;
                        vm.Events.SuggestInvalidateForHidden(iSelectedRoom);
                        iSelectMode = SelectionMode.RoomMove;
                        break;
                    }
                }
            }
        }

        private void AttachScreenVisuals(HomeDrawingViewModel vm, FloorViewModel fvm)
        {
            fvm.EditableRoomViewModel.AttachTemporaryEditablePolyline(iSelectedRoom.Walls, iSelectedRoom.CreateNameProperties());
            // Scaling around the origin by AsRealScale turns the copy's model coordinates into
            // real-scale display coordinates; release reverses this with AsRealInversedScale.
            fvm.EditableRoomViewModel.TemporaryEditablePolyline.Scale(vm.DTP.AsRealScale, vm.DTP.AsRealScale, 0, 0);
            if (fvm.EditableRoomViewModel.TemporaryTransformableName != null)
            {
                fvm.EditableRoomViewModel.TemporaryTransformableName.Scale(vm.DTP.AsRealScale, vm.DTP.AsRealScale, 0, 0);
                // The name frame is scaled together with the name so the two stay aligned.
                fvm.EditableRoomViewModel.TemporaryTransformableNameRect.Scale(vm.DTP.AsRealScale, vm.DTP.AsRealScale, 0, 0);
            }
        }

        public override void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            if (IsInUse)
            {
                if (button == PointerButtonsEnum.Main)
                {
                    PointerMove(vm, point);
                    FloorViewModel fvm = vm.SelectedFloorViewModel;
                    EditablePolyline transformablePolyline = fvm.EditableRoomViewModel.TemporaryEditablePolyline;
                    if (transformablePolyline != null)
                    {
                        // Room movement.
                        if (iSelectMode == SelectionMode.RoomMove)
                        {
                            // The snap may shift tmpPoint so that a wall point of the moved room
                            // lands on another room's coordinate; the shifted pointer then drives
                            // the translation.
                            Point tmpPoint = point;
                            double? xSnap, ySnap;
                            CalcSnapToGuidelinesForWholeRoom(vm, ref tmpPoint, out xSnap, out ySnap);
                            vm.Events.DoSnapToGuidelines(xSnap, ySnap, false);
                            tmpPoint = vm.DTP.TransformByRealScale(tmpPoint);
                            double x = tmpPoint.X - vm.DTP.TransformByRealScale(iRoomMoveClickPoint).X;
                            double y = tmpPoint.Y - vm.DTP.TransformByRealScale(iRoomMoveClickPoint).Y;
                            // Example: with the press mapped to x 50 and the pointer at 70, x is
                            // 20; if 15 was applied before, xDiff is 5 and the applied total
                            // becomes 20, so the copy always sits at the pointer's offset from the
                            // press.
                            double xDiff = x - iRoomMoveCurrentXTranslation;
                            double yDiff = y - iRoomMoveCurrentYTranslation;
                            iRoomMoveCurrentXTranslation += xDiff;
                            iRoomMoveCurrentYTranslation += yDiff;
                            transformablePolyline.Translate(xDiff, yDiff);
                            if (fvm.EditableRoomViewModel.TemporaryTransformableName != null)
                            {
                                fvm.EditableRoomViewModel.TemporaryTransformableName.Translate(xDiff, yDiff);
                                fvm.EditableRoomViewModel.TemporaryTransformableNameRect.Translate(xDiff, yDiff);
                            }
                            // Items attached to the room are moved in model units, so the display
                            // step is multiplied by AsRealInversedScale.
                            vm.SelectedFloorViewModel.TranslateChildrenOf(iSelectedRoom, xDiff * vm.DTP.AsRealInversedScale, yDiff * vm.DTP.AsRealInversedScale);
                            iRoomModified = true;
                        }
                        // Room edit.
                        if (iSelectMode == SelectionMode.RoomEdit && iMovedHandle > 0)
                        {
                            // Starts from the handle's current position; each axis is then
                            // replaced by the snap value if one was found, or else by the pointer
                            // position.
                            Point tmpPoint = transformablePolyline.GetHandle(iMovedHandle);
                            point = vm.DTP.TransformByRealScale(point);
                            double? xSnap, ySnap;
                            // The snap search uses the real-scale pointer, which is the same space
                            // as the handle.
                            CalcSnapToGuidelines(vm, out xSnap, out ySnap, point);
                            if (xSnap != null) tmpPoint.X = xSnap.Value;
                            else tmpPoint.X = point.X;
                            if (ySnap != null) tmpPoint.Y = ySnap.Value;
                            else tmpPoint.Y = point.Y;
                            vm.Events.DoSnapToGuidelines(xSnap, ySnap, false);
                            transformablePolyline.MoveHandleTo(tmpPoint, iMovedHandle);
                            iRoomModified = true;
                        }

                        // Moving room name.
                        if (iSelectMode == SelectionMode.NameMove)
                        {
                            // Takes the base mover's last display step, then zeroes any axis whose
                            // step would carry a name edge onto or past the polyline's bounding
                            // box. Example: a name left edge at 12, a box left edge at 10 and a
                            // step of -3 give 9, which is at or below 10, so the x step becomes 0;
                            // a positive step is still allowed.
                            double xDiff = LastDisplayDiffX;
                            double yDiff = LastDisplayDiffY;
                            double minX = fvm.EditableRoomViewModel.TemporaryEditablePolyline.Properties.BoundingRect.Left;
                            double minY = fvm.EditableRoomViewModel.TemporaryEditablePolyline.Properties.BoundingRect.Top;
                            double maxX = fvm.EditableRoomViewModel.TemporaryEditablePolyline.Properties.BoundingRect.Right;
                            double maxY = fvm.EditableRoomViewModel.TemporaryEditablePolyline.Properties.BoundingRect.Bottom;
                            if (fvm.EditableRoomViewModel.TemporaryTransformableName.Properties.Left + xDiff <= minX && xDiff < 0.0) { xDiff = 0.0; }
                            if (fvm.EditableRoomViewModel.TemporaryTransformableName.Properties.Right + xDiff >= maxX && xDiff > 0.0) { xDiff = 0.0; }
                            if (fvm.EditableRoomViewModel.TemporaryTransformableName.Properties.Top + yDiff <= minY && yDiff < 0.0) { yDiff = 0.0; }
                            if (fvm.EditableRoomViewModel.TemporaryTransformableName.Properties.Bottom + yDiff >= maxY && yDiff > 0.0) { yDiff = 0.0; }
                            // Only the clamped steps are summed, so the stored offset matches what
                            // was drawn.
                            iNameTranslationX += xDiff;
                            iNameTranslationY += yDiff;
                            fvm.EditableRoomViewModel.TemporaryTransformableName.Translate(xDiff, yDiff);
                            fvm.EditableRoomViewModel.TemporaryTransformableNameRect.Translate((xDiff), (yDiff));
                            iRoomModified = true;
                        }
                    }
                }
            }
        }

        public override void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            PointerUp(vm, point);
            IsInUse = false;
            vm.Events.SuggestPointerRelease();

            FloorViewModel fvm = vm.SelectedFloorViewModel;

            // A release with no changes, no selected room or no temporary polyline writes nothing.
            if (iRoomModified && iSelectedRoom != null && fvm.EditableRoomViewModel.TemporaryEditablePolyline != null)
            {
                // The copy is scaled back to model units only long enough to clone its points,
                // then returned to display scale so it keeps matching the screen.
                fvm.EditableRoomViewModel.TemporaryEditablePolyline.Scale(vm.DTP.AsRealInversedScale, vm.DTP.AsRealInversedScale, 0.0, 0.0);
                PropertiesOfPolyline newProperties = fvm.EditableRoomViewModel.TemporaryEditablePolyline.Properties.CloneAsPropertiesOfPolyline();
                fvm.EditableRoomViewModel.TemporaryEditablePolyline.Scale(vm.DTP.AsRealScale, vm.DTP.AsRealScale, 0.0, 0.0);
                iSelectedRoom.Walls.Points = newProperties.Points;
                // For a rename, the event is raised first, and the temporary visuals are then
                // rebuilt from the room so they show the name as it stands after the event.
                if (iSelectMode == SelectionMode.NameEdit)
                {
                    vm.Events.SuggestSetRoomName(new HomeDrawingViewModel.EventBroker.SetRoomNameSuggestedEventArgs() { Room = iSelectedRoom });
                    fvm.EditableRoomViewModel.DettachTemporaryEditablePolyline();
                    AttachScreenVisuals(vm, fvm);
                }
                // The display offset is converted to model units and truncated toward zero by the
                // short cast, and the checked sum throws OverflowException if the result leaves
                // the short range. Example: 40 display units at an inverse scale of 0.5 add 20.
                iSelectedRoom.NameTranslationX = checked((short)(iSelectedRoom.NameTranslationX + (short)(iNameTranslationX * vm.DTP.AsRealInversedScale)));
                iSelectedRoom.NameTranslationY = checked((short)(iSelectedRoom.NameTranslationY + (short)(iNameTranslationY * vm.DTP.AsRealInversedScale)));
                // The room is reported as deleted and then as added again, one pair of
                // invalidations for its changed geometry.
                vm.Events.SuggestInvalidateForDeleted(iSelectedRoom);
                vm.Events.SuggestInvalidateForAdded(iSelectedRoom);
                vm.Events.DoSnapToGuidelines(null, null, false); // Remove possibly present lines.
            }

            // A room picked earlier stays selected with its copy shown, so the next press can hit
            // its handles or name; with no room selected the pointer tool takes over.
            if (iSelectedRoom == null) vm.SelectPointerTool();
            iSelectMode = SelectionMode.None;
            iRoomModified = false;
            iNameTranslationX = 0.0;
            iNameTranslationY = 0.0;
        }

        internal void UnselectAll(HomeDrawingViewModel vm)
        {
            // The room is made visible again before its copy is detached.
            if (iSelectedRoom != null)
            {
                iSelectedRoom.Visible = true;
                vm.Events.SuggestInvalidateForShown(iSelectedRoom);
            }

            iSelectedRoom = null;

            FloorViewModel fvm = vm.SelectedFloorViewModel;

            if (fvm != null)
            {
                fvm.EditableRoomViewModel.DettachTemporaryEditablePolyline();
            }

            ResetState();
        }

        private void ResetState()
        {
            iSelectMode = SelectionMode.None;
            iSelectedRoom = null;
            iRoomModified = false;
        }

        /// <summary>
        /// Snaps a single handle. Holding Control alone, with no other modifier, turns snapping
        /// off; the index passed on is one less than the handle number, and the tolerance is 10.
        /// </summary>
        private void CalcSnapToGuidelines(HomeDrawingViewModel vm, out double? xSnap, out double? ySnap, Point point)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                xSnap = null;
                ySnap = null;
                return;
            }
            EditToolRoom.CalcSnapToGuidelines(vm, true, iMovedHandle - 1, iSelectedRoom, 10.0, point, out xSnap, out ySnap);
        }

        /// <summary>
        /// Works on each axis separately: every point of the room's copy, placed where this pointer
        /// would put it, is compared with every distinct wall coordinate of the other rooms, and
        /// the closest pair wins.
        /// </summary>
        private void CalcSnapToGuidelinesForWholeRoom(HomeDrawingViewModel vm, ref Point point, out double? xSnap, out double? ySnap)
        {
            // snap tolerance is in device coordinates
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                xSnap = null;
                ySnap = null;
                return;
            }

            FloorViewModel fvm = vm.SelectedFloorViewModel;
            // cache dtp coordinates to be compared
            // Then find the one that should be snapped to, if any.
            HashSet<double> xSet = new HashSet<double>();
            // The sets drop repeated coordinates; with no other rooms both stay empty, the gaps
            // stay at MaxValue and no snap is found.
            HashSet<double> ySet = new HashSet<double>();
            foreach (Room r in fvm.FloorModel.Rooms)
            {
                if (ReferenceEquals(iSelectedRoom, r)) continue;
                foreach (Point p in r.Walls.Points)
                {
                    // convert points in dtp
                    Point dtpPoint = vm.DTP.TransformByRealScale(p);
                    xSet.Add(dtpPoint.X);
                    ySet.Add(dtpPoint.Y);
                }
            }

            EditablePolyline transformablePolyline = fvm.EditableRoomViewModel.TemporaryEditablePolyline;

            xSnap = null;
            ySnap = null;
            double xCompDiff = Double.MaxValue;
            double yCompDiff = Double.MaxValue;
            double xSnapTmp = 0;
            double ySnapTmp = 0;
            double xPointAdjust = 0;
            double yPointAdjust = 0;
            // Each copy point already includes the applied translation, so subtracting that and
            // adding the pointer's offset from the press gives where the point would land after
            // this move.
            foreach (Point p in transformablePolyline.Properties.Points)
            {
                // dtp point being currently moved
                double x = p.X + (
                        vm.DTP.TransformByRealScale(point).X - vm.DTP.TransformByRealScale(iRoomMoveClickPoint).X
                        ) - iRoomMoveCurrentXTranslation;
                double y = p.Y + (
                        vm.DTP.TransformByRealScale(point).Y - vm.DTP.TransformByRealScale(iRoomMoveClickPoint).Y
                        ) - iRoomMoveCurrentYTranslation;

                foreach (double z in xSet)
                {
                    double q = z;
                    // The strict comparison keeps the first of several equally close coordinates,
                    // and the smallest gap is tracked across all points of the room, not per
                    // point.
                    if (Math.Abs(q - x) < xCompDiff)
                    {
                        xCompDiff = Math.Abs(q - x);
                        xSnapTmp = q;
                        xPointAdjust = q - x;
                    }
                }
                foreach (double z in ySet)
                {
                    double q = z;
                    if (Math.Abs(q - y) < yCompDiff)
                    {
                        yCompDiff = Math.Abs(q - y);
                        ySnapTmp = q;
                        yPointAdjust = q - y;
                    }
                }
            }
            // Example: a moved point at 100 and another room's wall at 104 give a gap of 4, so
            // xSnap becomes 104 and the pointer shifts by 4 display units converted back with
            // AsRealInversedScale.
            if (xCompDiff <= 10.0)
            {
                // x was adjusted
                xSnap = xSnapTmp;
                point.X = point.X + (xPointAdjust * vm.DTP.AsRealInversedScale);
            }
            if (yCompDiff <= 10.0)
            {
                // y was adjusted
                ySnap = ySnapTmp;
                point.Y = point.Y + (yPointAdjust * vm.DTP.AsRealInversedScale);
            }
        }
    }
}
