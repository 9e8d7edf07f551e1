/*
 * Holds the shared pointer handling for drawing edit tools. A press either goes to a subclass hook
 * or starts panning. A move either pans by the pointer delta or refreshes the cursor, tooltip and
 * context help. A release ends panning, follows inter-floor connection icons or defers to the
 * subclass. The last point, the deltas and the panning and moving flags carry state from
 * PointerButtonDown through PointerMove to PointerButtonUp. Clicking a connection's steps icon on
 * its source floor switches floors, or opens a menu of target floors when one output cell crosses
 * to several.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using VelviBex.Command;
using VelviBex.Model;
using VelviBex.Resources.ContextMenus;
using VelviBex.Utils;
using VelviBex.ViewModel.Interface;
using HEL;
using WELLERO.Helpers;
using WELLERO.Model;
using WELLERO.Model.VectorDrawing;
using static WELLERO.Model.VDProperties;
using WELLERO.Model.VDTemplates;
using WELLERO.VectorDrawingManager.Interface;
using WELLERO.VectorDrawingManager.Models;
using WELLERO.VectorDrawingManager.ViewModels.Tools;
using WELLERO.VectorElems;
using WELLERO.VectorSubElements;
using Utils.Extensions;
using Utils.Localisation;
using VelviBex.ViewModel;
using VelviBex.Mediator;

namespace VelviBex.ViewModel.Tools
{
	/// <summary>
	/// Each protected virtual hook defaults to doing nothing and reporting not handled, so a bare
	/// subclass only pans, follows connection icons and shows context menus.
	/// </summary>
	public abstract class EditToolPointerBase : EditTool
	{
		#region Constructors

		protected EditToolPointerBase()
			: base()
		{
            // Both cursors come from embedded resources once per tool instance; a missing resource
            // throws here rather than at the first cursor change.
            Stream panPossibleCursorStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VelviBex.Resources.Cursors.PanPossibleCursor.cur");
			if( panPossibleCursorStream == null )
				throw new Exception("InternalException: panPossibleCursorStream cannot be null.");
			iPanPossibleCursor = new Cursor(panPossibleCursorStream);

            Stream panningCursorStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VelviBex.Resources.Cursors.PanningCursor.cur");
			if( panningCursorStream == null )
				throw new Exception("InternalException: panningCursorStream cannot be null.");
			iPanningCursor = new Cursor(panningCursorStream);
			
		}

		#endregion // Constructors

		#region EditTool Members

		#region Protected Virtual

		/// <summary>
		/// Returning true claims the press, so PointerButtonDown does not start panning.
		/// </summary>
		virtual protected bool ProcessPointerButtonDown( HomeDrawingViewModel vm, PointerButtonsEnum button, Point point )
		{
			return false;
		}

		/// <summary>
		/// False tells ProcessCursor that nothing actionable is under the point, which makes it
		/// offer the pan-possible cursor.
		/// </summary>
		virtual protected bool DoHitTest( HomeDrawingViewModel vm, Point point )
		{
			return false;
		}

		virtual protected void ProcessPointerButtonMove( HomeDrawingViewModel vm, PointerButtonsEnum button, Point point )
		{
		}

		/// <summary>
		/// Returning true consumes the release, which also suppresses the context menu for the
		/// auxiliary button.
		/// </summary>
		virtual protected bool ProcessPointerButtonUp( HomeDrawingViewModel vm, PointerButtonsEnum button, Point point )
		{
			return false;
		}

		/// <summary>
		/// Null means no tooltip; the result is fired on every buttonless move, so null is sent
		/// whenever nothing is found.
		/// </summary>
		virtual protected string GetTooltip( FloorViewModel fvm, Point point )
		{
			return null;
		}

		/// <summary>
		/// Cursors.None means no preference, leaving ProcessCursor with its arrow or pan-possible
		/// choice; the default shows a hand over an inter-floor connection icon.
		/// </summary>
		virtual protected Cursor GetCursor( HomeDrawingViewModel vm, Point point )
		{
			MemCellsConnection sourceMCC = SelectInterFloorMemCellsConnectionUnderPoint(vm, point);
			if ( sourceMCC != null )
				return Cursors.Hand;
			return Cursors.None;
		}

		#endregion

		#region Main Interface Methods

		/// <summary>
		/// The auxiliary button neither pans nor reaches the hook; any other button pans unless the
		/// hook claims it. Hooks receive the raw point, while the stored baseline is the scaled
		/// one.
		/// </summary>
		public override void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
		{
			Point realPoint = vm.DTP.TransformByRealScale(point);

			m_LastDisplayPoint = realPoint;

			// False marks a fresh press with no movement yet; PointerButtonUp reads this to tell a
			// click from a drag.
			pointerHandledAndMoving = false;

			iPanning = false;

			if (button == PointerButtonsEnum.Auxiliary)
				return;

			if (this.ProcessPointerButtonDown(vm, button, point) == true)
				return;

			iPanning = true;

			vm.Events.SuggestCursorChange( iPanningCursor );
			vm.Events.SuggestPointerCapture();
		}

		// Operiraj z miško
		public override void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
		{
			Point realPoint = vm.DTP.TransformByRealScale(point);

			// Only PointerButtonDown resets this to false, so any move between a press and its
			// release makes the release skip the connection-icon check.
			if ( pointerHandledAndMoving == false )
			{
				pointerHandledAndMoving = true;
			}

			// realPoint calculated by GetRealPoint can have less accuracy than fromPoint and will cause incorrect calculation of differences
			m_LastDisplayDiffX = realPoint.X - m_LastDisplayPoint.X;
			m_LastDisplayDiffY = realPoint.Y - m_LastDisplayPoint.Y;

			m_LastDisplayPoint = realPoint;

			// While panning, the cursor, tooltip, context help and the subclass move hook are all
			// skipped.
			if (iPanning)
			{
				vm.Events.SuggestPanByVector( new Vector( m_LastDisplayDiffX, m_LastDisplayDiffY ) );

				return;
			}

			// user isn't panning
			if ( button == PointerButtonsEnum.Auxiliary )
				return;

			this.ProcessCursor(vm, point);

			this.CheckForTooltip(vm, button, point);
			this.CheckForContextHelp(vm, button, point);

			this.ProcessPointerButtonMove(vm, button, point);
		}

		// Operiraj z miško
		public override void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
		{
			
			// Capture is released and the cursor refreshed before panning ends and before any
			// click handling.
			vm.Events.SuggestPointerRelease();

			this.ProcessCursor(vm, point);
			
			iPanning = false;

			// Only a release with movingElement clear and no move since the press is offered to
			// the inter-floor connection check; if no connection is hit, it falls through to the
			// subclass hook.
			if ( ( movingElement == false ) &&
				  ( pointerHandledAndMoving != true ) )
			{
				if ( ProcessClickOnMemCellsConnectionToDifferentFloor( vm, point ) )
				{
					movingElement = false;

					return;
				}
			}
			{
				// Null is neither false nor true until the next press or move, and it still passes
				// the != true test above.
				pointerHandledAndMoving = null;

				if ( ProcessPointerButtonUp( vm, button, point ) )
				{
					movingElement = false;

					return;
				}

				movingElement = false;

				// The context menu opens only when the subclass did not consume the release.
				if ( button == PointerButtonsEnum.Auxiliary )
					vm.DoContextMenu( point );

				return;
			}
		}

		/// <summary>
		/// Pointer tools ignore keys unless a subclass overrides this.
		/// </summary>
		public override void KeyDown(HomeDrawingViewModel vm, Key key, Point pointerPosition)
		{
			return;
		}

		#endregion

		#endregion // EditTool Members

		#region Member Fields

		#region Cursors

		private readonly Cursor iPanPossibleCursor;
		private readonly Cursor iPanningCursor;

		#endregion

		/// <summary>
		/// Tri-state: false right after a press, true after any move, null after a release.
		/// </summary>
		private bool? pointerHandledAndMoving;

		/// <summary>
		/// Set from an unclaimed press until the next release; while set, moves pan the view.
		/// </summary>
		private bool iPanning;

		#endregion // Member Fields

		#region Auxiliary Methods

		/// <summary>
		/// Kliknil na visualno povezavo izhodnega polja MemCells na polje izhodov MemCells oziroma 
		/// za vhodom v to polje, če je tip VSE na poljubnem VE V EM2 tipa <VIRTUAL_ELEMENT_OUTPUT>
		/// </summary>
		/// <param name="vm">ViewModel trenutnega TabControl view-ja</param>
		/// <param name="point">Točka miškinega klika</param>
		/// <returns><c>true</c> ja je bila operacija opravljena na zahtevanem VE,
		/// <c>false</c> sicer.</returns>
		private bool ProcessClickOnMemCellsConnectionToDifferentFloor(HomeDrawingViewModel vm, Point point)
		{
			// Returns false when no matching connection icon is under the point. For an output
			// cell, one crossing connection switches floors directly, several open a target menu,
			// and none throws. Other cells switch to the connection's target floor. True comes
			// back whenever an icon was hit, even if no floor changed.
			MemCellsConnection mcc = SelectInterFloorMemCellsConnectionUnderPoint(vm, point);
			if ( mcc != null)
			{
				vm.Events.SuggestPointerRelease();
			    vm.Events.SuggestStopHintOnVisuals();
                vm.Events.SuggestCursorChange( Cursors.Arrow );

				
				// Check for destination
				VEInVDProperties sourceVEInVD = (VEInVDProperties)vm.Correlations.IdsToReferences[mcc.SourceId];
				VSEInVEProperties sourceVSEInVE = sourceVEInVD.VE.GetVSEByName(mcc.SourceVSEName);
				if (sourceVSEInVE.Type == VectorSubElementType.Output)
				{
					// Check if there are more than 1 output connections
					List<MemCellsConnection> outputToInputs = new List<MemCellsConnection>();
					ConnectionDescriptor cd = vm.Correlations.Connections[mcc.SourceId];
					foreach ( MemCellsConnection memCellsConnection in cd.OutputToInputConnections )
					{
                        // Only connections that leave the same source memory cell and cross floors
                        // count; same-floor links are never offered as destinations.
                        if ( ( memCellsConnection.SourceMemCellId == mcc.SourceMemCellId ) && ( memCellsConnection.SourceFloorId != memCellsConnection.TargetFloorId ) )
							outputToInputs.Add( memCellsConnection );
					}
					if (outputToInputs.Count == 1)
					{
						// we can safely switch floor
						FloorViewModel fvm = GetTargetFloor(vm, point, mcc);
                        if ( fvm != null ) 
                            vm.SelectedFloorViewModel = fvm;
					}
					else if (outputToInputs.Count > 1)
					{
						// showing context menu with possible choices of where to go
						IDictionary<ContextMenuCommandType, IList<ViewModelBase>> ret = PrepareCommands(vm, outputToInputs, point);
						vm.DoContextMenu(ret);
					}
					else
					{
                        throw new Exception( "InternalException: EditToolPointer.Error 1" );
					}
				}
				else
				{
					// case of output going to other floors
					FloorViewModel fvm = GetTargetFloor(vm, point, mcc);
                    if ( fvm != null )
                        vm.SelectedFloorViewModel = fvm;
				}

				return true;
			}

			return false;
		}

		private MemCellsConnection SelectInterFloorMemCellsConnectionUnderPoint(HomeDrawingViewModel vm, Point point)
		{
			// Checks input-to-output lists before output-to-input lists in each descriptor and
			// returns the first match; null lists are skipped.
			foreach (ConnectionDescriptor cd in vm.Correlations.Connections.Values)
			{
				MemCellsConnection mcc;

				if (cd.InputToOutputConnections != null)
				{
					mcc = SelectInterFloorMemCellsConnectionUnderPointHelper(vm, cd.InputToOutputConnections, point);
					if (mcc != null)
						return mcc;
				}

				if (cd.OutputToInputConnections != null)
				{
					mcc = SelectInterFloorMemCellsConnectionUnderPointHelper(vm, cd.OutputToInputConnections, point);
					if (mcc != null)
						return mcc;
				}

			}
			return null;
		}

		private MemCellsConnection SelectInterFloorMemCellsConnectionUnderPointHelper(HomeDrawingViewModel vm, IEnumerable<MemCellsConnection> memCellConnectionList, Point point)
		{
			// A connection matches only if it is visible, crosses floors, starts on the selected
			// floor and its source steps icon contains the point, so icons respond only on the
			// source floor.
			foreach (MemCellsConnection mcc in memCellConnectionList)
			{
				if (mcc.Visible == false)
					continue;

				// Source
				if (mcc.SourceFloorId != mcc.TargetFloorId)
				{
					if (mcc.SourceFloorId == vm.SelectedFloorViewModel.FloorModel.StandardROMObjectProperties.ObjectId)
					{
						if (mcc.SourceStepsIconRect.Contains(point))
						{
							return mcc;
						}
					}
				}
				// Target
				/* Targetov namerno ne vračam ker konektor z drugim floorem moram svetiti
				 * le, če je Source trenutni floor */
			}
			return null;
		}

		#region Context Menu Methods

		/// <summary>
		/// Builds one GoToFloorMemCellsConnection group with an entry per connection whose target
		/// floor is in vm.Floors. Each label is the floor name, plus -&gt; 'name' when the target
		/// element has a name, e.g. Floor 2 -&gt; 'Pump'. All entries share ExecuteCommand, which
		/// reads its data from the bound item.
		/// </summary>
		private IDictionary<ContextMenuCommandType, IList<ViewModelBase>> PrepareCommands(
			HomeDrawingViewModel vm, List<MemCellsConnection> outputToInputs, Point point)
		{
			Dictionary<ContextMenuCommandType, IList<ViewModelBase>> commands = new Dictionary<ContextMenuCommandType, IList<ViewModelBase>>();

			List<ViewModelBase> goToFloorCommandsList = new List<ViewModelBase>();

			commands.Add( ContextMenuCommandType.GoToFloorMemCellsConnection, goToFloorCommandsList );

			// The outer loop over vm.Floors sets the main order, so this sort only orders
			// connections that share a target floor.
			outputToInputs.Sort(
				delegate (MemCellsConnection a, MemCellsConnection b)
					{
						return a.SourceFloorId.CompareTo(b.SourceFloorId);
					}
				);

			foreach (FloorViewModel floor in vm.Floors)
			{
				foreach (MemCellsConnection mcc in outputToInputs)
				{
					if (floor.Id == mcc.TargetFloorId)
					{
						RelayCommand<ViewModelBase> gfmcCommand =
							new RelayCommand<ViewModelBase>(ExecuteCommand);

						VEInVDProperties target_veInVD = ( VEInVDProperties )vm.Correlations.IdsToReferences[mcc.TargetId];

						// An unset or empty element name gives an empty string, which leaves the
						// label as the bare floor name.
						string subvectorName = XmlLocalStringExtensions.IsNullOrEmpty( target_veInVD.VE.VectorElementName ) ? "" : target_veInVD.VE.VectorElementName.Phrase;

						string floorDisplayText = floor.DisplayName;

						if ( "".Equals( subvectorName ) == false )
							floorDisplayText = floorDisplayText + " -> '" + subvectorName + "'";

						CommandViewModel cmd = new CommandViewModel( floorDisplayText,
                                                                                gfmcCommand );

						GoToFloorMemCellsConnectionViewModel gfw = 
							new GoToFloorMemCellsConnectionViewModel()
								{Command = cmd, HomeDrawingViewModel = vm, MemCellsConnection = mcc, Point = point};
						goToFloorCommandsList.Add(gfw);
					}
				}
			}

			return commands;
		}

		private void ExecuteCommand(ViewModelBase param)
		{
			// The cast throws for any other parameter type. GetTargetFloor reuses the original
			// click point, so the switch happens only if that point still lies on the source icon
			// and the source floor is still selected.
			GoToFloorMemCellsConnectionViewModel gfw = (GoToFloorMemCellsConnectionViewModel)param;

			FloorViewModel fvm = GetTargetFloor(gfw.HomeDrawingViewModel, gfw.Point, gfw.MemCellsConnection);

            if ( fvm != null )
			    gfw.HomeDrawingViewModel.SelectedFloorViewModel = fvm;
		}

		#endregion

		/// <summary>
		/// Finds the target floor only when the selected floor is the connection's source and the
		/// point lies on its source steps icon. Before returning, it suggests snapping the pointer
		/// to the scaled centre of the target steps icon. Otherwise it returns null, and callers
		/// keep the current floor.
		/// </summary>
		private FloorViewModel GetTargetFloor(HomeDrawingViewModel vm, Point point, MemCellsConnection mcc)
		{
			if (mcc.SourceFloorId == vm.SelectedFloorViewModel.Id)
			{
				if (mcc.SourceStepsIconRect.Contains(point))
				{
					foreach (FloorViewModel fvm in vm.Floors)
					{
						if (fvm.Id == mcc.TargetFloorId)
						{
                            vm.Events.SuggestCursorSnap(vm.DTP.TransformByRealScale(mcc.TargetStepsIconRect.GetCenterPoint()));

							return fvm;
						}
					}
				}
			}

			return null;
		}

		private void CheckForTooltip(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
		{
			// A tooltip is computed only when no button is held; otherwise null is fired, so a
			// drag never shows a tooltip.
			string tt = null;

			FloorViewModel fvm = vm.SelectedFloorViewModel;

			if (button == PointerButtonsEnum.None)
			{
				tt = this.GetTooltip(fvm, point);
			}

			vm.Events.FireVETooltipSuggested(tt);
		}

		private void CheckForContextHelp(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
		{
			// Runs only with no button held and a floor model present. The relative path joins
			// protocol P, then P.C, then C.html for class C, under the library resources root.
			if ( ( button != PointerButtonsEnum.None ) || ( vm.SelectedFloorViewModel.FloorModel == null ) )
				return;

			FloorViewModel fvm = vm.SelectedFloorViewModel;

			foreach (VEInVDProperties veInVD in fvm.FloorModel.VectorDrawing.VectorElements)
			{
				if (veInVD.Visible == false)
					continue;

				if (veInVD.FixedBoundingRect.Contains(point) == false)
					continue;

				string protocol = MemCellHelper.GetProtocolValue(veInVD.VE.Protocol).ToString();
				string vClass = veInVD.VE.Class.ToString();

				Mediator.Mediator.ContextHelpContentSend(
					LibraryDirectories.LibraryResourcesRootDir,
					Path.Combine(protocol, Path.Combine(protocol + "." + vClass, vClass + ".html")));
				// Stops at the first hit, so among overlapping elements the one earliest in the
				// list supplies the help.
				break;
			}
		}

		#endregion Auxiliary Methods

		#region Auxiliary variables

		/// <summary>
		/// Scaled point of the last press or move, which is the baseline for the next delta;
		/// subclasses reach it through LastDisplayPoint.
		/// </summary>
		private Point m_LastDisplayPoint;
		protected Point LastDisplayPoint
		{
			get
			{
				return m_LastDisplayPoint;
			}
			set
			{
				m_LastDisplayPoint = value;
			}
		}

		private double m_LastDisplayDiffX;
		protected double LastDisplayDiffX
		{
			get
			{
				return m_LastDisplayDiffX;
			}
			set
			{
				m_LastDisplayDiffX = value;
			}
		}

		private double m_LastDisplayDiffY;
		protected double LastDisplayDiffY
		{
			get
			{
				return m_LastDisplayDiffY;
			}
			set
			{
				m_LastDisplayDiffY = value;
			}
		}

		#endregion // Auxiliary variables

		private void ProcessCursor(HomeDrawingViewModel vm, Point point)
		{
			// Precedence: a subclass cursor other than Cursors.None wins; otherwise the arrow
			// shows when DoHitTest hits, and the pan-possible cursor when it misses.
			Cursor toShow = Cursors.Arrow;
			if ( DoHitTest( vm, point ) == false )
			{
				toShow = iPanPossibleCursor;
			}

			Cursor found = this.GetCursor(vm, point);
			if ( found != Cursors.None)
				toShow = found;

			vm.Events.SuggestCursorChange( toShow );
		}

		#region Auxiliary classes

		// this is here so that we can do data binding from HomeMenu (Context Menu)
		internal class GoToFloorMemCellsConnectionViewModel
			: ViewModelBase
		{
			private CommandViewModel command;
			private MemCellsConnection mcc;
			private HomeDrawingViewModel vm;
			private Point point;

			public CommandViewModel Command
			{
				get { return command; }
				set { this.command = value; }
			}

			public MemCellsConnection MemCellsConnection
			{
				get { return this.mcc; }
				set { this.mcc = value; }
			}

			public HomeDrawingViewModel HomeDrawingViewModel
			{
				get { return this.vm; }
				set { this.vm = value; }
			}

			public Point Point
			{
				get { return this.point; }
				set { this.point = value; }
			}
		}

		#endregion Auxiliary classes
	}
}
