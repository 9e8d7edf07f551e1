/*
 * Lets the drawing view model pass requests to subscribers, such as panning, cursor snapping,
 * projection changes, menus, editor windows, hints, mouse-position queries, adorner-layer moves,
 * guideline snapping and display configuration, with one event per request kind. Each event is
 * paired with a protected On method and a public Suggest or Do method. The On method invokes the
 * event only when it has subscribers, and passes VM as the sender. Some public methods build the
 * argument object from plain values, while others forward an object the caller built. Apart from
 * the event subscriptions the broker holds no state, so with no subscribers these calls do
 * nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using VelviBex.Utils;
using VelviBex.Drawing;
using VelviBex.Drawing.DrawingText;


namespace VelviBex.ViewModel
{
    public partial class HomeDrawingViewModel
    {
        public partial class EventBroker
        {
            public event EventHandler<PanByVectorEventArgs> PanByVectorSuggested;

            /// <summary>
            /// The null check covers the case where nobody has subscribed: the delegate is then
            /// null, and the suggestion is dropped instead of throwing.
            /// </summary>
            protected void OnPanByVectorSuggested(PanByVectorEventArgs ea)
            {
                if (PanByVectorSuggested != null)
                    PanByVectorSuggested(VM, ea);
            }

            public void SuggestPanByVector(Vector suggestedPanVector)
            {
                // Puts the vector into a new args object as SuggestedPanVector; for example, a
                // call with (10, -5) gives each handler an args object whose SuggestedPanVector is
                // (10, -5).
                OnPanByVectorSuggested(new PanByVectorEventArgs { SuggestedPanVector = suggestedPanVector } );
            }      

            public event EventHandler<SuggestedCursorSnapArgs> CursorSnapSuggested;

            protected void OnCursorSnapSuggested(SuggestedCursorSnapArgs ea)
            {
                if (CursorSnapSuggested != null)
                    CursorSnapSuggested(VM, ea);
            }

            /// <summary>
            /// The point is passed as SnapPoint exactly as given; any conversion between coordinate
            /// spaces happens outside this method.
            /// </summary>
            public void SuggestCursorSnap(Point snapPoint)
            {               
                OnCursorSnapSuggested(new SuggestedCursorSnapArgs { SnapPoint = snapPoint });
            }

            public event EventHandler<SuggestedProjectionEventArgs> ProjectionSuggested;
            
            protected void OnProjectionSuggested(SuggestedProjectionEventArgs ea)
            {
                if (ProjectionSuggested != null)
                    ProjectionSuggested(VM, ea);
            }

            /// <summary>
            /// The string is forwarded as it is, null or empty included, because nothing here
            /// checks it.
            /// </summary>
            public void SuggestProjection(string suggestedProjection)
            {
                OnProjectionSuggested(new SuggestedProjectionEventArgs { SuggestedProjection = suggestedProjection });
            }

            public event EventHandler ContextMenuSuggested;

            protected void OnContextMenuSuggested(EventArgs ea)
            {
                if (ContextMenuSuggested != null)
                    ContextMenuSuggested(VM, ea);
            }

            /// <summary>
            /// The event carries no data, so the shared EventArgs.Empty is used instead of a new
            /// instance.
            /// </summary>
            public void SuggestContextMenu()
            {
                OnContextMenuSuggested(EventArgs.Empty);
            }

            public event EventHandler<SuggestedMemCellsEditorWindowEventArgs> MemCellsEditorWindowSuggested;

            protected void OnMemCellsEditorWindowSuggested(SuggestedMemCellsEditorWindowEventArgs ea)
            {
                if (MemCellsEditorWindowSuggested != null)
                    MemCellsEditorWindowSuggested(VM, ea);
            }

            /// <summary>
            /// Forwards the caller's object itself, not a copy, so handlers and caller see the same
            /// instance.
            /// </summary>
            public void SuggestMemCellsEditorWindow(SuggestedMemCellsEditorWindowEventArgs eventArgs)
            {
                OnMemCellsEditorWindowSuggested(eventArgs);
            }

            public event EventHandler<SuggestedStartHintOnVisualsEventArgs> StartHintOnVisualsSuggested;

            protected void OnStartHintOnVisualsSuggested(SuggestedStartHintOnVisualsEventArgs ea)
            {
                if (StartHintOnVisualsSuggested != null)
                    StartHintOnVisualsSuggested(VM, ea);
            }

            /// <summary>
            /// Start and stop are separate events, and this method does not track whether a hint is
            /// already running, so a second start call just raises the event again.
            /// </summary>
            public void SuggestStartHintOnVisuals(SuggestedStartHintOnVisualsEventArgs ea)
            {
                OnStartHintOnVisualsSuggested(ea);
            }

            public event EventHandler StopHintOnVisualsSuggested;

            protected void OnStopHintOnVisualsSuggested(EventArgs ea)
            {
                if (StopHintOnVisualsSuggested != null)
                    StopHintOnVisualsSuggested(VM, ea);
            }

            public void SuggestStopHintOnVisuals()
            {
                OnStopHintOnVisualsSuggested(EventArgs.Empty);
            }

            public event EventHandler<QueryWorkAreaMousePositionEventArgs> QueryWorkAreaMousePosition;

            protected void OnQueryWorkAreaMousePosition(QueryWorkAreaMousePositionEventArgs ea)
            {
                if (QueryWorkAreaMousePosition != null)
                    QueryWorkAreaMousePosition(VM, ea);
            }

            /// <summary>
            /// Every handler receives the same args instance that the caller holds, so the caller
            /// can read it once this returns; with no subscribers it comes back exactly as passed.
            /// </summary>
            public void DoQueryWorkAreaMousePosition(QueryWorkAreaMousePositionEventArgs ea)
            {
                OnQueryWorkAreaMousePosition(ea);
            }

            public event EventHandler<QueryAppWindowMousePositionEventArgs> QueryAppWindowMousePosition;

            protected void OnQueryAppWindowMousePosition(QueryAppWindowMousePositionEventArgs ea)
            {
                if (QueryAppWindowMousePosition != null)
                    QueryAppWindowMousePosition(VM, ea);
            }

            /// <summary>
            /// Works like the work-area query, but raises a separate event with its own args type,
            /// so subscribers to one do not see calls to the other.
            /// </summary>
            public void DoQueryAppWindowMousePosition(QueryAppWindowMousePositionEventArgs ea)
            {
                OnQueryAppWindowMousePosition(ea);
            }

            public event EventHandler<StartMoveInAdornerLayerEventArgs> StartMoveInAdornerLayer;

            protected void OnStartMoveInAdornerLayer(StartMoveInAdornerLayerEventArgs ea)
            {
                if (StartMoveInAdornerLayer != null)
                    StartMoveInAdornerLayer(VM, ea);
            }

            /// <summary>
            /// The start, move and stop events are raised independently, and nothing here checks
            /// that Start comes before Move or Move before Stop, so callers keep that order.
            /// </summary>
            public void DoStartMoveInAdornerLayer(StartMoveInAdornerLayerEventArgs ea)
            {
                OnStartMoveInAdornerLayer(ea);
            }

            public event EventHandler MoveInAdornerLayer;

            protected void OnMoveInAdornerLayer(EventArgs ea)
            {
                if (MoveInAdornerLayer != null)
                    MoveInAdornerLayer(VM, ea);
            }

            /// <summary>
            /// Carries no data, so a handler must keep whatever it needs from the start event.
            /// </summary>
            public void DoMoveInAdornerLayer()
            {
                OnMoveInAdornerLayer(EventArgs.Empty);
            }

            public event EventHandler StopMoveInAdornerLayer;

            protected void OnStopMoveInAdornerLayer(EventArgs ea)
            {
                if (StopMoveInAdornerLayer != null)
                    StopMoveInAdornerLayer(VM, ea);
            }

            public void DoStopMoveInAdornerLayer()
            {
                OnStopMoveInAdornerLayer(EventArgs.Empty);
            }

            public event EventHandler<SnapToGuidelinesEventArgs> SnapToGuidelines;
            
            protected void OnSnapToGuidelines(SnapToGuidelinesEventArgs ea)
            {
                if (SnapToGuidelines != null)
                    SnapToGuidelines(VM, ea);
            }

            /// <summary>
            /// Null for x or y is passed through as null; for example, (null, 40, true) gives X =
            /// null, Y = 40 and SnapPointer = true.
            /// </summary>
            public void DoSnapToGuidelines(double? x, double? y, bool snapPointer)
            {
                var ea = new SnapToGuidelinesEventArgs { X = x, Y = y, SnapPointer = snapPointer };

                OnSnapToGuidelines(ea);
            }

            public event EventHandler<SuggestedMemCellInVEConfigurationEventArgs> MemCellInVEConfigurationSuggested;

            protected void OnMMemCellInVEConfigurationSuggested(SuggestedMemCellInVEConfigurationEventArgs ea)
            {
                if (MemCellInVEConfigurationSuggested != null)
                    MemCellInVEConfigurationSuggested(VM, ea);
            }

            /// <summary>
            /// The only caller of the On method just above within this file; it forwards the
            /// caller's args instance unchanged.
            /// </summary>
            public void SuggestMemCellInVEConfiguration(SuggestedMemCellInVEConfigurationEventArgs eventArgs)
            {
                OnMMemCellInVEConfigurationSuggested(eventArgs);
            }

            public event EventHandler<SuggestedVEDescriptionDisplayConfigurationEventArgs> VeDescriptionDisplayConfigurationSuggested;

            protected void OnVeDescriptionDisplayConfigurationSuggested(SuggestedVEDescriptionDisplayConfigurationEventArgs ea)
            {
                if (VeDescriptionDisplayConfigurationSuggested != null)
                    VeDescriptionDisplayConfigurationSuggested(VM, ea);
            }

            /// <summary>
            /// Like the other forwarding methods, this hands the caller's own object to every
            /// handler, so any changes they make are visible to the caller afterwards.
            /// </summary>
            public void SuggestVeDescriptionDisplayConfiguration(SuggestedVEDescriptionDisplayConfigurationEventArgs eventArgs)
            {
                OnVeDescriptionDisplayConfigurationSuggested(eventArgs);
            }

            public event EventHandler<MouseMoveDuringCreatingConnectionEventArgs> MouseMoveDuringCreatingConnection;
        }
    }
}
