/*
 * Adjusts the selected floor's schematic image while the main button is dragged. With Control
 * held, horizontal drag rotates the image; with Shift held, it scales the image; otherwise the
 * image follows the pointer on both axes. Press and release only capture and release the pointer
 * around the drag.
 */
using VelviBex.Model;
using VelviBex.ViewModel.DisplayTransformationParameters;
using VelviBex.Utils;
using System.Windows;
using System.Windows.Input;

namespace VelviBex.ViewModel.Tools
{
    public class EditToolSchematicImageAdjuster : EditToolMoverBase
    {
        public override void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            PointerDown(vm, point);
            IsInUse = true;
            vm.Events.SuggestPointerCapture();
        }

        public override void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            if (IsInUse)
            {
                if (button == PointerButtonsEnum.Main)
                {
                    PointerMove(vm, point);
                    FloorViewModel fvm = vm.SelectedFloorViewModel;

                    // Control is checked first, so Control with Shift rotates, and other modifiers
                    // held at the same time block neither mode. Example: a 20-unit step to the
                    // right rotates by 2 with Control, or scales by 0.1 with Shift.
                    if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    {
                        double adjustement = LastDisplayDiffX / 10.0;
                        fvm.FloorModel.SchematicImage.RotateBy(adjustement);
                    }
                    else if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                    {
                        double adjustement = LastDisplayDiffX / 200.0;
                        fvm.FloorModel.SchematicImage.ScaleBy(adjustement);
                    }
                    else
                    {
                        fvm.FloorModel.SchematicImage.MoveBy(LastDisplayDiffX, LastDisplayDiffY);
                    }
                }
            }
        }

        public override void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            PointerUp(vm, point);
            IsInUse = false;
            vm.Events.SuggestPointerRelease();
        }
    }
}
