/*
 * Pointer tool that routes pointer events to three helpers in a fixed order: the connector, the VE
 * mover, then the special VE mover. On a press each helper is tried in turn, and the first that
 * reports IsInUse claims the gesture; if none does, the selection is cleared. On release only the
 * first busy helper in that order receives the event, while every helper receives every move. The
 * Delete key removes the connection of an input under the pointer, or else the selected VE.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using VelviBex.Mediator;
using VelviBex.Model;
using static VelviBex.Model.NotificationMessages;
using VelviBex.Utils;
using WELLERO;
using WELLERO.Model;
using log4net;

namespace VelviBex.ViewModel.Tools
{
    public class EditToolPointer : EditToolPointerBase
	{
		#region DATA MEMBERS

		private readonly EditToolConnector iConnector;
		private readonly EditToolVEMover iVEMover;
		private readonly EditToolSpecialVEMover iSpecialVEMover;

		#endregion

        /// <summary>
        /// Each helper gets this instance so it can call back into it, for example the connector
        /// calls UnselectAll when a drag starts.
        /// </summary>
        public EditToolPointer()
		{
			iSpecialVEMover = new EditToolSpecialVEMover(this);
			iVEMover = new EditToolVEMover(this);
			iConnector = new EditToolConnector(this);
		}

        /// <summary>
        /// Returns true when a helper took the press. Because the connector is tried first, a press
        /// on an input or output starts a connection before any mover can treat it as a move.
        /// </summary>
        protected override bool ProcessPointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
        	iConnector.PointerButtonDown(vm, button, point);
        	if (iConnector.IsInUse)
        	{
        		return true;
        	}

        	iVEMover.PointerButtonDown(vm, button, point);
			if (iVEMover.IsInUse)
			{
				return true;
			}

			iSpecialVEMover.PointerButtonDown(vm, button, point);
			if (iSpecialVEMover.IsInUse)
			{
				return true;
			}

			UnselectAll(vm);
			return false;
        }

        /// <summary>
        /// True while any helper is busy, or when any helper reports a hit at the point, checked in
        /// the same order as presses.
        /// </summary>
        protected override bool DoHitTest(HomeDrawingViewModel vm, Point point)
        {
            return iConnector.IsInUse 
                    || iConnector.HitTest(vm, point) 
                    || iVEMover.IsInUse 
                    || iVEMover.HitTest(vm, point) 
                    || iSpecialVEMover.IsInUse 
                    || iSpecialVEMover.HitTest(vm, point);
        }

        /// <summary>
        /// Every move goes to all three helpers whatever their state.
        /// </summary>
        protected override void ProcessPointerButtonMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
            iConnector.PointerMove(vm, button, point);
            iVEMover.PointerMove(vm, button, point);
            iSpecialVEMover.PointerMove(vm, button, point);
        }

        protected override bool ProcessPointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        {
        	if (iConnector.IsInUse)
        	{
        		iConnector.PointerButtonUp(vm, button, point);
        		return true;
        	}
        	if (iVEMover.IsInUse)
        	{
        		iVEMover.PointerButtonUp(vm, button, point);
        		return true;
        	}
        	if (iSpecialVEMover.IsInUse)
        	{
        		iSpecialVEMover.PointerButtonUp(vm, button, point);
        		return true;
        	}

        	return false;
        }

        /// <summary>
        /// Returns the tooltip of the element under the point, or null when the floor has no model
        /// or the element has no tooltip.
        /// </summary>
        protected override string GetTooltip(FloorViewModel fvm, Point point)
        {
			if (fvm.FloorModel != null)
			{
				VDProperties.DataOfElementUnderCursor data = fvm.FloorModel.VectorDrawing.GetDataOfElementUnderCursor(point, false);
				if (data.Tooltip != null)
					return data.Tooltip;
			}

        	return null;
        }

        public override void KeyDown(HomeDrawingViewModel vm, Key key, Point pointerPosition)
        {
			if (key == Key.Delete)
			{
				ProcessDelete(vm, pointerPosition);	
			}
        }

		internal void UnselectAll(HomeDrawingViewModel homeDrawingViewModel)
		{
			FloorViewModel floor = homeDrawingViewModel.SelectedFloorViewModel;
			if (floor != null)
			{
				floor.UnselectAllVE();
			}
		}

		public void FloorChangedDuringConnectionCreation(HomeDrawingViewModel vm, int floorNumber)
		{
			iConnector.FloorChanged(vm, floorNumber);
		}

		/// <summary>
		/// Delete on an input with a connection removes only that connection, then switches the
		/// hints from ready-to-delete to the plain input hint and reports success for 2 seconds.
		/// Only when no such connection was removed is the selected VE deleted.
		/// </summary>
		private void ProcessDelete(HomeDrawingViewModel vm, System.Windows.Point mousePos)
		{
			 if (vm.SelectedFloorViewModel == null)
				 return;

			 VDProperties.SelectorHelper helper = vm.SelectedFloorViewModel.FloorModel.VectorDrawing.SelectVisualUnderPoint(mousePos);
			 if (helper != null)
			 {
				 if (helper.VSE.Type == WELLERO.VectorSubElements.VectorSubElementType.Input)
				 {
					 int objId = helper.VE.StandardROMObjectProperties.ObjectId;
					 string vseName = helper.VSE.Name;
					 if (vm.RemoveInputConnection(objId, vseName))
					 {
						 AppFlowLog.Debug("Removed input connection on VE " + helper.VE.ToShortString() +
										  " and VSE " + helper.VSE.Name);
						 Mediator.Mediator.NotificationMessageSend(Hints.OnInputConnectedReadyToDelete(TimeSpan.Zero));
						 Mediator.Mediator.NotificationMessageSend(Hints.OnInput(TimeSpan.MaxValue));
						 Mediator.Mediator.NotificationMessageSend(
							 SuccessNotifies.SuccessfullyDeletedConnection(TimeSpan.FromSeconds(2)));
						 return;
					 }
				 }
			 }

			 if (vm.SelectedFloorViewModel.SelectedVE == null)
				 return;

			 // Currently only visual elements can be deleted
			 DeleteSelectedVE(vm);
		} 

		/// <summary>
		/// Reads the selected element first, then removes it from the floor, clears it and clears
		/// the selection; the selection must still be set when this starts.
		/// </summary>
		private void DeleteSelectedVE(HomeDrawingViewModel vm) 
		{
			VEInVDProperties selectedVE = vm.SelectedFloorViewModel.SelectedVE.SelectedVE;
            vm.RemoveVectorElementFromCurrentlySelectedFloor(selectedVE);
			selectedVE.Clear();
			vm.SelectedFloorViewModel.ClearSelectedVE();
		}

		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ILog AppFlowLog = LogManager.GetLogger("CurrentAppFlowLog");
	}
}
