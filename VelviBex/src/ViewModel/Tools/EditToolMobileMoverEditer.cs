/*
 * Lets the user drag a mobile display element on the current floor together with everything
 * attached to it. PointerButtonDown picks the element under the pointer. PointerMove shifts that
 * element by the base class's last diff, re-places each attached VE at its cell rectangle, shifts
 * description displays, and marks the affected connections as moved. PointerButtonUp ends the drag
 * and returns to the pointer tool. IsInUse and selectedGrid carry the state from down to move, so
 * a move only acts after a successful hit.
 */
using System;
using System.Windows;
using VelviBex.Utils;
using VelviBex.Model;
using VelviBex.ViewModel.UndoRedo;
using WELLERO.Model;
using System.Collections.Generic;
using System.Linq;

namespace VelviBex.ViewModel.Tools
{
    class EditToolMobileMoverEditer : EditToolMoverBase
    {
        /// <summary>
        /// Element grabbed on pointer-down. It stays null when nothing was hit and is cleared on
        /// pointer-up, so PointerMove depends on IsInUse being set at the same time as this field.
        /// </summary>
        private MobileDisplayProperties selectedGrid;

        public override void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            IEnumerable<MobileDisplayProperties> FieldEditers = vm.GetAllMobileDisplayPropertiesOnCurrentFloor();
            int levelObjId = vm.SelectedFloorViewModel.FloorModel.StandardROMObjectProperties.ObjectId;

            // Elements are tested in enumeration order and the loop stops at the first bounding
            // rect that contains the point, so among overlapping elements the earliest one wins.
            // If nothing is hit, IsInUse stays false and no element is selected.
            foreach (MobileDisplayProperties grid in FieldEditers)
            {
                if (grid.BoundingRect.Contains(point))
                {
                    IsInUse = true;
                    vm.Events.SuggestPointerCapture();
                    // Hands the start point to the base-class drag handling before the element is
                    // recorded.
                    PointerDown(vm, point);
                    vm.Events.SuggestPointerCapture();
                    selectedGrid = grid;
                    break;
                }
            }
        }

        public override void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            // Ignores moves unless a drag is active and the main button is held.
            if (IsInUse && button == PointerButtonsEnum.Main)
            {
                // The base update supplies LastRealDiffX/Y, which the position changes below read,
                // so it has to run first.
                PointerMove(vm, point);

                // The diff is cast to short to match the type of PosX and PosY.
                selectedGrid.StandardROMObjectProperties.PosX += (short)LastRealDiffX;
                selectedGrid.StandardROMObjectProperties.PosY += (short)LastRealDiffY;

                vm.Events.SuggestInvalidateForMoved(selectedGrid);

                // Each key of AttachedVeProperties is used as an index into this list, so every
                // key must be a valid cell index.
                List<Rect> SwitchRectangles = selectedGrid.CellRectangles;

                foreach (int isk in selectedGrid.AttachedVeProperties.Keys)
                {
                    // Each attached VE is pinned to the top-left corner of its cell. Its bounding
                    // rect is then recomputed and its description displays are moved by the same
                    // diff.
                    double x = SwitchRectangles[isk].Left;
                    double y = SwitchRectangles[isk].Top;
                    VEInVDProperties iee = selectedGrid.AttachedVeProperties[isk];
                    iee.TranslateX = x;
                    iee.TranslateY = y;
                    iee.FixBoundingRect();
                    vm.Events.SuggestInvalidateForRefresh(iee);
                    MoveAllAttachedSpecialVeProperties(vm, iee);
                }

                // Second pass, for the wires. For each attached VE that has a connection
                // descriptor, every connection in both directions is marked Moved and added to one
                // invalidate event. Matching connections held by other descriptors are collected
                // so their icons can be synced.
                foreach (KeyValuePair<int, VEInVDProperties> kvp in (IDictionary<int, VEInVDProperties>)(selectedGrid.AttachedVeProperties))
                {
                    VEInVDProperties isk = kvp.Value;

                    if (vm.Correlations.Connections.ContainsKey(isk.StandardROMObjectProperties.ObjectId))
                    {
                        ConnectionDescriptor cd = vm.Correlations.Connections[isk.StandardROMObjectProperties.ObjectId];
                        HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs ea = new HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs();

                        IDictionary<MemCellsConnection, MemCellsConnection> cellsToUpdate = new Dictionary<MemCellsConnection, MemCellsConnection>();

                        foreach (MemCellsConnection cons in cd.InputToOutputConnections)
                        {
                            MemCellsConnection mc = cons;
                            mc.VisualRepresentationState = VisualRepresentationState.Moved;
                            ea.AddVisualRepresentation(mc);
                            // Passing false makes the search look at the other descriptors'
                            // OutputToInputConnections, the opposite direction from this list.
                            UpdateCellsOnDifferentFloors(vm, cellsToUpdate, cd, mc, false);
                        }

                        foreach (MemCellsConnection cons in cd.OutputToInputConnections)
                        {
                            MemCellsConnection mc = cons;
                            mc.VisualRepresentationState = VisualRepresentationState.Moved;
                            ea.AddVisualRepresentation(mc);
                            // Passing true searches the other descriptors'
                            // InputToOutputConnections.
                            UpdateCellsOnDifferentFloors(vm, cellsToUpdate, cd, mc, true);
                        }

                        vm.Events.SuggestInvalidate(ea);

                        // Runs after the invalidate is raised. Each matching connection in another
                        // descriptor takes the moved connection's source icon rect as its own
                        // target icon rect.
                        foreach (KeyValuePair<MemCellsConnection, MemCellsConnection> kvp2 in cellsToUpdate)
                        {
                            kvp2.Value.TargetStepsIconRect = kvp2.Key.SourceStepsIconRect;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only VEDescriptionDisplayVEProperties are shifted, but every attached special VE is
        /// invalidated.
        /// </summary>
        private void MoveAllAttachedSpecialVeProperties(HomeDrawingViewModel vm, VEInVDProperties ve)
        {
            foreach (SpecialVEProperties sve in ve.AllAttachedSpecialVEProperties)
            {
                if (sve is VEDescriptionDisplayVEProperties)
                {
                    sve.StandardROMObjectProperties.PosX += (short)LastRealDiffX;
                    sve.StandardROMObjectProperties.PosY += (short)LastRealDiffY;
                }
                vm.Events.SuggestInvalidateForMoved(sve);
            }
        }

        /// <summary>
        /// Scans every descriptor except movedCD, compared by reference, for connections with the
        /// same VisualRepresentationId as movedMemCell. The inputs flag selects which list is
        /// searched, and each match is recorded as the pair movedMemCell to match.
        /// </summary>
        private void UpdateCellsOnDifferentFloors(HomeDrawingViewModel vm, IDictionary<MemCellsConnection, MemCellsConnection> cellsToUpdate,
            ConnectionDescriptor movedCD, MemCellsConnection movedMemCell, bool inputs)
        {
            foreach (ConnectionDescriptor cd in vm.Correlations.Connections.Values)
            {
                if (object.ReferenceEquals(cd, movedCD))
                {
                    continue;
                }

                if (inputs)
                {
                    foreach (MemCellsConnection mc in cd.InputToOutputConnections)
                    {
                        if (mc.VisualRepresentationId == movedMemCell.VisualRepresentationId)
                        {
                            cellsToUpdate.Add(movedMemCell, mc);
                        }
                    }
                }
                else
                {
                    foreach (MemCellsConnection mc in cd.OutputToInputConnections)
                    {
                        if (mc.VisualRepresentationId == movedMemCell.VisualRepresentationId)
                        {
                            cellsToUpdate.Add(movedMemCell, mc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends the drag even when no element was hit and switches back to the pointer tool, so
        /// each use of this tool covers a single drag.
        /// </summary>
        public override void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            PointerUp(vm, point);
            IsInUse = false;
            vm.Events.SuggestPointerRelease();
            selectedGrid = null;
            vm.SelectPointerTool();
        }

	
	}
}
