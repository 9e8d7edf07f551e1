using System.Linq;
using System.Windows;
using WELLERO.Model;

namespace VelviBex.ViewModel.Tools
{
    /// <summary>
    /// Deletes the mobile display grid under a main-button press after confirmation, together with
    /// the elements placed in its cells; the pointer tool is selected again after the release.
    /// </summary>
    public class EditToolMobileDeleter : EditTool
    {
        public override void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            if (button != PointerButtonsEnum.Main || vm.SelectedFloorViewModel == null)
                return;

            MobileDisplayProperties grid = vm.GetMobileFromPoint(point);
            if (grid == null)
                return;

            var ea = new HomeDrawingViewModel.EventBroker.AskForMobileGridDeleteEventArgs();
            vm.Events.FireAskForMobileGridDelete(ea);
            if (!ea.DoDeleteMobileGrid)
                return;

            // The cell elements go first, as when a floor is removed, so none is left pointing
            // at the removed grid.
            foreach (VEInVDProperties ve in grid.AttachedVeProperties.Values.ToList())
            {
                vm.RemoveVectorElementFromCurrentlySelectedFloor(ve);
            }
            vm.Events.SuggestInvalidateForDeleted(grid);
            vm.Correlations.RemoveObjectById(grid.StandardROMObjectProperties.ObjectId);
            grid.Clear();
        }

        public override void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
        }

        public override void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            if (button == PointerButtonsEnum.Main)
                vm.SelectPointerTool();
        }
    }
}
