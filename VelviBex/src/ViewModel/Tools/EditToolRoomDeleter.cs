/*
 * Lets the user pick a room on the selected floor and confirm whether to delete it. A press on a
 * visible room hides the room and puts a firebrick-coloured temporary polyline of its walls in its
 * place. Moves only pass the pointer on to the base mover. Release raises an event asking for
 * confirmation, then either removes the room or makes it visible again. The picked room lives in
 * iSelectedRoom from press to release, and control returns to the pointer tool once no room is
 * left selected.
 */
using VelviBex.Model;
using VelviBex.ViewModel.DisplayTransformationParameters;
using VelviBex.Utils;
using System.Windows;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace VelviBex.ViewModel.Tools
{
    public class EditToolRoomDeleter : EditToolMoverBase
    {
        /// <summary>
        /// Room picked at press and kept hidden until release; null when nothing is picked.
        /// </summary>
        private Room iSelectedRoom = null;

        public override void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            FloorViewModel fvm = vm.SelectedFloorViewModel;

            // Restores and forgets any room left over from an earlier press before the search, so
            // this tool keeps at most one room hidden.
            UnselectAll(vm);

            ObservableCollection<Room> rooms = fvm.FloorModel.Rooms;
            // Rooms are tested in collection order, and the first visible one whose walls contain
            // the point wins; hidden rooms are skipped.
            for (int i = 0; i < rooms.Count; i++)
            {
                if (!rooms[i].Visible) continue;

                if (rooms[i].Walls.Contains(point))
                {
                    PointerDown(vm, point);
                    IsInUse = true;
                    vm.Events.SuggestPointerCapture();
                    iSelectedRoom = rooms[i];
                    AttachScreenVisuals(vm, fvm);
                    // The real room is hidden only after the temporary polyline has been attached,
                    // so the copy is what stays on screen.
                    iSelectedRoom.Visible = false;
                    vm.Events.SuggestInvalidateForHidden(iSelectedRoom);
                    break;
                }
            }
        }

        private void AttachScreenVisuals(HomeDrawingViewModel vm, FloorViewModel fvm)
        {
            // The temporary polyline starts out in the room's model coordinates; the Scale calls
            // below, centred on the origin, bring it and the name to display scale.
            fvm.EditableRoomViewModel.AttachTemporaryEditablePolyline(iSelectedRoom.Walls, iSelectedRoom.CreateNameProperties());
            SolidColorBrush scb = new SolidColorBrush(Colors.Firebrick);
            fvm.EditableRoomViewModel.TemporaryEditablePolyline.SetOverrideExternalHandleBrush(scb);
            fvm.EditableRoomViewModel.TemporaryEditablePolyline.SetOverrideInternalHandleBrush(scb);
            fvm.EditableRoomViewModel.TemporaryEditablePolyline.Properties.Pen = new Pen(Brushes.Firebrick, fvm.EditableRoomViewModel.TemporaryEditablePolyline.Properties.Pen.Thickness);
            fvm.EditableRoomViewModel.TemporaryEditablePolyline.Scale(vm.DTP.AsRealScale, vm.DTP.AsRealScale, 0, 0);
            if (fvm.EditableRoomViewModel.TemporaryTransformableName != null)
            {
                fvm.EditableRoomViewModel.TemporaryTransformableName.Scale(vm.DTP.AsRealScale, vm.DTP.AsRealScale, 0, 0);
                // The name's frame rectangle is hidden here rather than scaled.
                fvm.EditableRoomViewModel.TemporaryTransformableNameRect.Properties.Visible = false;
            }
        }

        public override void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            if (IsInUse)
            {
                if (button == PointerButtonsEnum.Main)
                {
                    PointerMove(vm, point);
                }
            }
        }

        public override void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            PointerUp(vm, point);
            IsInUse = false;
            vm.Events.SuggestPointerRelease();
            FloorViewModel fvm = vm.SelectedFloorViewModel;

            // A release without a hit, or after the temporary polyline is gone, skips the
            // confirmation question.
            if (iSelectedRoom != null && fvm.EditableRoomViewModel.TemporaryEditablePolyline != null)
            {
                HomeDrawingViewModel.EventBroker.AskForRoomDeleteEventArgs ea = new HomeDrawingViewModel.EventBroker.AskForRoomDeleteEventArgs();
                // DoDeleteRoom is read only after this call returns, so the answer has to be set
                // during the event.
                vm.Events.FireAskForRoomDelete(ea);
                // The temporary polyline is detached whatever the answer, before the room is
                // either removed or shown again.
                fvm.EditableRoomViewModel.DettachTemporaryEditablePolyline();
                if (ea.DoDeleteRoom)
                {
                    vm.RemoveRoomFromCurrentlySelectedFloor(iSelectedRoom);
                }
                else
                {
                    iSelectedRoom.Visible = true;
                    vm.Events.SuggestInvalidateForShown(iSelectedRoom);
                }
                iSelectedRoom = null;
            }

            // A release without a hit, and every answered question, leaves no room selected, so
            // the tool switches back to the pointer tool.
            if (iSelectedRoom == null) vm.SelectPointerTool();
        }

        /// <summary>
        /// With no room picked, only the detach and the reset run; a null selected floor skips the
        /// detach.
        /// </summary>
        internal void UnselectAll(HomeDrawingViewModel vm)
        {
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
            iSelectedRoom = null;
        }
    }
}
