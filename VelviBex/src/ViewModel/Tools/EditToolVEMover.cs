/*
 * Drags a visible vector element on the selected floor with the pointer. On release, the element
 * either docks into an empty cell of a mobile display, is reparented to the floor, or returns to
 * where the drag began. Button-down selects the first visible element whose fixed bounding rect
 * holds the point and passes that same point straight to the move handler. The first move records
 * the starting translation, hides the element and starts an adorner-layer preview. Later moves
 * shift the element and its attached special elements by the base class's last real delta.
 * Button-up ends the preview, picks the new parent and makes the selection and the element visible
 * again.
 */
using System;
using System.Linq;
using System.Windows;
using VelviBex.ViewModel;
using VelviBex.Utils;
using Utils;
using WELLERO.Model;
using WELLERO.Model.RESTRICTION;
using log4net;

namespace VelviBex.ViewModel.Tools
{
    // Tool to move VectorElements on the actual floor
    public class EditToolVEMover : EditToolMoverBase
    {
        /// <summary>
        /// Shared named logger; here it only records successful attachments to a mobile display
        /// cell.
        /// </summary>
        private static readonly ILog AppFlowLog = LogManager.GetLogger("CurrentAppFlowLog");

        /// <summary>
        /// Translation captured on the first move of a drag, restored on button-up when no new
        /// parent accepts the element.
        /// </summary>
        private double translateXOnCancel;
        private double translateYOnCancel;
        /// <summary>
        /// allowDrop and isOverMobile are rewritten on every move, so button-up judges the drop by
        /// the last pointer position seen while dragging.
        /// </summary>
        private bool allowDrop;
        private bool isOverMobile;
        private VEInVDProperties iSelectedVE;
        private readonly EditToolPointer iParentToolPointer;
        /// <summary>
        /// True from button-down until the first move has run, so the start-of-drag work happens
        /// once per drag.
        /// </summary>
        private bool iStartMoving;
        /// <summary>
        /// Parent looked up by the element's ParentId at button-down; if it is a mobile display,
        /// the element is detached from its cell before taking a new parent.
        /// </summary>
        private IRomObject previousParent = null;

        public EditToolVEMover(EditToolPointer parentToolPointer) : base()
        {
            iParentToolPointer = parentToolPointer;
        }

        public override void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            FloorViewModel floor = vm.SelectedFloorViewModel;
            // Elements are checked in collection order and the loop stops at the first one that
            // selects, so among overlapping elements the earliest listed wins.
            foreach (VEInVDProperties ve in floor.FloorModel.VectorDrawing.VectorElements)
            {
                if (!ve.Visible)
                    continue;

                if (ve.FixedBoundingRect.Contains(point))
                {
                    // Other selections are cleared before the base PointerDown records the start
                    // point. Pointer capture is then requested so moves outside the element keep
                    // arriving.
                    iParentToolPointer.UnselectAll(vm);
                    PointerDown(vm, point);
                    vm.Events.SuggestPointerCapture();
                    iSelectedVE = ve;
                    // If selection fails, the loop tries the next element containing the point and
                    // IsInUse stays false, so moves are ignored.
                    if (floor.SelectVE(iSelectedVE))
                    {
                        previousParent= floor.ParentHomeDrawingViewModel.Correlations.IdsToReferences[floor.SelectedVE.SelectedVE.StandardROMObjectProperties.ParentId];
                        floor.SelectedVE.SelectedVE.IsMovable = true;
                        IsInUse = true;
                        iStartMoving = true;
                        // An immediate move with the same point runs the start-of-drag setup
                        // (cancel position, hiding, preview) before any real pointer motion.
                        PointerMove(vm, button, point);
                        break;
                    }
                }
            }
        }

        public override void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            // Moves act only during a drag with the main button held, and only on an element
            // marked movable, which button-down does.
            if (IsInUse && iSelectedVE != null && button == PointerButtonsEnum.Main && iSelectedVE.IsMovable)
            {
                if (iStartMoving)
                {
                    translateXOnCancel = iSelectedVE.TranslateX;
                    translateYOnCancel = iSelectedVE.TranslateY;
                }
                EditTool.movingElement = true;

                FloorViewModel floor = vm.SelectedFloorViewModel;

                // The base PointerMove updates LastRealDiffX/Y, the real-unit distance since the
                // previous point, which drives the shifts below.
                PointerMove(vm, point);

                iSelectedVE.TranslateX += LastRealDiffX;
                iSelectedVE.TranslateY += LastRealDiffY;
                iSelectedVE.FixBoundingRect();

                // In a checked context, casting a delta outside the Int16 range (-32768..32767)
                // throws OverflowException instead of wrapping. Fractions are truncated toward
                // zero, so 3.7 becomes 3.
                checked
                {
                    MoveAllAttachedSpecialVeProperties(vm, (Int16)(LastRealDiffX), (Int16)(LastRealDiffY));
                }

                if (iStartMoving)
                {
                    iSelectedVE.Visible = false;
                    vm.Events.SuggestInvalidateForHidden(iSelectedVE);
                    // Adds the pointer's offset inside the fixed rect to the element's own
                    // bounding-rect origin, then converts by real scale for the preview. For
                    // example, BoundingRect.Left 10, point.X 150 and FixedBoundingRect.Left 100
                    // give 60.
                    var left = iSelectedVE.VE.BoundingRect.Left + point.X - iSelectedVE.FixedBoundingRect.Left;
                    var top = iSelectedVE.VE.BoundingRect.Top + point.Y - iSelectedVE.FixedBoundingRect.Top;
                    var distances = vm.DTP.TransformByRealScale(new Point(left, top));

                    var cpyargs = new HomeDrawingViewModel.EventBroker.StartMoveInAdornerLayerEventArgs()
                    {
                        SelectedVEVM = floor.SelectedVE,
                        TranslateVector = distances,
                    };
                    vm.Events.DoStartMoveInAdornerLayer(cpyargs);
                    iStartMoving = false;
                }

                // Stores the grid state for button-up; marking the cell under the point also
                // reports whether dropping this element's protocol there is allowed.
                isOverMobile = vm.SelectedFloorViewModel.IsOverMobileGrid(point, false);
                vm.SelectedFloorViewModel.MarkMobileGridCellIfPointIsOverOne(point, false, iSelectedVE.StandardROMObjectProperties.Protocol, out allowDrop); //enableds marking grid

                vm.Events.DoMoveInAdornerLayer();
                vm.RedrawAllConnectionsFor(iSelectedVE);

                // The selection wrapper is hidden whenever it shows again, so only the adorner
                // preview is drawn during the drag.
                if (floor.SelectedVE != null && floor.SelectedVE.Visible)
                {
                    floor.SelectedVE.Visible = false;
                    vm.Events.SuggestInvalidateForHidden(floor.SelectedVE);
                }
            }
        }

        /// <summary>
        /// Only description-display attachments have their position shifted, but every attached
        /// special element is invalidated.
        /// </summary>
        void MoveAllAttachedSpecialVeProperties(HomeDrawingViewModel vm, Int16 DiffX, Int16 DiffY)
        {
            foreach (SpecialVEProperties specialVe in iSelectedVE.AllAttachedSpecialVEProperties)
            {
                if (specialVe is VEDescriptionDisplayVEProperties)
                {
                    checked
                    {
                        specialVe.StandardROMObjectProperties.PosX += DiffX;
                        specialVe.StandardROMObjectProperties.PosY += DiffY;
                    }
                }
                vm.Events.SuggestInvalidateForMoved(specialVe);
            }
        }

        /// <summary>
        /// The drag is always ended and the pointer released, even when nothing was selected.
        /// </summary>
        public override void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            PointerUp(vm, point);
            IsInUse = false;
            iStartMoving = false;
            EditTool.movingElement = false;
            vm.Events.DoStopMoveInAdornerLayer();

            bool aloneClick = false;
            FloorViewModel floor = vm.SelectedFloorViewModel;
            if (floor.SelectedVE != null)
            {
                var hittedElement = floor.GetElementFromPoint(point);
                Int32 newParentId = 0;
                vm.SelectedFloorViewModel.ClearMobileGridCellMarkers();
                // A cell drop needs all three: over the mobile grid on the last move, the drop
                // allowed there, and a mobile display under the release point.
                if (isOverMobile && allowDrop && hittedElement is MobileDisplayProperties)
                {
                    MobileDisplayProperties parentOnClickMobile = null;
                    Int32 cellIndex = -1;
                    if (floor.ParentHomeDrawingViewModel.SelectMobileDisplayUnderPoint(point, out parentOnClickMobile, out cellIndex))
                    {
                        // A negative index or an occupied cell leaves newParentId at 0, so the
                        // element is restored below.
                        if (cellIndex >= 0)
                        {
                            if (parentOnClickMobile.IsCellEmpty(cellIndex))
                            {
                                if (previousParent is MobileDisplayProperties)
                                    (previousParent as MobileDisplayProperties).DetachVeFromCell(floor.SelectedVE.SelectedVE);
                                
                                Rect cell = parentOnClickMobile.CellRectangles[cellIndex];
                                // Remaining distance from the current translation to the cell
                                // origin, applied to attachments so they keep their relative
                                // offset. For example, cell.X 200 and TranslateX 185 give xrest
                                // 15.
                                var xrest = cell.X - floor.SelectedVE.SelectedVE.TranslateX;
                                var yrest = cell.Y - floor.SelectedVE.SelectedVE.TranslateY;

                                floor.SelectedVE.SelectedVE.TranslateX = cell.X;
                                floor.SelectedVE.SelectedVE.TranslateY = cell.Y;
                                iSelectedVE.FixBoundingRect();
                                checked
                                {
                                    MoveAllAttachedSpecialVeProperties(vm, (Int16)(xrest), (Int16)(yrest));
                                }
                               
                                parentOnClickMobile.AttachVeToCell(cellIndex, floor.SelectedVE.SelectedVE);
                                parentOnClickMobile.IndexOfCellMarkedForDrop = -1;//stops marking grid
                                vm.Events.SuggestInvalidateForRefresh(parentOnClickMobile);
                                vm.RedrawAllConnectionsFor(iSelectedVE);
                                AppFlowLog.Debug("Attached " + floor.SelectedVE.SelectedVE.ToShortString() + " On parent MobileDisplay. On parent Floor: " + parentOnClickMobile.Description);
                                newParentId = hittedElement.StandardROMObjectProperties.ObjectId;
                            }
                        }
                    }
                }
                else if (!isOverMobile)
                {
                    // Released away from any mobile grid: the element leaves its former cell and
                    // takes the floor's ObjectId as its parent. Over the grid but without a valid
                    // drop target, it falls through to restore.
                    if (previousParent is MobileDisplayProperties)
                        (previousParent as MobileDisplayProperties).DetachVeFromCell(floor.SelectedVE.SelectedVE);

                    newParentId = floor.FloorModel.StandardROMObjectProperties.ObjectId;
                }
                
                // newParentId stays 0 when no target accepted the drop.
                if (newParentId!= 0)
                {
                    floor.ParentHomeDrawingViewModel.Correlations.ChangeParentChildRelationShip(floor.SelectedVE.SelectedVE, newParentId);
                }
                else
                {
                    // Moves back to the translation recorded at drag start and shifts attachments
                    // by the same difference, so they follow the element home.
                    var x = iSelectedVE.TranslateX;
                    var y = iSelectedVE.TranslateY;
                    iSelectedVE.TranslateX = translateXOnCancel;
                    iSelectedVE.TranslateY = translateYOnCancel;
                    iSelectedVE.FixBoundingRect();
                    checked
                    {
                        MoveAllAttachedSpecialVeProperties(vm, (Int16)(translateXOnCancel - x), (Int16)(translateYOnCancel- y));
                    }

                    vm.RedrawAllConnectionsFor(iSelectedVE);
                }

                // Both the selection wrapper and the element were hidden during the move, so both
                // are shown again and refreshed.
                floor.SelectedVE.Visible = true;
                vm.Events.SuggestInvalidateForRefresh(floor.SelectedVE);

                floor.SelectedVE.SelectedVE.Visible = true;
                vm.Events.SuggestInvalidateForRefresh(floor.SelectedVE.SelectedVE);
            }
        
            vm.Events.SuggestPointerRelease();
            if (aloneClick)
            {
                iParentToolPointer.UnselectAll(vm);
            }
        }

        /// <summary>
        /// Uses the same visibility and containment test as button-down but selects nothing;
        /// returns false when the floor has no model.
        /// </summary>
        public bool HitTest(HomeDrawingViewModel vm, Point point)
        {
            FloorViewModel floor = vm.SelectedFloorViewModel;
            if (floor.FloorModel != null)
            {
                return floor.FloorModel.VectorDrawing.VectorElements.Where(ve => ve.Visible).Any(ve => ve.FixedBoundingRect.Contains(point));
            }
            
            return false;
        }

    }
}
