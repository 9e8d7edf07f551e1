/*
 * Turns clicks on clickable drawing elements into one-byte codes passed to
 * ConToPcb.Singleton.SendWriteRam. A press records its time and resolves the RAM vector index of
 * the clicked sub-element's memory cell; the release then chooses a long, double or short click. A
 * single quick click waits on a thread-pool thread for a second one, so iSyncLock guards the
 * index, press time and pending-click flag shared with that thread. Areas with user-settings
 * display properties open a settings dialog instead.
 */
using System;
using VelviBex.Model;
using VelviBex.Resources.ContextMenus;
using VelviBex.Utils;
using VelviBex.ViewModel.Interface;
using static WELLERO.Model.VDProperties;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using WELLERO.Model;
using Utils.Extensions;
using VelviBex.Properties;
using VelviBex.ViewModel;
using VelviBex.ViewModel.Tools;

namespace VelviBex.ViewModel.Tools
{
	#region EditToolPointerForRemoteControl

	public class EditToolPointerForRemoteControl : EditToolPointerBase
	{
		/// <summary>
		/// A press held longer than this before release sends LongClick; a second quick release
		/// before the short-click wait ends sends DoubleClick.
		/// </summary>
		private const int LongClickDelay = 1000; // 1000 ms
		private const int DoubleClickDelay = 300; // 300 ms

		/// <summary>
		/// One-byte codes written at the clicked cell's RAM vector index.
		/// </summary>
		private const int ShortClick = 2;
		private const int LongClick = 3;
		private const int DoubleClick = 4;

		private readonly object iSyncLock = new object();

		/// <summary>
		/// Zero means no pending press, and ProcessPointerButtonUp ignores releases while it is
		/// zero.
		/// </summary>
		private int iFirstClickTime;
		private volatile int iRamVectorIndex;
		private volatile bool iClickableClickedOnce;

		#region Constructors

		public EditToolPointerForRemoteControl()
			: base()
		{
		}
		#endregion // Constructors

		protected override Cursor GetCursor( HomeDrawingViewModel vm, Point point )
		{
			// Shows a hand over exactly the areas ProcessPointerButtonDown acts on; Cursors.None
			// leaves the choice to the base.
			FloorViewModel fvm = vm.SelectedFloorViewModel;
			SelectorHelper sh = fvm.FloorModel.VectorDrawing.SelectClickableUnderPoint( point );
			if ( sh != null )
				return Cursors.Hand;

			foreach( VEInVDProperties veInVd in fvm.FloorModel.VectorDrawing.VectorElements )
			{
				if ( veInVd.UserSettingsDisplayVEProperties != null )
				{
					if ( veInVd.UserSettingsDisplayVEProperties.BoundingRect.Contains( point ) )
					{
						return Cursors.Hand;
					}
				}
			}
			return Cursors.None;
		}

		/// <summary>
		/// An explicit tooltip wins. A connection problem is reported before low battery, and each
		/// message names the element and its object id.
		/// </summary>
		protected override string GetTooltip(FloorViewModel fvm, Point point)
		{
			var res = fvm.FloorModel.VectorDrawing.GetDataOfElementUnderCursor(point, true);
			if ( res.Tooltip != null )
				return res.Tooltip;

			if ( res.IsIconWithConnectionProblem )
			    return string.Format( EditToolPointerForRemoteControl_Res.ElementWithIdHasNoConnection,
			        res.VE.VE.VectorElementName.Phrase, res.VE.StandardROMObjectProperties.ObjectId );

			if ( res.IsIconWithBatteryProblem )
			    return string.Format( EditToolPointerForRemoteControl_Res.ElementHasLowBatteryLevel,
			        res.VE.VE.VectorElementName.Phrase, res.VE.StandardROMObjectProperties.ObjectId );

			return null;
		}

		protected override bool ProcessPointerButtonDown( HomeDrawingViewModel vm, PointerButtonsEnum button, Point point )
		{
			// Cleared first so that a press off a clickable cannot complete an earlier click.
			iFirstClickTime = 0;

			FloorViewModel fvm = vm.SelectedFloorViewModel;
			SelectorHelper sh = fvm.FloorModel.VectorDrawing.SelectClickableUnderPoint( point );

			// With no clickable, a user-settings area opens its dialog and claims the press;
			// anything else returns false, so the base starts panning.
			if ( sh == null )
			{
				foreach (VEInVDProperties veInVd in fvm.FloorModel.VectorDrawing.VectorElements)
				{
					if (veInVd.UserSettingsDisplayVEProperties != null)
					{
						if (veInVd.UserSettingsDisplayVEProperties.BoundingRect.Contains(point))
						{
							vm.ShowUserSettingsDialog(veInVd);
							return true;
						}
					}
				}
				return false;
			}

			iFirstClickTime = Environment.TickCount;

			// transform RamAddr to RamVectorIndex
			VEInVDProperties veInVD = vm.Correlations.IdsToReferences[sh.VE.ID] as VEInVDProperties;
			if ( veInVD == null )
				throw new Exception( string.Format( EditToolPointerForRemoteControl_Res.Exception_VeMustBeAVEInVDProperties, sh.VE ) );

			if ( sh.VSE.MemCellId.HasValue == false )
			{
				throw new Exception( string.Format( EditToolPointerForRemoteControl_Res.Exception_VSEWithClickedTypeHasToHasAssignedMemoryCell,
				    sh.VE ) );
			}

            int[] iRamVectorIndexTable;
            // The index table is regenerated on every press and passed, with the element and its
            // RAM cell, to CalcRamVectorIndex.
            iRamVectorIndexTable = vm.Correlations.GenerateRAMIndexTable();

			lock( iSyncLock )
			{
				iRamVectorIndex = vm.Correlations.CalcRamVectorIndex( veInVD, veInVD.VE.GetRAMCell( sh.VSE.MemCellId.Value ), iRamVectorIndexTable );
			}
			return true;
		}

		protected override bool ProcessPointerButtonUp( HomeDrawingViewModel vm, PointerButtonsEnum button, Point point )
		{

			FloorViewModel fvm = vm.SelectedFloorViewModel;
			SelectorHelper sh = fvm.FloorModel.VectorDrawing.SelectClickableUnderPoint( point );

			if ( ( sh == null ) || ( iFirstClickTime == 0 ) )
				return false;

			// A press at 5000 ms and a release at 6200 ms give 1200, which exceeds 1000 and is
			// sent as a long click.
			if ( ( Environment.TickCount - iFirstClickTime ) > LongClickDelay )
			{
				ConToPcb.Singleton.SendWriteRam( iRamVectorIndex, new byte[] { LongClick } );
				return true;
			}

			// A first quick release queues a delayed short click; a second one before that wait
			// ends clears the flag and sends DoubleClick, so the waiting thread then sends
			// nothing.
			lock (iSyncLock)
			{
				if (iClickableClickedOnce == false)
				{
					iClickableClickedOnce = true;
					ThreadPool.QueueUserWorkItem(ClickableWaitForSecondClick, iFirstClickTime);
				}
				else
				{
					iClickableClickedOnce = false;
					ConToPcb.Singleton.SendWriteRam(iRamVectorIndex, new byte[] { DoubleClick });
				}
			}
			return true;
		}

		/// <summary>
		/// Runs on a thread-pool thread after DoubleClickDelay milliseconds; data is the press time
		/// that queued it.
		/// </summary>
		private void ClickableWaitForSecondClick(object data)
		{
			Thread.Sleep(DoubleClickDelay);
			lock (iSyncLock)
			{
				// Clears the press that started this wait, unless a new press has begun, so a later
				// release without a new press is not treated as a click.
				if (iFirstClickTime == (int)data)
					iFirstClickTime = 0;
				if (iClickableClickedOnce == false)
				{
					// the second click has arrived and already handled the event -> consume this call
					return;
				}
				iClickableClickedOnce = false;
				// Reached only when no second release followed, so the single quick click is sent
				// as ShortClick.
				ConToPcb.Singleton.SendWriteRam(iRamVectorIndex, new byte[] { ShortClick });
			}
		}
	}

	#endregion // EditToolPointerForRemoteControl
}
