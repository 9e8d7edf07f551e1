/*
 * Drags the special vector elements attached to the selected floor's vector drawing. A press finds
 * the first such element whose bounding rectangle contains the point, clears the parent pointer
 * tool's selection and captures the pointer. Each move then shifts that element's stored position
 * by the base mover's real-space step and requests a redraw. HitTest answers the same containment
 * question without starting a drag, and the parent tool is supplied at construction.
 */
using System.Windows;
using WELLERO.Model;
using VelviBex.ViewModel.DisplayTransformationParameters;
using VelviBex.Utils;
using System.Collections.Generic;


namespace VelviBex.ViewModel.Tools
{
    public class EditToolSpecialVEMover : EditToolMoverBase
    {
        /// <summary>
        /// Element being dragged; it stays set after release and is replaced only by the next press
        /// that hits an element.
        /// </summary>
        private SpecialVEProperties iSpecialVE;
        private readonly EditToolPointer iParentToolPointer;
        
        public EditToolSpecialVEMover(EditToolPointer parentToolPointer)
        {
            this.iParentToolPointer = parentToolPointer;
        }

        public override void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            // A press that hits no element changes nothing and leaves IsInUse false, so later
            // moves are ignored.
            IEnumerable<SpecialVEProperties> allMovableSpecialVeProperties = GetAllMovableSpecialVeProperties(vm);
            foreach (SpecialVEProperties special in allMovableSpecialVeProperties)
            {
                if (special.BoundingRect.Contains(point))
                {
                    iParentToolPointer.UnselectAll(vm);
                    vm.Events.SuggestPointerCapture();
                    PointerDown(vm, point);
                    iSpecialVE = special;
                    IsInUse = true;
                    break;
                }
            }
        }

        private IEnumerable<SpecialVEProperties> GetAllMovableSpecialVeProperties(HomeDrawingViewModel vm)
        {
            FloorViewModel fvm = vm.SelectedFloorViewModel;
            List<SpecialVEProperties> tmp = new List<SpecialVEProperties>();

            // Collects the attached elements of every vector element in drawing order, so a press
            // picks the first match in that order.
            foreach (VEInVDProperties veInVD in fvm.FloorModel.VectorDrawing.VectorElements)
            {
                tmp.AddRange(veInVD.AllAttachedSpecialVEProperties);
            }
            return tmp;
        }

        public override void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            if (IsInUse && iSpecialVE != null)
            {
                if (button == PointerButtonsEnum.Main)
                {
                    PointerMove(vm, point);
                    // Each step is truncated toward zero by the short cast before it is added, so
                    // a step of 2.7 moves by 2; the checked cast throws OverflowException when the
                    // step or the new position leaves the short range.
                    iSpecialVE.StandardROMObjectProperties.PosX = checked((short)(iSpecialVE.StandardROMObjectProperties.PosX + (short)LastRealDiffX));
                    iSpecialVE.StandardROMObjectProperties.PosY = checked((short)(iSpecialVE.StandardROMObjectProperties.PosY + (short)LastRealDiffY));
                    vm.Events.SuggestInvalidateForMoved(iSpecialVE);
                }
            }
        }

        public override void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            PointerUp(vm, point);
            IsInUse = false;
            vm.Events.SuggestPointerRelease();
        }

        public bool HitTest(HomeDrawingViewModel vm, Point point)
        {
            FloorViewModel fvm = vm.SelectedFloorViewModel;

            // With no floor model there is nothing to hit, so the answer is false.
            if (fvm.FloorModel != null)
            {
                foreach (VEInVDProperties veInVD in fvm.FloorModel.VectorDrawing.VectorElements)
                {
                    foreach (SpecialVEProperties special in veInVD.AllAttachedSpecialVEProperties)
                    {
                        if (special.BoundingRect.Contains(point))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Places each attached element at the top-left corner of the cell rectangle whose index is
        /// its key, recomputes its bounding rectangle and requests a refresh; every key has to be a
        /// valid index into CellRectangles.
        /// </summary>
        private void MoveAllAtachedToMobile(MobileDisplayProperties mobileDisplayProperties, HomeDrawingViewModel vm)
        {
            List<Rect> cellRectangles = mobileDisplayProperties.CellRectangles;
            foreach (int cellIndex in mobileDisplayProperties.AttachedVeProperties.Keys)
            {
                double left = cellRectangles[cellIndex].Left;
                double top = cellRectangles[cellIndex].Top;
                VEInVDProperties attached = mobileDisplayProperties.AttachedVeProperties[cellIndex];
                attached.TranslateX = left;
                attached.TranslateY = top;
                attached.FixBoundingRect();
                vm.Events.SuggestInvalidateForRefresh(attached);
            }
        }
    }
}
