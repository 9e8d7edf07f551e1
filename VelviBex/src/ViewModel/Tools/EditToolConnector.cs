/*
 * Lets the user drag a wire from an input or output sub-element to a sub-element of the opposite
 * kind, and records the result as a memory-cell connection between the two elements. A press on an
 * input or output captures the pointer. It either starts a new drag, or, when the pressed input is
 * already connected, removes that connection and restarts the drag from its output end. While the
 * main button is held, a ConnectionCreationLine follows the pointer. Moving with no button pressed
 * only updates hover hints. On release the line is removed, and EstablishConnection is called if
 * the element under the pointer is the opposite kind of the source. The i-prefixed fields carry
 * the drag state from press to release, and FloorChanged rebuilds the line when the shown floor
 * changes mid-drag.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using VelviBex.Model;
using VelviBex.Utils;
using WELLERO;
using WELLERO.Model;
using WELLERO.PropertiesOfVisuals;
using log4net;
using Utils.Extensions;

namespace VelviBex.ViewModel.Tools
{
	    public class EditToolConnector : EditToolObject
	    {
	        #region ConnectionCreationLine class

	        private class ConnectionCreationLine : IVisualRepresentation
	        {
	            #region IVisualRepresentation Members

	            private System.EventHandler<WELLERO.Model.AdornerPaintEventArgs> adornerPaint;
	            /// <summary>
	            /// Add and remove use a compare-and-swap loop. The combined delegate is written
	            /// only if adornerPaint still holds the value that was read; otherwise the loop
	            /// reads again and retries, so concurrent subscribers do not overwrite each other.
	            /// </summary>
	            public event System.EventHandler<WELLERO.Model.AdornerPaintEventArgs> AdornerPaint 
	            {
					add 
					{
						System.EventHandler<WELLERO.Model.AdornerPaintEventArgs> oldValue;
						System.EventHandler<WELLERO.Model.AdornerPaintEventArgs> newValue;
						do 
						{
							oldValue = adornerPaint;
							newValue = (System.EventHandler<WELLERO.Model.AdornerPaintEventArgs>) System.Delegate.Combine(oldValue, value);
						} while (oldValue !=
								 System.Threading.Interlocked.CompareExchange(ref adornerPaint, newValue, oldValue));
					}
					remove 
					{
						System.EventHandler<WELLERO.Model.AdornerPaintEventArgs> oldValue;
						System.EventHandler<WELLERO.Model.AdornerPaintEventArgs> newValue;
						do 
						{
							oldValue = adornerPaint;
							newValue = (System.EventHandler<WELLERO.Model.AdornerPaintEventArgs>) System.Delegate.Remove(oldValue, value);
						} while (oldValue !=
								 System.Threading.Interlocked.CompareExchange(ref adornerPaint, newValue, oldValue));
					}
				}
	            /// <summary>
	            /// Raises AdornerPaint with this line as sender when at least one handler is
	            /// attached.
	            /// </summary>
	            protected void OnAdornerPaint(WELLERO.Model.AdornerPaintEventArgs ea)
	            {
					if (adornerPaint != null)
						adornerPaint(this, ea);
				}

				HomeDrawingViewModel parentHomeDrawingViewModel;
			    public HomeDrawingViewModel ParentHomeDrawingViewModel 
			    {
					get { return parentHomeDrawingViewModel; }
					private set {parentHomeDrawingViewModel = value;}
				}

				Point startPoint;
				public Point StartPoint 
				{
					get { return startPoint; }
					private set {startPoint = value;}
				}

				Point endPoint;
				public Point EndPoint 
				{
					get { return endPoint; }
					// EndPoint is the only point with a public setter. PointerMove and
					// ReconnectOutput change it, and a change is only seen after Invalidate asks
					// for a redraw.
					set {endPoint = value;}
				}

				/// <summary>
				/// Relies on the view model passed to the constructor; it only suggests a refresh
				/// and does not redraw by itself.
				/// </summary>
				public void Invalidate() 
	            {
					ParentHomeDrawingViewModel.Events.SuggestInvalidateForRefresh(this);
				}

				public int VisualRepresentationId 
	            {
	                get { return 65282; }
	            }

				private bool visible;
				public bool Visible 
	            {
	                get { return visible; }
	                set { visible = value; }
	            }

	            private VisualRepresentationState visualRepresenationState = VisualRepresentationState.Unchanged;
	            public VisualRepresentationState VisualRepresentationState 
	            {
	                get { return visualRepresenationState; }
	                set { visualRepresenationState = value; }
	            }

	            public int DisplayZOrderPriority
	            {
	                get { return 25; }
                    set { throw new Exception("InternalException: The method or operation is not implemented."); }
	            }

	            public void ResetRepresentationState()
	            {
	                VisualRepresentationState = VisualRepresentationState.Unchanged;
	            }

	            /// <summary>
	            /// Builds two new visuals on every call, in order line then ellipse. The ellipse
	            /// bounds run from EndPoint minus 18 to EndPoint plus 16 on each axis: for EndPoint
	            /// (100, 50) the corners are (82, 32) and (116, 66). Both get the given scale and
	            /// priority 25 and are refreshed before being returned.
	            /// </summary>
	            public System.Collections.Generic.IList<WELLERO.Visuals.DisplayOnly.DisplayOnlyVisual>
	                CreateVisuals(double scale)
	            {
	                List<WELLERO.Visuals.DisplayOnly.DisplayOnlyVisual> result = new List<WELLERO.Visuals.DisplayOnly.DisplayOnlyVisual>(1);

	                SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
	                Pen pen = new Pen(brush, 5);

	                WELLERO.Visuals.DisplayOnly.DisplayOnlyLine line = new WELLERO.Visuals.DisplayOnly.DisplayOnlyLine(pen, StartPoint, EndPoint);
	                line.Properties.Scale = scale;
	                line.DisplayZOrderPriority = DisplayZOrderPriority;
	                line.RefreshDrawing(false);

	                int radius = 16;
	                WELLERO.Visuals.DisplayOnly.DisplayOnlyEllipse ellipse = new WELLERO.Visuals.DisplayOnly.DisplayOnlyEllipse(pen, Brushes.Transparent,
	                                                                                       EndPoint.X - radius - 2,
	                                                                                       EndPoint.Y - radius - 2,
	                                                                                       EndPoint.X + radius,
	                                                                                       EndPoint.Y + radius);
	                ellipse.Properties.Scale = scale;
	                ellipse.DisplayZOrderPriority = DisplayZOrderPriority;
	                ellipse.RefreshDrawing(false);

	                result.Add(line);
	                result.Add(ellipse);

	                return result;
	            }

				/// <summary>
				/// Asks the view model to remove this visual; the line's own fields stay as they
				/// are.
				/// </summary>
				public void Clear() 
	            {
	                ParentHomeDrawingViewModel.Events.SuggestInvalidateForDeleted(this);
	            }

	            #endregion

	            /// <summary>
	            /// EndPoint starts equal to StartPoint, so a freshly added line has zero length
	            /// until the first move or an explicit EndPoint.
	            /// </summary>
	            public ConnectionCreationLine(HomeDrawingViewModel parentVM, System.Windows.Point startPoint)
	            {
	                ParentHomeDrawingViewModel = parentVM;
	                Visible = true;
	                StartPoint = startPoint;
                    EndPoint = StartPoint;
	            }
	        }

	        #endregion
	        #region DATA MEMBERS

	        /// <summary>
	        /// iConnecting is true from a press that started a drag until the next release.
	        /// iReconnecting marks a drag that began by removing an existing input connection.
	        /// </summary>
	        private bool iConnecting;
	        private bool iReconnecting;

	        /// <summary>
	        /// Source of the drag: object id, sub-element name, type and memory cell id. In a
	        /// reconnect these come from the removed connection's target side, which is an output,
	        /// not from the pressed input.
	        /// </summary>
	        private int iConnectingSourceId;
	        private string iConnectingSourceName;
	        /// <summary>
	        /// Selector for the source sub-element; FloorChanged reuses it to recompute target
	        /// hints.
	        /// </summary>
	        private VDProperties.SelectorHelper iSourceSelectorHelper;
	        private WELLERO.VectorSubElements.VectorSubElementType iConnectingSourceType;
	        private int iConnectingSourceMemCellId;
	        private ConnectionCreationLine iConnectionCreationLine;
	        /// <summary>
	        /// Start of the line on the source floor; FloorChanged uses it again when the floor
	        /// numbered iConnectionSourceFloorNumber is shown.
	        /// </summary>
	        private Point iConnectionStartPoint;
	        private int iConnectionSourceFloorNumber;
	        private readonly EditToolPointer iParentToolPointer;

	        #endregion

	        public EditToolConnector(EditToolPointer parentToolPointer)
	        {
	            iParentToolPointer = parentToolPointer;
	        }

	        /// <summary>
	        /// Acts only on a press over an Input or Output sub-element. Elsewhere IsInUse stays
	        /// false, so EditToolPointer offers the press to its movers. It throws when the pressed
	        /// sub-element has no memory cell, or when a new drag starts on an input whose cell is
	        /// not Word-sized. Both checks come after UnselectAll and the pointer-capture request.
	        /// </summary>
	        public override void PointerButtonDown(HomeDrawingViewModel vm, PointerButtonsEnum button, System.Windows.Point point)
	        {
	            //process the button down

	            iSourceSelectorHelper = vm.SelectedFloorViewModel.FloorModel.VectorDrawing.SelectVisualUnderPoint(point);
	            if (iSourceSelectorHelper != null &&
	                (iSourceSelectorHelper.VSE.Type == WELLERO.VectorSubElements.VectorSubElementType.Input ||
	                 iSourceSelectorHelper.VSE.Type == WELLERO.VectorSubElements.VectorSubElementType.Output))
	            {
	                iParentToolPointer.UnselectAll(vm);
	                vm.Events.SuggestPointerCapture();
					// This check comes before ReconnectOutput, so an input without a bound cell
					// throws even if it is connected.
					if (!iSourceSelectorHelper.VSE.MemCellId.HasValue)
						throw new Exception(EditToolConnector_Res.Exception_MemoryCellIsNotBoundForThisVSE);
	                // ReconnectOutput returns true only for an input that already has a
	                // connection. In that case it sets all drag state itself, and this block is
	                // skipped.
	                if (!ReconnectOutput(vm, iSourceSelectorHelper, point))
	                {
	                    iConnecting = true;
	                    iReconnecting = false;
	                    iConnectingSourceName = iSourceSelectorHelper.VSE.Name;
	                    iConnectingSourceId =
	                        iSourceSelectorHelper.VE.StandardROMObjectProperties.ObjectId;
	                    iConnectingSourceType = iSourceSelectorHelper.VSE.Type;
						iConnectingSourceMemCellId = iSourceSelectorHelper.VSE.MemCellId.Value;

						// Only input sources are size-checked; an output source is accepted with
						// any cell size.
						if (iConnectingSourceType == WELLERO.VectorSubElements.VectorSubElementType.Input)
						{
							//dig. inputs are allowed to have only 1-css mem. cells
							if (iSourceSelectorHelper.VE.VE.ROMCells[iSourceSelectorHelper.VSE.MemCellId.Value].CellSize !=
							    MEMCellSize.Word)
							{
								throw new Exception(
									EditToolConnector_Res.Exception_MemoryCellHasToSize2Bajts);
							}
						}

	                    iConnectionSourceFloorNumber = vm.SelectedFloorViewModel.FloorViewModelNumber;
	                    iConnectionStartPoint = point;
	                    // Set here so EditToolPointer sees the connector as busy and routes the
	                    // release back to it.
	                    IsInUse = true;
						SuggestHintsOnAvailableTargets(vm, iSourceSelectorHelper);
	                    // A line left from an earlier gesture is removed first. Any exception
	                    // thrown while removing it is swallowed so the new line is still created.
	                    if (iConnectionCreationLine != null)
	                    {
	                        try
	                        {
	                            vm.Events.SuggestInvalidateForDeleted(iConnectionCreationLine);
	                        }
	                        catch
	                        {
	                        }
	                    }
	                    iConnectionCreationLine = new ConnectionCreationLine(vm, iConnectionStartPoint);
						vm.Events.SuggestInvalidateForAdded(iConnectionCreationLine);
	                }
	                // Runs for both a new drag and a reconnect: it hides the cursor and hides all
	                // three hover hints, because TimeSpan.Zero is the hide duration.
	                vm.Events.SuggestCursorChange(Cursors.None);
	                VelviBex.Mediator.Mediator.NotificationMessageSend(
	                    VelviBex.Model.NotificationMessages.Hints.OnInput(TimeSpan.Zero));
	                VelviBex.Mediator.Mediator.NotificationMessageSend(
	                    VelviBex.Model.NotificationMessages.Hints.OnInputConnectedReadyToDelete(
	                        TimeSpan.Zero));
	                VelviBex.Mediator.Mediator.NotificationMessageSend(
	                    VelviBex.Model.NotificationMessages.Hints.OnOutput(TimeSpan.Zero));
	            }
	        }

            /// <summary>
            /// With no button pressed, only hover hints change: TimeSpan.MaxValue shows a hint and
            /// TimeSpan.Zero hides it. An input that already has a connection shows the
            /// ready-to-delete hint instead of the plain input hint. With the main button held
            /// during a drag, the line end follows the pointer and the application-window mouse
            /// position is passed on.
            /// </summary>
            public override void PointerMove(HomeDrawingViewModel vm, PointerButtonsEnum button, Point point)
        	{
	            if (button == PointerButtonsEnum.None)
	            {
	                bool onInput = false;
	                bool onOutput = false;

	                VDProperties.SelectorHelper helper =
	                    vm.SelectedFloorViewModel.FloorModel.VectorDrawing.SelectVisualUnderPoint(
	                        point);
	                if (helper != null)
	                {
	                    if (helper.VSE.Type == WELLERO.VectorSubElements.VectorSubElementType.Input)
	                        onInput = true;
	                    if (helper.VSE.Type == WELLERO.VectorSubElements.VectorSubElementType.Output)
	                        onOutput = true;
	                }

	                if (onOutput)
	                {
	                    VelviBex.Mediator.Mediator.NotificationMessageSend(
	                        VelviBex.Model.NotificationMessages.Hints.OnOutput(TimeSpan.MaxValue));
	                }
	                else
	                {
	                    VelviBex.Mediator.Mediator.NotificationMessageSend(
	                        VelviBex.Model.NotificationMessages.Hints.OnOutput(TimeSpan.Zero));
	                }

	                if (onInput)
	                {
	                    // The lookup key is the element's object id plus the sub-element name, the
	                    // same key used by ReconnectOutput and ProcessDelete.
	                    if (vm.Correlations.GetInputMemCellsConnectionFor(helper.VE.StandardROMObjectProperties.ObjectId, helper.VSE.Name) != null)
	                    {
	                        VelviBex.Mediator.Mediator.NotificationMessageSend(
	                            VelviBex.Model.NotificationMessages.Hints.
	                                OnInputConnectedReadyToDelete(TimeSpan.MaxValue));
	                    }
	                    else
	                    {
	                        VelviBex.Mediator.Mediator.NotificationMessageSend(
	                            VelviBex.Model.NotificationMessages.Hints.OnInput(TimeSpan.MaxValue));
	                    }
	                }
	                else
	                {
	                    VelviBex.Mediator.Mediator.NotificationMessageSend(
	                        VelviBex.Model.NotificationMessages.Hints.OnInput(TimeSpan.Zero));
	                    VelviBex.Mediator.Mediator.NotificationMessageSend(
	                        VelviBex.Model.NotificationMessages.Hints.OnInputConnectedReadyToDelete(
	                            TimeSpan.Zero));
	                }
	            }
            	else if (button == PointerButtonsEnum.Main)
            	{
                	// Null outside a drag, so moving with the main button held does nothing here
                	// unless a connection is being drawn.
                	if (iConnectionCreationLine != null)
                	{
                    	iConnectionCreationLine.EndPoint = point;
                    	iConnectionCreationLine.Invalidate();

                    	HomeDrawingViewModel.EventBroker.QueryAppWindowMousePositionEventArgs args = new HomeDrawingViewModel.EventBroker.QueryAppWindowMousePositionEventArgs();
                    	vm.Events.DoQueryAppWindowMousePosition(args);
                    	vm.Events.FireMouseMoveDuringCreatingConnection(args.MousePos);
                	}
            	}
        	}

	        /// <summary>
	        /// Always releases the pointer, stops hints, restores the arrow cursor and removes the
	        /// line, even if no drag was running. A connection is attempted only when the element
	        /// under the pointer is the opposite kind of the source. For example, an Output source
	        /// dropped on an Input passes, while Output on Output fails. On failure, a reconnect
	        /// reports the removed connection as deleted; a new drag reports an invalid target.
	        /// </summary>
	        public override void PointerButtonUp(HomeDrawingViewModel vm, PointerButtonsEnum button, System.Windows.Point point)
	        {
	            IsInUse = false;
	            vm.Events.SuggestPointerRelease();
				vm.Events.SuggestStopHintOnVisuals();
	            vm.Events.SuggestCursorChange(Cursors.Arrow);
	            if (iConnectionCreationLine != null)
	            {
	                vm.Events.SuggestInvalidateForDeleted(iConnectionCreationLine);
	            }
	            iConnectionCreationLine = null;

	            if (iConnecting)
	            {
	                iConnecting = false;
	                VDProperties.SelectorHelper helper = vm.SelectedFloorViewModel.FloorModel.VectorDrawing.SelectVisualUnderPoint(point);
	                if (helper != null &&
	                    ((iConnectingSourceType == WELLERO.VectorSubElements.VectorSubElementType.Input &&
	                      helper.VSE.Type == WELLERO.VectorSubElements.VectorSubElementType.Output) ||
	                     (iConnectingSourceType == WELLERO.VectorSubElements.VectorSubElementType.Output &&
	                      helper.VSE.Type == WELLERO.VectorSubElements.VectorSubElementType.Input)))
	                {
						// Target checks mirror the press: the memory cell must be bound, and an
						// input target must have a Word-sized cell.
						if (!helper.VSE.MemCellId.HasValue)
							throw new Exception(EditToolConnector_Res.Exception_MemoryCellIsNotBoundForThisVSE);
	                    int targetId = helper.VE.StandardROMObjectProperties.ObjectId;
	                    WELLERO.VectorSubElements.VectorSubElementType targetType = helper.VSE.Type;
						int targetMemCellId = helper.VSE.MemCellId.Value;

	                    if (targetType == WELLERO.VectorSubElements.VectorSubElementType.Input)
	                    {
	                        //dig. inputs are allowed to have only 1-css mem. cells
	                        if (helper.VE.VE.ROMCells[targetMemCellId].CellSize != MEMCellSize.Word)
	                        {
	                            throw new Exception(EditToolConnector_Res.Exception_MemoryCellHasToSize2Bajts);
	                        }
	                    }

	                    string targetName = helper.VSE.Name;

	                    AppFlowLog.Debug("Creating connection. SourceId = " + iConnectingSourceId + "; TargetId = " + targetId +
	                                    "; SourceType = " + iConnectingSourceType + "; TargetType = " + targetType +
	                                    "; SourceMemCellId = " + iConnectingSourceMemCellId + "; TargetMemCellId = " + targetMemCellId +
	                                    "; SourceName = " + iConnectingSourceName + "; TargetName = " + targetName);

	                    // Arguments go in drag order, so a drag that began on an input passes the
	                    // input as the source. A null result shows no success message and adds
	                    // nothing, but the pointer tool is still selected below.
	                    MemCellsConnection con = vm.Correlations.EstablishConnection(iConnectingSourceId,
	                                                                                 targetId,
	                                                                                 iConnectingSourceType,
	                                                                                 targetType,
	                                                                                 iConnectingSourceMemCellId,
	                                                                                 targetMemCellId,
	                                                                                 iConnectingSourceName,
	                                                                                 targetName);
	                    if (con != null)
	                    {
	                        VelviBex.Mediator.Mediator.NotificationMessageSend(
	                            VelviBex.Model.NotificationMessages.SuccessNotifies.
	                                SuccessfullyConnected(TimeSpan.FromSeconds(2)));
	                        vm.Events.SuggestInvalidateForAdded(con);
	                    }

	                    // After any drop on an element of the opposite kind, whether or not a
	                    // connection came back, the view model switches back to the pointer tool.
	                    vm.SelectPointerTool();
	                    iReconnecting = false;
	                }
	                else
	                {
	                    if (iReconnecting)
	                    {
	                        VelviBex.Mediator.Mediator.NotificationMessageSend(
	                            VelviBex.Model.NotificationMessages.SuccessNotifies.
	                                SuccessfullyDeletedConnection(TimeSpan.FromSeconds(2)));
	                    }
	                    else
	                    {
	                        VelviBex.Mediator.Mediator.NotificationMessageSend(
	                            VelviBex.Model.NotificationMessages.Errors.ConnectedToInvalidElement(
	                                TimeSpan.FromSeconds(2)));
	                    }
	                    iReconnecting = false;
	                }
	            }
	            else
	                iReconnecting = false;
	        }

	        /// <summary>
	        /// Called mid-drag when the shown floor changes. It removes the current line and builds
	        /// a new one: on the source floor it starts at iConnectionStartPoint, and on any other
	        /// floor at GetStartingPointOfConnLineToDifferentFloor. It then restarts the hints for
	        /// the new floor, using the iSourceSelectorHelper set by the press or by
	        /// ReconnectOutput.
	        /// </summary>
	        public void FloorChanged(HomeDrawingViewModel vm, int floorNumber)
	        {
	            vm.Events.SuggestInvalidateForDeleted(iConnectionCreationLine);
	            if (floorNumber != iConnectionSourceFloorNumber)
	            {
	                iConnectionCreationLine = new EditToolConnector.ConnectionCreationLine(vm, GetStartingPointOfConnLineToDifferentFloor());
	            }
	            else 
	            {
	                iConnectionCreationLine = new EditToolConnector.ConnectionCreationLine(vm, iConnectionStartPoint);
	            }
	            vm.Events.SuggestInvalidateForAdded(iConnectionCreationLine);
				vm.Events.SuggestStopHintOnVisuals();
				SuggestHintsOnAvailableTargets(vm, iSourceSelectorHelper);
	        }

            /// <summary>
            /// True when any visual lies under the point. A NullReferenceException anywhere along
            /// the chain, such as when no floor is selected, gives false.
            /// </summary>
            public bool HitTest(HomeDrawingViewModel vm, Point point)
            {
	            try
	            {
	                return vm.SelectedFloorViewModel.FloorModel.VectorDrawing.SelectVisualUnderPoint(point) != null;
	            }
	            catch (NullReferenceException)
	            {
	                return false;
	            }
            }

	        ///<summary>Use to call an event which will make UI show hints describing which VSEs can be connected given original VSE.</summary>
			private void SuggestHintsOnAvailableTargets(HomeDrawingViewModel vm, VDProperties.SelectorHelper selected)
			{
				// Builds a map from visual representation id to the names of candidate target
				// sub-elements on the selected floor only. It skips hidden elements, the source
				// element itself, and sub-elements not visible in their element's current preset.
				// For an Input source every Output qualifies. For an Output source an Input
				// qualifies unless it is excluded below. The map is sent even when empty.
				HomeDrawingViewModel.EventBroker.SuggestedStartHintOnVisualsEventArgs hintsEventArgs = new HomeDrawingViewModel.EventBroker.SuggestedStartHintOnVisualsEventArgs();
				hintsEventArgs.Visuals = new Dictionary<int, List<string>>();

				VDProperties vd = vm.SelectedFloorViewModel.FloorModel.VectorDrawing;

				foreach (VEInVDProperties ve in vd.VectorElements)
				{
					if (!ve.Visible)
						continue;

					if (ReferenceEquals(ve, selected.VE))
						continue;

					foreach(VSEInVEProperties vse in ve.VE.VectorSubElements)
					{
						if (!vse.ActualIsVisible(ve.VE.GetCurrentPreset()))
						{
							continue;
						}

						switch(selected.VSE.Type)
						{
							case WELLERO.VectorSubElements.VectorSubElementType.Input:
							{
								if (vse.Type == WELLERO.VectorSubElements.VectorSubElementType.Output)
								{
									AddVSENameToStartHintOnVisuals(hintsEventArgs, ve, vse);
								}
								break;
							}
							case WELLERO.VectorSubElements.VectorSubElementType.Output:
							{
								if (vse.Type == WELLERO.VectorSubElements.VectorSubElementType.Input)
								{
									bool addThisItem = true;
									// An input is left out when its name matches the SourceVSEName
									// of any entry in this element's InputToOutputConnections. The
									// loop checks every entry rather than stopping at the first
									// match.
									if (vm.Correlations.Connections.ContainsKey(ve.StandardROMObjectProperties.ObjectId))
									{
										var ins = vm.Correlations.Connections[ve.StandardROMObjectProperties.ObjectId].InputToOutputConnections;
										foreach (MemCellsConnection conn in ins)
										{
											if (conn.SourceVSEName.Equals(vse.Name))
												addThisItem = false;
										}
									}

									if (addThisItem)
										AddVSENameToStartHintOnVisuals(hintsEventArgs, ve, vse);
								}
								break;
							}
						}
					}
				}

				vm.Events.SuggestStartHintOnVisuals(hintsEventArgs);
			}

			/// <summary>
			/// Creates the list for a representation id on first use, so several sub-elements of
			/// one element collect under one key. Names are appended without checking for
			/// duplicates.
			/// </summary>
			private void AddVSENameToStartHintOnVisuals(HomeDrawingViewModel.EventBroker.SuggestedStartHintOnVisualsEventArgs ea, VEInVDProperties ve, VSEInVEProperties vse)
			{
				if (!ea.Visuals.ContainsKey(ve.VisualRepresentationId))
					ea.Visuals[ve.VisualRepresentationId] = new List<string>();
				List<string> vses = ea.Visuals[ve.VisualRepresentationId];
				vses.Add(vse.Name);
			}

	        /// <summary>
	        /// Handles a press on an Input that already has a connection. It logs, removes that
	        /// connection from the view and from Correlations, then starts a drag from the
	        /// connection's output side (TargetId, TargetVSEName), so the wire can be dropped on
	        /// another input. For outputs and unconnected inputs it returns false and changes
	        /// nothing.
	        /// </summary>
	        private bool ReconnectOutput(HomeDrawingViewModel vm, VDProperties.SelectorHelper selected, System.Windows.Point point)
	        {
	            if (selected.VSE.Type == WELLERO.VectorSubElements.VectorSubElementType.Input)
	            {
	                int sourceId = selected.VE.StandardROMObjectProperties.ObjectId;
	                string sourceName = selected.VSE.Name;

	                MemCellsConnection existingCon = vm.Correlations.GetInputMemCellsConnectionFor(sourceId, sourceName);
	                if (existingCon != null)
	                {
	                    iConnecting = true;
	                    iReconnecting = true;
	                    iConnectingSourceName = existingCon.TargetVSEName;
	                    iConnectingSourceId = existingCon.TargetId;
	                    iConnectingSourceType = WELLERO.VectorSubElements.VectorSubElementType.Output;
	                    iConnectingSourceMemCellId = existingCon.TargetMemCellId;
	                    iConnectionSourceFloorNumber = vm.SelectedFloorViewModel.FloorViewModelNumber;
	                    IsInUse = true;

	                    AppFlowLog.Debug("Reconnecting. SourceId = " + existingCon.SourceId + "; TargetId = " +
	                                    existingCon.TargetId + "; SourceMemCellId = " +
	                                    existingCon.SourceMemCellId + "; TargetMemCellId = " +
	                                    existingCon.TargetMemCellId + "; SourceName = " +
	                                    existingCon.SourceVSEName + "; TargetName = " + existingCon.TargetVSEName);

	                    vm.Events.SuggestInvalidateForDeleted(existingCon);
	                    vm.Correlations.RemoveInputConnection(sourceId, sourceName);

	                    // The cast expects IdsToReferences to map the output's id to a
	                    // VEInVDProperties. The selector built from it replaces the one from the
	                    // press, so hints and FloorChanged work from the output.
	                    VEInVDProperties sourceVe =
	                        (VEInVDProperties)vm.Correlations.IdsToReferences[iConnectingSourceId];
	                    VSEInVEProperties sourceVse = sourceVe.VE.GetVSEByName(iConnectingSourceName);
	                    iSourceSelectorHelper = new VDProperties.SelectorHelper
	                    {
	                        VE = sourceVe,
	                        VSE = sourceVse
	                    };
						SuggestHintsOnAvailableTargets(vm, iSourceSelectorHelper);

						// The line normally starts at the centre of the output's bounding rect.
						// For a connection across floors it starts at
						// GetStartingPointOfConnLineToDifferentFloor instead. In that case
						// iConnectionSourceFloorNumber becomes the floor whose object id equals
						// TargetFloorId, so FloorChanged draws from the centre once that floor is
						// shown.
						iConnectionStartPoint = sourceVse.FixedBoundingRect.GetCenterPoint();
	                    Point iConnectionEndPoint = iConnectionStartPoint;
	                    if (existingCon.SourceFloorId != existingCon.TargetFloorId)
	                    {
	                        iConnectionEndPoint = GetStartingPointOfConnLineToDifferentFloor();
	                        foreach (FloorViewModel fvm in vm.Floors)
	                        {
	                            if (fvm.FloorModel.StandardROMObjectProperties.ObjectId == existingCon.TargetFloorId)
	                            {
	                                iConnectionSourceFloorNumber = fvm.FloorViewModelNumber;
	                                break;
	                            }
	                        }
	                    }
	                    if (iConnectionCreationLine != null)
	                    {
	                        try
	                        {
	                            vm.Events.SuggestInvalidateForDeleted(iConnectionCreationLine);
	                        }
	                        catch
	                        {
	                        }
	                    }
	                    // EndPoint is set to the pressed point so the line appears at full length
	                    // at once, rather than at the zero length the constructor gives.
	                    iConnectionCreationLine = new ConnectionCreationLine(vm, iConnectionEndPoint) { EndPoint = point };
	                    vm.Events.SuggestInvalidateForAdded(iConnectionCreationLine);

	                    return true;
	                }
	            }
	            return false;
	        }

	        /// <summary>
	        /// Always returns the origin, (0, 0). It is the line start whenever the shown floor
	        /// differs from the source floor.
	        /// </summary>
	        private Point GetStartingPointOfConnLineToDifferentFloor()
	        {
	            return new Point(0, 0);
	        }

	        /// <summary>
	        /// AppFlowLog is resolved by the name "CurrentAppFlowLog", so connection and
	        /// reconnection debug lines share a log with EditToolPointer.
	        /// </summary>
	        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	        private static readonly ILog AppFlowLog = LogManager.GetLogger("CurrentAppFlowLog");
		}
}
