using System.Windows;

namespace VelviBex.ViewModel.Tools
{
    /// <summary>
    /// Creates a mobile display grid: a main-button press asks for the grid's size and description
    /// and places the new grid with its corner at the pointer, then the pointer tool is selected
    /// again.
    /// </summary>
    public class EditToolMobile : EditToolObject
    {
        public override void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            if (button != PointerButtonsEnum.Main || vm.SelectedFloorViewModel == null)
                return;

            var ea = new HomeDrawingViewModel.EventBroker.ChooseMobileGridPropertiesEventArgs();
            vm.Events.FireChooseMobileGridProperties(ea);
            if (!ea.WasCancel)
            {
                vm.CreateMobileDisplayProperties((short)point.X, (short)point.Y, ea.MobileGridConfigViewModel);
            }
            vm.SelectPointerTool();
        }

        public override void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
        }

        public override void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
        }
    }
}
