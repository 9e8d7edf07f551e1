/*
 * Draws the selected floor of a home drawing in WPF and turns the HomeDrawingViewModel's event
 * broker requests into screen actions: pointer capture, cursors, panning, auto-scroll, snap
 * guidelines, popups, context menus, modal dialogs and drops of picker elements. Visuals of every
 * floor are cached in iAllVisuals by floor id and representation id. Only the selected floor's
 * visuals sit in the display list iDOVSE, kept in ascending DisplayZOrderPriority so new visuals
 * go in at the right index. An invalidate either resizes the canvas or applies each change's state
 * and then resets it. Zoom is previewed with ScaleTransforms until a one-shot two-second timer
 * redraws at the real scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Utils.Extensions;
using ALDADEX.Canvas;
using VelviBex.View.Dialogs;
using VelviBex.ViewModel;
using VelviBex.View;
using VelviBex.ViewModel.MainWorkArea;
using VelviBex.Utils;
using WELLERO.Model;
using WELLERO.Visuals.DisplayOnly;
using WELLERO.VectorSubElements;
using WELLERO.Visuals.Transformable;
using WELLERO.PropertiesOfVisuals;
using VelviBex.AddModule;
using System.ComponentModel;
using Math = System.Math;

namespace VelviBex.Canvas
{
    /// <summary>
    /// Holds the view-side state of the drawing: the visual cache and display list, the scale
    /// bookkeeping for zoom previews, the adorner used while moving or hinting, and a context menu
    /// that is rebuilt each time it opens.
    /// </summary>
    public class HCMainCanvas : SingleVectorSubElementCanvas
    {
        /// <summary>
        /// Distance in canvas units that each auto-scroll tick moves the offset on an axis where
        /// the captured pointer is outside the viewport. At one tick per 100 ms this is up to 500
        /// units per second.
        /// </summary>
        private const double SCROLL_MOVE_Step_X = 50;
        private const double SCROLL_MOVE_Step_Y = 50;

        /// <summary>
        /// Cache of all created visuals: the outer key is a floor's object id, the inner key a
        /// representation id, the value the visuals that representation produced. Entries outlive
        /// floor switches, so going back to a floor rebuilds the display list without recreating
        /// visuals; a connection spanning floors has an entry under each floor it touches.
        /// </summary>
        private readonly IDictionary<int, IDictionary<int, IList<DisplayOnlyVisual>>> iAllVisuals;
        /// <summary>
        /// Display list of the shown floor, also handed to the base class as iVSE. The insert
        /// methods assume it stays in ascending DisplayZOrderPriority.
        /// </summary>
        private readonly DisplayOnlyVectorSubElement iDOVSE;

        /// <summary>
        /// Drawing size seen at the last resize; an invalidate whose RealDrawingSize differs takes
        /// the resize path instead of change processing.
        /// </summary>
        private double iOldDrawingSize;

        /// <summary>
        /// Scroll delta actually applied by the previous pan request after clamping; the next pan
        /// request adds it to its vector.
        /// </summary>
        private double iLastHorizontalPan;
        private double iLastVerticalPan;

        /// <summary>
        /// Visuals highlighted by the current hint; filled by the start-hint handler and emptied
        /// and dropped by the stop-hint handler.
        /// </summary>
        private List<DisplayOnlyVisual> iAnimatedVisuals;

        /// <summary>
        /// One-shot timer: every resize restarts it, so it fires 2000 ms after the last zoom step,
        /// redraws the visuals at real scale and stops itself.
        /// </summary>
        private readonly DispatcherTimer iHighQualityRedrawTimer;
        /// <summary>
        /// Ticks every 100 ms from construction on; the tick scrolls only while the mouse is
        /// captured and the left button is down.
        /// </summary>
        private readonly DispatcherTimer iAutoScrollTimer;

        /// <summary>
        /// Scale of the previous resize; the ratio of the new scale to this one scales the scroll
        /// offsets.
        /// </summary>
        private double iOldScale = 1;
        /// <summary>
        /// Scale in effect when the current burst of zoom steps began. It is set only while the
        /// high-quality timer is idle, and the tick uses it to scale on-screen editable visuals by
        /// the whole burst.
        /// </summary>
        private double iBeforeChangeScale = 1;
        /// <summary>
        /// Scale the cached visuals were last really drawn at; resize previews use DTP.Scale
        /// divided by this as their ScaleTransform factor.
        /// </summary>
        private double iVisualsCurrentScale = 1;

        /// <summary>
        /// Index of the mobile-grid cell marked while the context menu is open, or -1 for none;
        /// with the next field it lets the menu's Closed handler unmark the cell.
        /// </summary>
        private int MarkedMobileCellIndex = -1;

        private HomeDrawingViewModel ViewModel { get; set; }

        private MobileDisplayProperties MobileDisplayPropertiesForCurrentContextMenu = null;
        private readonly ContextMenu iContextMenu;

        /// <summary>
        /// Static, so the number after the default room name is shared by every canvas and grows by
        /// one on each confirmed room-name dialog.
        /// </summary>
        private static int roomCounter = 1;

        /// <summary>
        /// Pairs a snap guideline with the coordinate it was drawn at, so a repeated request at the
        /// same coordinate skips the redraw.
        /// </summary>
        class SnapHelper
        {
            private double m_Coord;
            private DisplayOnlyLine m_Guideline;

            public double Coord
            {
                get { return m_Coord; }
                set { m_Coord = value; }
            }

            public DisplayOnlyLine Guideline
            {
                get { return m_Guideline; }
                set { m_Guideline = value; }
            }
        }

        /// <summary>
        /// One guideline per axis; null while that axis has no snap.
        /// </summary>
        private SnapHelper iXSnapGuideline;
        private SnapHelper iYSnapGuideline;


        /// <summary>
        /// Adorner for either the visual hint or the moved element; the two uses share this field.
        /// </summary>
        private MovedObjectAdorner iAdorner;

        /// <summary>
        /// Layer the move adorner was added to, kept so the stop handler can remove both the
        /// adorner and the clip it set.
        /// </summary>
        private AdornerLayer iLayer;

        /// <summary>
        /// Last pointer position in AdornerScope coordinates; each move call shifts the adorner by
        /// the delta since the previous call.
        /// </summary>
        private double iLastGlobalMousePosX;
        private double iLastGlobalMousePosY;

        /// <summary>
        /// The display list is created first because iVSE, the tooltip helper and the popup all use
        /// the canvas. FindResource needs the ContextMenuStyle resource to be reachable from here,
        /// or construction throws.
        /// </summary>
        public HCMainCanvas()
            : base()
        {
            iDOVSE = new DisplayOnlyVectorSubElement(this);
            // Hands the display list to the base class field, so the base draws the same list this
            // class edits.
            iVSE = iDOVSE;
            iAllVisuals = new Dictionary<int, IDictionary<int, IList<DisplayOnlyVisual>>>(16);

            VETooltipHelper = new VETooltipHelper(this);

            FocusVisualStyle = null;
            AllowDrop = true;
            // A Background, even a transparent one, lets empty areas take the mouse and drops.
            Background = Brushes.Transparent;


            DataContextChanged += new DependencyPropertyChangedEventHandler(HCMainCanvas_DataContextChanged);
            CreateProjectionPopup();
            iContextMenu = new ContextMenu { Style = (Style)FindResource("ContextMenuStyle") };

            // The auto-scroll timer starts now and runs for the life of the canvas; its tick
            // itself checks capture and button state.
            iAutoScrollTimer = new DispatcherTimer();
            iAutoScrollTimer.Tick += new EventHandler(iAutoScrollTimer_Tick);
            iAutoScrollTimer.Interval = TimeSpan.FromMilliseconds(100);
            iAutoScrollTimer.Start();

            iHighQualityRedrawTimer = new DispatcherTimer();
            iHighQualityRedrawTimer.Tick += new EventHandler(iHighQualityRedrawTimer_Tick);
            iHighQualityRedrawTimer.Interval = TimeSpan.FromMilliseconds(2000);
            // Created stopped; only UpdateSizeScrollsRunHighQualityTimer starts it.
            iHighQualityRedrawTimer.Stop();
        }

        /// <summary>
        /// Cache of the selected floor, keyed by representation id, or null when no floor or floor
        /// model is selected. The first access for a floor adds an empty dictionary, so callers can
        /// add to it without checking.
        /// </summary>
        private IDictionary<int, IList<DisplayOnlyVisual>> SelectedFloorVisuals
        {
            get
            {
                if (ViewModel.SelectedFloorViewModel == null || ViewModel.SelectedFloorViewModel.FloorModel == null)
                    return null;
                int floorId = ViewModel.SelectedFloorViewModel.FloorModel.StandardROMObjectProperties.ObjectId;

                if (!iAllVisuals.ContainsKey(floorId))
                    iAllVisuals.Add(floorId, new Dictionary<int, IList<DisplayOnlyVisual>>(2048));

                return iAllVisuals[floorId];
            }
        }

        private void HCMainCanvas_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // DataContext must be a HomeDrawingViewModel: another type throws
            // InvalidCastException, and null fails on the next line.
            ViewModel = (HomeDrawingViewModel)DataContext;

            iOldDrawingSize = ViewModel.DTP.RealDrawingSize;

            HomeDrawingViewModel oldViewModel = e.OldValue as HomeDrawingViewModel;

            // Handlers are detached from the previous view model so it stops driving this canvas.
            if (oldViewModel != null)
            {
                oldViewModel.PropertyChanged -= new PropertyChangedEventHandler(vm_PropertyChanged);
                oldViewModel.Events.InvalidateSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs>(vm_InvalidateSuggested);
                oldViewModel.Events.PointerCaptureSuggested -= new EventHandler(vm_PointerCaptureSuggested);
                oldViewModel.Events.PointerReleaseSuggested -= new EventHandler(vm_PointerReleaseSuggested);
                oldViewModel.Events.CursorChangeSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedCursorEventArgs>(vm_CursorChangeSuggested);
                oldViewModel.Events.PanByVectorSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.PanByVectorEventArgs>(vm_PanByVectorSuggested);
                oldViewModel.Events.ProjectionSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedProjectionEventArgs>(vm_ProjectionSuggested);
                oldViewModel.Events.ContextMenuSuggested -= new EventHandler(vm_ContextMenuSuggested);
                oldViewModel.Events.MemCellsEditorWindowSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedMemCellsEditorWindowEventArgs>(vm_MemCellsEditorWindowSuggested);
                oldViewModel.Events.MemCellInVEConfigurationSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs>(vm_MemCellInVEConfigurationSuggested);
                oldViewModel.Events.VeDescriptionDisplayConfigurationSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs>(vm_VeDescriptionDisplayConfigurationSuggested);
                oldViewModel.Events.ClearSuggested -= new EventHandler(vm_ClearSuggested);
                oldViewModel.Events.StartHintOnVisualsSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedStartHintOnVisualsEventArgs>(vm_StartHintOnVisualsSuggested);
                oldViewModel.Events.StopHintOnVisualsSuggested -= new EventHandler(vm_StopHintOnVisualsSuggested);
                oldViewModel.Events.QueryWorkAreaMousePosition -= new EventHandler<HomeDrawingViewModel.EventBroker.QueryWorkAreaMousePositionEventArgs>(vm_QueryWorkAreaMousePosition);
                oldViewModel.Events.QueryAppWindowMousePosition -= new EventHandler<HomeDrawingViewModel.EventBroker.QueryAppWindowMousePositionEventArgs>(vm_QueryAppWindowMousePosition);
                oldViewModel.Events.StartMoveInAdornerLayer -= new EventHandler<HomeDrawingViewModel.EventBroker.StartMoveInAdornerLayerEventArgs>(vm_StartMoveInAdornerLayer);
                oldViewModel.Events.MoveInAdornerLayer -= new EventHandler(vm_MoveInAdornerLayer);
                oldViewModel.Events.StopMoveInAdornerLayer -= new EventHandler(vm_StopMoveInAdornerLayer);
                oldViewModel.Events.SnapToGuidelines -= new EventHandler<HomeDrawingViewModel.EventBroker.SnapToGuidelinesEventArgs>(vm_SnapToGuidelines);
                oldViewModel.Events.CursorSnapSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedCursorSnapArgs>(vm_CursorSnapSuggested);
                oldViewModel.Events.ProgramRFMDialogSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs>(vm_ProgramRFMDialogSuggested);
                oldViewModel.Events.UnregisterDialogSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.UnregisterDialogSuggestedEventArgs>(vm_UnregisterDialogSuggested);
                oldViewModel.Events.SetIdForRFMDialogSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SetIdForRFMDialogSuggestedEventArgs>(vm_SetIdForRFMDialogSuggested);
                oldViewModel.Events.ShowInfoDialogSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.ShowInfoDialogSuggestedEventArgs>(vm_ShowInfoDialogSuggested);
                oldViewModel.Events.DeleteDialogSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.DeleteDialogSuggestedEventArgs>(vm_DeleteDialogSuggested);
                oldViewModel.Events.SetRoomNameSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SetRoomNameSuggestedEventArgs>(vm_SetRoomNameSuggested);
                oldViewModel.Events.RefreshIVisualElementsSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.RefreshIVisualElementEventArgs>(vm_RefreshIVisualElementsSuggested);
                oldViewModel.Events.AskForRoomDelete -= new EventHandler<HomeDrawingViewModel.EventBroker.AskForRoomDeleteEventArgs>(vm_AskForRoomDelete);
                oldViewModel.Events.VETooltipSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.VETooltipSuggestedEventArgs>(vm_VETooltipSuggested);
                oldViewModel.Events.VisualIdChangeRequest -= new EventHandler<HomeDrawingViewModel.EventBroker.VisualIdChangeRequestEventArgs>(vm_VisualIdChangeRequest);
                oldViewModel.Events.VisualsFilterChanged -= new EventHandler<HomeDrawingViewModel.EventBroker.VisualsFilterChangedEventArgs>(vm_VisualsFilterChanged);
                oldViewModel.Events.VisualsOpacityChangeRequest -= new EventHandler<HomeDrawingViewModel.EventBroker.VisualsOpacityChangeRequestArgs>(vm_VisualsOpacityChangeRequest);
                oldViewModel.Events.ChooseMobileGridProperties -= new EventHandler<HomeDrawingViewModel.EventBroker.ChooseMobileGridPropertiesEventArgs>(vm_ChooseMobileGridProperties);
                oldViewModel.Events.MouseMoveDuringCreatingConnection -= new EventHandler<HomeDrawingViewModel.EventBroker.MouseMoveDuringCreatingConnectionEventArgs>(vm_MouseMoveDuringCreatingConnection);
            }

            // Each subscription removes before it adds, so setting the same view model again does
            // not attach a handler twice and run it twice per event.
            ViewModel.PropertyChanged -= new PropertyChangedEventHandler(vm_PropertyChanged);
            ViewModel.PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);

            ViewModel.Events.InvalidateSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs>(vm_InvalidateSuggested);
            ViewModel.Events.InvalidateSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs>(vm_InvalidateSuggested);

            ViewModel.Events.PointerCaptureSuggested -= new EventHandler(vm_PointerCaptureSuggested);
            ViewModel.Events.PointerCaptureSuggested += new EventHandler(vm_PointerCaptureSuggested);

            ViewModel.Events.PointerReleaseSuggested -= new EventHandler(vm_PointerReleaseSuggested);
            ViewModel.Events.PointerReleaseSuggested += new EventHandler(vm_PointerReleaseSuggested);

            ViewModel.Events.CursorChangeSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedCursorEventArgs>(vm_CursorChangeSuggested);
            ViewModel.Events.CursorChangeSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedCursorEventArgs>(vm_CursorChangeSuggested);

            ViewModel.Events.PanByVectorSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.PanByVectorEventArgs>(vm_PanByVectorSuggested);
            ViewModel.Events.PanByVectorSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.PanByVectorEventArgs>(vm_PanByVectorSuggested);

			ViewModel.Events.ProjectionSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedProjectionEventArgs>(vm_ProjectionSuggested);
            ViewModel.Events.ProjectionSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedProjectionEventArgs>(vm_ProjectionSuggested);

            ViewModel.Events.ContextMenuSuggested -= new EventHandler(vm_ContextMenuSuggested);
            ViewModel.Events.ContextMenuSuggested += new EventHandler(vm_ContextMenuSuggested);
            
            ViewModel.Events.MemCellsEditorWindowSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedMemCellsEditorWindowEventArgs>(vm_MemCellsEditorWindowSuggested);
            ViewModel.Events.MemCellsEditorWindowSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedMemCellsEditorWindowEventArgs>(vm_MemCellsEditorWindowSuggested);
            
            ViewModel.Events.MemCellInVEConfigurationSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs>(vm_MemCellInVEConfigurationSuggested);
            ViewModel.Events.MemCellInVEConfigurationSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs>(vm_MemCellInVEConfigurationSuggested);

            ViewModel.Events.VeDescriptionDisplayConfigurationSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs>(vm_VeDescriptionDisplayConfigurationSuggested);
            ViewModel.Events.VeDescriptionDisplayConfigurationSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs>(vm_VeDescriptionDisplayConfigurationSuggested);

            ViewModel.Events.ClearSuggested -= new EventHandler(vm_ClearSuggested);
            ViewModel.Events.ClearSuggested += new EventHandler(vm_ClearSuggested);
           
            ViewModel.Events.StartHintOnVisualsSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedStartHintOnVisualsEventArgs>(vm_StartHintOnVisualsSuggested);
            ViewModel.Events.StartHintOnVisualsSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedStartHintOnVisualsEventArgs>(vm_StartHintOnVisualsSuggested);
            
            ViewModel.Events.StopHintOnVisualsSuggested -= new EventHandler(vm_StopHintOnVisualsSuggested);
            ViewModel.Events.StopHintOnVisualsSuggested += new EventHandler(vm_StopHintOnVisualsSuggested);

            ViewModel.Events.QueryWorkAreaMousePosition -= new EventHandler<HomeDrawingViewModel.EventBroker.QueryWorkAreaMousePositionEventArgs>(vm_QueryWorkAreaMousePosition);
            ViewModel.Events.QueryWorkAreaMousePosition += new EventHandler<HomeDrawingViewModel.EventBroker.QueryWorkAreaMousePositionEventArgs>(vm_QueryWorkAreaMousePosition);
            
            ViewModel.Events.QueryAppWindowMousePosition -= new EventHandler<HomeDrawingViewModel.EventBroker.QueryAppWindowMousePositionEventArgs>(vm_QueryAppWindowMousePosition);
            ViewModel.Events.QueryAppWindowMousePosition += new EventHandler<HomeDrawingViewModel.EventBroker.QueryAppWindowMousePositionEventArgs>(vm_QueryAppWindowMousePosition);
            
            ViewModel.Events.StartMoveInAdornerLayer -= new EventHandler<HomeDrawingViewModel.EventBroker.StartMoveInAdornerLayerEventArgs>(vm_StartMoveInAdornerLayer);
            ViewModel.Events.StartMoveInAdornerLayer += new EventHandler<HomeDrawingViewModel.EventBroker.StartMoveInAdornerLayerEventArgs>(vm_StartMoveInAdornerLayer);
            
            ViewModel.Events.MoveInAdornerLayer -= new EventHandler(vm_MoveInAdornerLayer);
            ViewModel.Events.MoveInAdornerLayer += new EventHandler(vm_MoveInAdornerLayer);
            
            ViewModel.Events.StopMoveInAdornerLayer -= new EventHandler(vm_StopMoveInAdornerLayer);
            ViewModel.Events.StopMoveInAdornerLayer += new EventHandler(vm_StopMoveInAdornerLayer);
            
            ViewModel.Events.SnapToGuidelines -= new EventHandler<HomeDrawingViewModel.EventBroker.SnapToGuidelinesEventArgs>(vm_SnapToGuidelines);
            ViewModel.Events.SnapToGuidelines += new EventHandler<HomeDrawingViewModel.EventBroker.SnapToGuidelinesEventArgs>(vm_SnapToGuidelines);
            
            ViewModel.Events.CursorSnapSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedCursorSnapArgs>(vm_CursorSnapSuggested);
            ViewModel.Events.CursorSnapSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.SuggestedCursorSnapArgs>(vm_CursorSnapSuggested);

            ViewModel.Events.ProgramRFMDialogSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs>(vm_ProgramRFMDialogSuggested);
            ViewModel.Events.ProgramRFMDialogSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs>(vm_ProgramRFMDialogSuggested);

            ViewModel.Events.UnregisterDialogSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.UnregisterDialogSuggestedEventArgs>(vm_UnregisterDialogSuggested);
            ViewModel.Events.UnregisterDialogSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.UnregisterDialogSuggestedEventArgs>(vm_UnregisterDialogSuggested);

            ViewModel.Events.SetIdForRFMDialogSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SetIdForRFMDialogSuggestedEventArgs>(vm_SetIdForRFMDialogSuggested);
            ViewModel.Events.SetIdForRFMDialogSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.SetIdForRFMDialogSuggestedEventArgs>(vm_SetIdForRFMDialogSuggested);

            ViewModel.Events.ShowInfoDialogSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.ShowInfoDialogSuggestedEventArgs>(vm_ShowInfoDialogSuggested);
            ViewModel.Events.ShowInfoDialogSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.ShowInfoDialogSuggestedEventArgs>(vm_ShowInfoDialogSuggested);

            ViewModel.Events.DeleteDialogSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.DeleteDialogSuggestedEventArgs>(vm_DeleteDialogSuggested);
            ViewModel.Events.DeleteDialogSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.DeleteDialogSuggestedEventArgs>(vm_DeleteDialogSuggested);

            ViewModel.Events.SetRoomNameSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.SetRoomNameSuggestedEventArgs>(vm_SetRoomNameSuggested);
            ViewModel.Events.SetRoomNameSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.SetRoomNameSuggestedEventArgs>(vm_SetRoomNameSuggested);

            ViewModel.Events.RefreshIVisualElementsSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.RefreshIVisualElementEventArgs>(vm_RefreshIVisualElementsSuggested);
            ViewModel.Events.RefreshIVisualElementsSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.RefreshIVisualElementEventArgs>(vm_RefreshIVisualElementsSuggested);

            ViewModel.Events.AskForRoomDelete -= new EventHandler<HomeDrawingViewModel.EventBroker.AskForRoomDeleteEventArgs>(vm_AskForRoomDelete);
            ViewModel.Events.AskForRoomDelete += new EventHandler<HomeDrawingViewModel.EventBroker.AskForRoomDeleteEventArgs>(vm_AskForRoomDelete);

            ViewModel.Events.AskForMobileGridDelete -= new EventHandler<HomeDrawingViewModel.EventBroker.AskForMobileGridDeleteEventArgs>(vm_AskForMobileGridDelete);
            ViewModel.Events.AskForMobileGridDelete += new EventHandler<HomeDrawingViewModel.EventBroker.AskForMobileGridDeleteEventArgs>(vm_AskForMobileGridDelete);

            ViewModel.Events.VETooltipSuggested -= new EventHandler<HomeDrawingViewModel.EventBroker.VETooltipSuggestedEventArgs>(vm_VETooltipSuggested);
            ViewModel.Events.VETooltipSuggested += new EventHandler<HomeDrawingViewModel.EventBroker.VETooltipSuggestedEventArgs>(vm_VETooltipSuggested);

            ViewModel.Events.VisualIdChangeRequest -= new EventHandler<HomeDrawingViewModel.EventBroker.VisualIdChangeRequestEventArgs>(vm_VisualIdChangeRequest);
            ViewModel.Events.VisualIdChangeRequest += new EventHandler<HomeDrawingViewModel.EventBroker.VisualIdChangeRequestEventArgs>(vm_VisualIdChangeRequest);

            ViewModel.Events.VisualsFilterChanged -= new EventHandler<HomeDrawingViewModel.EventBroker.VisualsFilterChangedEventArgs>(vm_VisualsFilterChanged);
            ViewModel.Events.VisualsFilterChanged += new EventHandler<HomeDrawingViewModel.EventBroker.VisualsFilterChangedEventArgs>(vm_VisualsFilterChanged);

            ViewModel.Events.VisualsOpacityChangeRequest -= new EventHandler<HomeDrawingViewModel.EventBroker.VisualsOpacityChangeRequestArgs>(vm_VisualsOpacityChangeRequest);
            ViewModel.Events.VisualsOpacityChangeRequest += new EventHandler<HomeDrawingViewModel.EventBroker.VisualsOpacityChangeRequestArgs>(vm_VisualsOpacityChangeRequest);
            
            ViewModel.Events.ChooseMobileGridProperties -= new EventHandler<HomeDrawingViewModel.EventBroker.ChooseMobileGridPropertiesEventArgs>(vm_ChooseMobileGridProperties);
            ViewModel.Events.ChooseMobileGridProperties += new EventHandler<HomeDrawingViewModel.EventBroker.ChooseMobileGridPropertiesEventArgs>(vm_ChooseMobileGridProperties);

            ViewModel.Events.MouseMoveDuringCreatingConnection -= new EventHandler<HomeDrawingViewModel.EventBroker.MouseMoveDuringCreatingConnectionEventArgs>(vm_MouseMoveDuringCreatingConnection);
            ViewModel.Events.MouseMoveDuringCreatingConnection += new EventHandler<HomeDrawingViewModel.EventBroker.MouseMoveDuringCreatingConnectionEventArgs>(vm_MouseMoveDuringCreatingConnection);

            // Null event args force the resize branch of vm_InvalidateSuggested, sizing the canvas
            // and scroll offsets for the new view model.
            vm_InvalidateSuggested(ViewModel, null);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // A right button held at this moment makes the press Auxiliary; anything else is
            // reported as Main. The position is in canvas coordinates, which include the scroll
            // offset.
            Point p = e.GetPosition(this);
            PointerButtonsEnum pointerButtons = PointerButtonsEnum.Main;
            if (e.RightButton == MouseButtonState.Pressed)
                pointerButtons = PointerButtonsEnum.Auxiliary;

            ViewModel.PointerButtonDown(pointerButtons, p);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(this);
            PointerButtonsEnum pointerButtons = PointerButtonsEnum.Main;

            // The release is mapped from the button that changed, so releasing the left button
            // while the right one is held reports Main.
            if (e.ChangedButton == MouseButton.Right)
                pointerButtons = PointerButtonsEnum.Auxiliary;

            ViewModel.PointerButtonUp(pointerButtons, p);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            PointerButtonsEnum pointerButtons = PointerButtonsEnum.None;

            // Left takes precedence when both are held; with no button held the view model
            // receives None, i.e. a hover.
            if (e.LeftButton == MouseButtonState.Pressed)
                pointerButtons = PointerButtonsEnum.Main;
            else if (e.RightButton == MouseButtonState.Pressed)
                pointerButtons = PointerButtonsEnum.Auxiliary;

            ViewModel.PointerMove(pointerButtons, p);
        }

        /// <summary>
        /// An element dragged from the picker (a OneVEInPickerViewModel) may be dropped on the
        /// floor anywhere outside the mobile grids, and into an empty grid cell that takes its
        /// protocol; the hovered cell is marked meanwhile.
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            OneVEInPickerViewModel picked = e.Data.GetData(typeof(OneVEInPickerViewModel)) as OneVEInPickerViewModel;
            FloorViewModel floor = ViewModel == null ? null : ViewModel.SelectedFloorViewModel;
            // Refused by default; only a picker element over a selected floor can be accepted.
            e.Effects = DragDropEffects.None;
            if (picked != null && floor != null)
            {
                Point p = e.GetPosition(this);
                bool allowDrop;
                floor.MarkMobileGridCellIfPointIsOverOne(p, true, picked.VEProperties.Protocol.ToString(), out allowDrop);
                // Copy is allowed when the marked cell accepts the element's protocol, or when the
                // point is on the floor outside every mobile grid; over a cell that does not
                // accept it the drop stays refused.
                if (allowDrop || !floor.IsOverMobileGrid(p, true))
                    e.Effects = DragDropEffects.Copy;
            }
            // Marked handled so handlers further up the tree do not override the effect set here.
            e.Handled = true;
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            // Clears the cell marker set during drag-over, so no cell stays highlighted after the
            // drag leaves the canvas.
            if (ViewModel != null && ViewModel.SelectedFloorViewModel != null)
                ViewModel.SelectedFloorViewModel.ClearMobileGridCellMarkers();
        }

        protected override void OnDrop(DragEventArgs e)
        {
            OneVEInPickerViewModel picked = e.Data.GetData(typeof(OneVEInPickerViewModel)) as OneVEInPickerViewModel;
            FloorViewModel floor = ViewModel == null ? null : ViewModel.SelectedFloorViewModel;
            // IsDropAllowed checks again on the floor side, so a drop on a refused spot adds
            // nothing.
            if (picked != null && floor != null && floor.IsDropAllowed())
            {
                Point p = e.GetPosition(this);
                // The preset choice and the placement (on the floor or into the marked cell) are
                // the floor view model's.
                floor.AddVectorElementAtPosition(new Model.VectorElementsManager.Key(picked.VEProperties.Class, picked.VEProperties.Protocol), p);
                // The element just placed at the drop point is refreshed so it shows at once.
                floor.RefreshElementPlacedAtGivenPoint(p);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Only a change of the selected floor is handled: the display list is rebuilt from that
        /// floor's cache.
        /// </summary>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {

                case "SelectedFloorViewModel":

                    // The list is emptied first so no visual of the previous floor stays drawn.
                    iDOVSE.Clear();

                    IDictionary<int, IList<DisplayOnlyVisual>> floorVisuals = SelectedFloorVisuals;

                    if (floorVisuals != null)
                    {
                        // Groups cached visuals by DisplayZOrderPriority; SortedList enumerates
                        // keys in ascending order, so the rebuilt list keeps the order the insert
                        // methods rely on. Example: priorities 3, 1, 3, 2 come out as 1, 2, 3, 3.
                        // Within one priority the order follows dictionary enumeration.
                        SortedList<int, List<DisplayOnlyVisual>> visualsListOrderedByZOrder = new SortedList<int, List<DisplayOnlyVisual>>();
                        foreach (int key in floorVisuals.Keys)
                        {
                            int key1 = key;
                            foreach (DisplayOnlyVisual visual in floorVisuals[key1])
                            {
                                if (!visualsListOrderedByZOrder.ContainsKey(visual.DisplayZOrderPriority))
                                {
                                    visualsListOrderedByZOrder.Add(visual.DisplayZOrderPriority, new List<DisplayOnlyVisual>());
                                }
                                visualsListOrderedByZOrder[visual.DisplayZOrderPriority].Add(visual);
                            }
                        }

                        foreach (int key in visualsListOrderedByZOrder.Keys)
                        {
                            int key1 = key;
                            iDOVSE.AddRange(visualsListOrderedByZOrder[key1]);
                        }
                        
                    }

                    break;

            }
        }


        /// <summary>
        /// A changed drawing size or null args mean a zoom or reset: the canvas is resized and no
        /// change is applied in that call. Otherwise every listed change is applied to the selected
        /// floor's cache and display list according to its state.
        /// </summary>
        private void vm_InvalidateSuggested(object sender, HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs e)
        {
            if ((ViewModel.DTP.RealDrawingSize != iOldDrawingSize) || (e == null))
            {
                UpdateSizeScrollsRunHighQualityTimer();

            }
            else
            {
                IDictionary<int, IList<DisplayOnlyVisual>> floorVisuals = SelectedFloorVisuals;

                // Without a change list or a selected floor there is nothing to apply.
                if (e.Changes == null || floorVisuals == null)
                    return;

                foreach (IVisualRepresentation change in e.Changes)
                {
                    switch (change.VisualRepresentationState)
                    {
                        case VisualRepresentationState.AddedToCurrentFloor:
                            // Connections take their own path because their visuals are spread
                            // over floors and tagged with floor ids.
                            if (change is VelviBex.Model.MemCellsConnection)
                            {
                                ProcessAddedToCurrentFloorForMemCellsConnection(change);
                            }
                            else
                            {
                                ProcessAddedToCurrentFloor(floorVisuals, change);
                            }

                            break;
                        case VisualRepresentationState.Moved:
                            ProcessMovedOnCurrentFloor(floorVisuals, change);
                            break;
                        case VisualRepresentationState.Deleted:
                            ProcessDeletedIVisualRepresentation(floorVisuals, change);
                            break;
                        case VisualRepresentationState.Hidden:
                            ProcessHideIVisualRepresentation(floorVisuals, change);
                            break;
                        case VisualRepresentationState.Shown:
                            ProcessShowIVisualRepresentation(floorVisuals, change);
                            break;
                        // Refresh is a delete followed by the add path, so the representation's
                        // visuals are rebuilt from scratch.
                        case VisualRepresentationState.Refresh:
                            ProcessDeletedIVisualRepresentation(floorVisuals, change);
                            goto case VisualRepresentationState.AddedToCurrentFloor;
                    }

                    // Resetting the state after processing keeps a later invalidate from applying
                    // the same change again.
                    change.ResetRepresentationState();
                }
            }
        }

        private void vm_PointerCaptureSuggested(object sender, EventArgs e)
        {
            // Capture keeps mouse events coming to the canvas while the pointer is dragged outside
            // it; the auto-scroll tick works only while capture is held.
            CaptureMouse();
        }

        private void vm_PointerReleaseSuggested(object sender, EventArgs e)
        {
            ReleaseMouseCapture();
        }

        private void vm_CursorChangeSuggested(object sender, HomeDrawingViewModel.EventBroker.SuggestedCursorEventArgs e)
        {
            Cursor = e.SuggestedCursor;
        }

        private void vm_QueryWorkAreaMousePosition(object sender, HomeDrawingViewModel.EventBroker.QueryWorkAreaMousePositionEventArgs e)
        {
            // Position relative to this canvas, copied into a new Point for the requester.
            Point p = Mouse.PrimaryDevice.GetPosition(this);
            e.MousePos = new Point(p.X, p.Y);
        }

        private void vm_QueryAppWindowMousePosition(object sender, HomeDrawingViewModel.EventBroker.QueryAppWindowMousePositionEventArgs e)
        {
            // Position in main-window coordinates rather than canvas coordinates.
            Point p = Mouse.GetPosition(Application.Current.MainWindow);

            e.MousePos = p;
        }

        /// <summary>
        /// While a connection is drawn, a floor tab under the pointer (a main-window position)
        /// selects that floor and carries the line onto it.
        /// </summary>
        private void vm_MouseMoveDuringCreatingConnection(object sender, HomeDrawingViewModel.EventBroker.MouseMoveDuringCreatingConnectionEventArgs e)
        {
            // Hidden elements (the remote-control view over the project view) are skipped.
            DependencyObject tab = null;
            // Hit testing stops at the first result, which is the topmost visible visual at the
            // point.
            VisualTreeHelper.HitTest(Application.Current.MainWindow,
                d => d is UIElement && !((UIElement)d).IsVisible ? HitTestFilterBehavior.ContinueSkipSelfAndChildren : HitTestFilterBehavior.Continue,
                r => { tab = r.VisualHit; return HitTestResultBehavior.Stop; },
                new PointHitTestParameters(e.MousePos));
            // Walks up from the hit visual to its enclosing TabItem; a hit outside any tab ends
            // with null and nothing changes.
            while (tab != null && !(tab is TabItem))
                tab = VisualTreeHelper.GetParent(tab);
            FloorViewModel floor = tab == null ? null : ((TabItem)tab).DataContext as FloorViewModel;
            // Only a tab bound to another floor switches floors; staying over the current floor's
            // tab does nothing.
            if (floor == null || floor == ViewModel.SelectedFloorViewModel)
                return;

            // The floor is selected before the view model is told, so the connection continues on
            // the newly selected floor.
            ViewModel.SelectedFloorViewModel = floor;
            ViewModel.FloorChangedDuringConnectionCreation(floor.FloorViewModelNumber);
        }

        /// <summary>
        /// Pans by moving the ScrollViewer offsets. The canvas must be the direct child of a
        /// ScrollViewer, or the Parent cast throws.
        /// </summary>
        private void vm_PanByVectorSuggested(object sender, HomeDrawingViewModel.EventBroker.PanByVectorEventArgs e)
        {
            Vector panVector = e.SuggestedPanVector;
            // The suggested vector is negated and the delta applied by the previous call is added.
            // Example: suggestion (-20, 0), last horizontal pan 5, offset 100: the new offset is
            // 100 + 20 + 5 = 125.
            panVector.Negate();

            panVector.X += iLastHorizontalPan;
            panVector.Y += iLastVerticalPan;

            ScrollViewer scrolls = (ScrollViewer)Parent;

            double oldVerticalOffset = scrolls.VerticalOffset;
            double oldHorizontalOffset = scrolls.HorizontalOffset;

            double scrollableWidth = scrolls.ScrollableWidth;
            double scrollableHeight = scrolls.ScrollableHeight;

            double newHorizontalOffset = panVector.X + oldHorizontalOffset;
            double newVerticalOffset = panVector.Y + oldVerticalOffset;

            // Offsets are clamped to the range from 0 to the scrollable size; with a
            // ScrollableWidth of 110, the example above ends at 110.
            newHorizontalOffset = Math.Max(0, newHorizontalOffset);
            newVerticalOffset = Math.Max(0, newVerticalOffset);

            newHorizontalOffset = Math.Min(scrollableWidth, newHorizontalOffset);
            newVerticalOffset = Math.Min(scrollableHeight, newVerticalOffset);

            scrolls.ScrollToHorizontalOffset(newHorizontalOffset);
            scrolls.ScrollToVerticalOffset(newVerticalOffset);

            // Stores the delta really applied after clamping, 25 in the unclamped example and 10
            // in the clamped one, for the next call to add.
            iLastHorizontalPan = newHorizontalOffset - oldHorizontalOffset;
            iLastVerticalPan = newVerticalOffset - oldVerticalOffset;            
        }

        private void vm_ProjectionSuggested(object sender, HomeDrawingViewModel.EventBroker.SuggestedProjectionEventArgs e)
        {
            // A null projection hides the popup and empties its text. Any other text shows it 20
            // units right of and below the pointer, measured from the canvas because the popup
            // uses Relative placement.
            if (e.SuggestedProjection == null)
            {
                ProjectionPopup.IsOpen = false;
                ProjectionText.Text = "";
			}
			else
			{
				ProjectionText.Text = e.SuggestedProjection;

				Point currentMousePos = Mouse.GetPosition(this);
				ProjectionPopup.HorizontalOffset = currentMousePos.X + 20;
				ProjectionPopup.VerticalOffset = currentMousePos.Y + 20;
				ProjectionPopup.IsOpen = true;
			}
        }

        private void vm_ContextMenuSuggested(object sender, EventArgs e)
        {
            ProcessContextMenu();
        }

        private void vm_MemCellsEditorWindowSuggested(object sender, HomeDrawingViewModel.EventBroker.SuggestedMemCellsEditorWindowEventArgs e)
        {
            ProcessMemCellsEditorWindow(e);
        }

        private void vm_MemCellInVEConfigurationSuggested(object sender, HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs e)
        {
            ProcessMemCellInVEPropertiesConfiguration(e);
        }

        private void vm_VeDescriptionDisplayConfigurationSuggested(object sender, HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs e)
        {
            ProcessVeDescriptionDisplayConfiguration(e);
        }

        private void vm_ProgramRFMDialogSuggested(object sender, HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs e)
        {
            ProcessProgramRFMDialog(e);
        }
		
        private void vm_UnregisterDialogSuggested(object sender, HomeDrawingViewModel.EventBroker.UnregisterDialogSuggestedEventArgs e)
        {
            ProcessUnregisterDialog(e);
        }

        private void vm_SetIdForRFMDialogSuggested(object sender, HomeDrawingViewModel.EventBroker.SetIdForRFMDialogSuggestedEventArgs e)
        {
            ProcessSetIdForRFM(sender as HomeDrawingViewModel, e);
        }

        private void vm_ShowInfoDialogSuggested(object sender, HomeDrawingViewModel.EventBroker.ShowInfoDialogSuggestedEventArgs e)
        {
            ProcessShowInfo(sender as HomeDrawingViewModel, e);
        }

        private void vm_DeleteDialogSuggested(object sender, HomeDrawingViewModel.EventBroker.DeleteDialogSuggestedEventArgs e)
        {
            ProcessDelete(sender as HomeDrawingViewModel, e);
        }

        private void vm_ClearSuggested(object sender, EventArgs e)
        {
            // Drops the cache of every floor, empties the display list and hides no role any more.
            iAllVisuals.Clear();
            iDOVSE.Clear();
            RolesHidden = VisualRole.None;
        }

        /// <summary>
        /// Draws up to two guidelines: a vertical line at X spanning the canvas height and a
        /// horizontal one at Y spanning its width. An axis given no value loses its line, and with
        /// SnapPointer the system cursor is moved onto the snapped coordinates.
        /// </summary>
        private void vm_SnapToGuidelines(object sender, HomeDrawingViewModel.EventBroker.SnapToGuidelinesEventArgs e)
        {
            if (!e.X.HasValue)
            {
                if (iXSnapGuideline != null && iXSnapGuideline.Guideline != null)
                {
                    iDOVSE.Remove(iXSnapGuideline.Guideline);
                }

                iXSnapGuideline = null;
            }

            if (!e.Y.HasValue)
            {
                if (iYSnapGuideline != null && iYSnapGuideline.Guideline != null)
                {
                    iDOVSE.Remove(iYSnapGuideline.Guideline);
                }

                iYSnapGuideline = null;
            }

            // Semi-transparent pen, alpha 128 and one unit wide, used for newly created lines.
            Pen bgPen = new Pen(new SolidColorBrush(Color.FromArgb(128, 0, 150, 150)), 1);

            if (e.X.HasValue)
            {
                // The first snap on an axis creates, draws and adds the line; later calls only
                // move it.
                if (iXSnapGuideline == null)
                {
                    iXSnapGuideline = new SnapHelper { Coord = e.X.Value, Guideline = new DisplayOnlyLine(bgPen, new Point(e.X.Value, 0), new Point(e.X.Value, ActualHeight)) };
                    iXSnapGuideline.Guideline.RefreshDrawing(false);
                    
                    iDOVSE.Add(iXSnapGuideline.Guideline);
                }

                // Moving a line needs its properties unfrozen, edited and frozen again before
                // RefreshDrawing redraws it; the stored coordinate then skips redraws at the same
                // place.
                if (e.X.Value != iXSnapGuideline.Coord)
                {
                    iXSnapGuideline.Guideline.Properties.Unfreeze();
                    iXSnapGuideline.Guideline.Properties.StartPoint = new Point(e.X.Value, 0);
                    iXSnapGuideline.Guideline.Properties.EndPoint = new Point(e.X.Value, ActualHeight);
                    iXSnapGuideline.Guideline.Properties.Freeze();
                    iXSnapGuideline.Guideline.RefreshDrawing(false);
                    iXSnapGuideline.Coord = e.X.Value;
                }
            }

            if (e.Y.HasValue)
            {
                if (iYSnapGuideline == null)
                {
                    iYSnapGuideline = new SnapHelper { Coord = e.Y.Value, Guideline = new DisplayOnlyLine(bgPen, new Point(0, e.Y.Value), new Point(ActualWidth, e.Y.Value)) };
                    iYSnapGuideline.Guideline.RefreshDrawing(false);
                    
                    iDOVSE.Add(iYSnapGuideline.Guideline);
                }

                if (e.Y.Value != iYSnapGuideline.Coord)
                {
                    iYSnapGuideline.Guideline.Properties.Unfreeze();
                    iYSnapGuideline.Guideline.Properties.StartPoint = new Point(0, e.Y.Value);
                    iYSnapGuideline.Guideline.Properties.EndPoint = new Point(ActualWidth, e.Y.Value);
                    iYSnapGuideline.Guideline.Properties.Freeze();
                    iYSnapGuideline.Guideline.RefreshDrawing(false);
                    iYSnapGuideline.Coord = e.Y.Value;
                }
            }

            if (e.SnapPointer)
            {
                // Starts from the pointer's current screen position and replaces only the snapped
                // axes, so a snap on X alone keeps the pointer's Y. The checked casts throw
                // OverflowException if a coordinate exceeds the int range.
                int x = checked((int)PointToScreen(Mouse.GetPosition(this)).X);
                int y = checked((int)PointToScreen(Mouse.GetPosition(this)).Y);

                if (e.X.HasValue)
                    x = checked((int)PointToScreen(new Point(e.X.Value, 0)).X);

                if (e.Y.HasValue)
                    y = checked((int)PointToScreen(new Point(0, e.Y.Value)).Y);

                NativeMethods.SetCursorPos(x, y);
            }
        }

        /// <summary>
        /// Scrolls so the snap point is centred in the viewport, within the scroll limits, then
        /// moves the cursor onto it.
        /// </summary>
        private void vm_CursorSnapSuggested(object sender, HomeDrawingViewModel.EventBroker.SuggestedCursorSnapArgs e)
        {
            double x = e.SnapPoint.X;
            double y = e.SnapPoint.Y;

            ScrollViewer scrolls = (ScrollViewer)Parent;

            double viewportWidth = scrolls.ViewportWidth;
            double viewportHeight = scrolls.ViewportHeight;

            // Largest offsets at which the canvas still fills the viewport.
            double maxHorScrollValue = ActualWidth - viewportWidth;
            double maxVerScrollValue = ActualHeight - viewportHeight;

            // Offset that would centre the point, clamped below. Example: x 800, viewport 400,
            // canvas 2000: 800 - 200 = 600, inside the range 0 to 1600.
            double newHorScrollValue = x - viewportWidth / 2;
            double newVerScrollValue = y - viewportHeight / 2;

            double tmp = Math.Max(0, newHorScrollValue);
            tmp = Math.Min(maxHorScrollValue, tmp);

            double tmpY = Math.Max(0, newVerScrollValue);
            tmpY = Math.Min(maxVerScrollValue, tmpY);

            // PointToScreen below still sees the old offsets, since ScrollViewer applies ScrollTo
            // requests at its next layout pass; shifting by old minus new offset lands the cursor
            // on the snap point once the scroll happens. Example: old offset 0, new 600: x becomes
            // 800 + 0 - 600 = 200, which shows canvas 800 after scrolling.
            x += scrolls.HorizontalOffset;
            y += scrolls.VerticalOffset;
            scrolls.ScrollToHorizontalOffset(tmp);
            scrolls.ScrollToVerticalOffset(tmpY);
            x -= tmp;
            y -= tmpY;

            Point mousePos = PointToScreen(new Point(x, y));
            NativeMethods.SetCursorPos(checked((int)mousePos.X), checked((int)mousePos.Y));
        }

        /// <summary>
        /// Forgets the hinted visuals and removes the hint adorner from the layer of AdornerScope,
        /// which must still be the element the adorner was added to.
        /// </summary>
        private void vm_StopHintOnVisualsSuggested(object sender, EventArgs e)
        {
            if (iAnimatedVisuals != null)
            {
                iAnimatedVisuals.Clear();
            }

            iAnimatedVisuals = null;

            if (iAdorner != null)
            {
                AdornerLayer.GetAdornerLayer(AdornerScope).Remove(iAdorner);
            }

            iAdorner = null;
        }

        /// <summary>
        /// Highlights tagged visuals of the selected floor with a soft ring each, drawn in an
        /// adorner over the canvas. e.Visuals maps a room id to the tags to highlight; rooms absent
        /// from the cache are skipped.
        /// </summary>
        private void vm_StartHintOnVisualsSuggested(object sender, HomeDrawingViewModel.EventBroker.SuggestedStartHintOnVisualsEventArgs e)
        {
            HomeDrawingViewModel viewModel = (HomeDrawingViewModel)sender;

            IDictionary<int, IList<DisplayOnlyVisual>> floorVisuals = SelectedFloorVisuals;

            // No cached visuals on this floor means nothing to hint, and no adorner is created.
            if (floorVisuals.Count == 0)
                return;

            Dictionary<int, List<string>> visuals = e.Visuals;
            iAnimatedVisuals = new List<DisplayOnlyVisual>();
            // Hint adorners sit over the canvas itself, whereas the move adorner uses the window
            // content.
            AdornerScope = this;

            Pen doPen = new Pen(Brushes.Transparent, 1);
            // Radial brush that is transparent up to a quarter of the radius, jumps to alpha 150
            // grey at 0.25 and fades back to transparent at 0.9, which draws a ring.
            RadialGradientBrush radGB = new RadialGradientBrush();
            radGB.RadiusX = 0.5;
            radGB.RadiusY = 0.5;
            radGB.GradientOrigin = new Point(0.5, 0.5);
            radGB.Center = new Point(0.5, 0.5);

            GradientStop stop1 = new GradientStop(Color.FromArgb(0, 64, 64, 64), 0.0);
            GradientStop stop2 = new GradientStop(Color.FromArgb(0, 64, 64, 64), 0.25);
            GradientStop stop3 = new GradientStop(Color.FromArgb(150, 64, 64, 64), 0.25);
            GradientStop stop4 = new GradientStop(Color.FromArgb(0, 64, 64, 64), 0.9);

            radGB.GradientStops.Add(stop1);
            radGB.GradientStops.Add(stop2);
            radGB.GradientStops.Add(stop3);
            radGB.GradientStops.Add(stop4);

            IList<DisplayOnlyVisual> doVisuals = new List<DisplayOnlyVisual>();

            // Half-size of each ring's box grows with zoom: Scale 2 gives 18, a 36 by 36 box
            // around the visual's centre.
            double horizontalShift = viewModel.DTP.Scale * 9;

            foreach (int roomId in visuals.Keys)
            {
                if (!floorVisuals.ContainsKey(roomId))
                {
                    continue;
                }

                foreach (string visloc in visuals[roomId])
                {
                    // prevId holds the tag of the previous tagged visual; a match right after a
                    // visual with the same tag is skipped, so a run of visuals sharing one tag
                    // gets a single ring.
                    string prevId = "";

                    foreach (DisplayOnlyVisual visual in floorVisuals[roomId])
                    {
                        if (visual.Tag != null && visual.Tag is string)
                        {
                            string tag = visual.Tag as string;

                            if (visloc.Equals(tag) && prevId != null && !prevId.Equals(tag))
                            {
                                Point center = visual.ContentBounds.GetCenterPoint();

                                DisplayOnlyEllipse doVisual = new DisplayOnlyEllipse(doPen, radGB, center.X - horizontalShift, center.Y - horizontalShift, center.X + horizontalShift, center.Y + horizontalShift);
                                doVisual.RefreshDrawing(false);

                                doVisuals.Add(doVisual);
                                iAnimatedVisuals.Add(visual);
                            }

                            prevId = tag;
                        }
                    }
                }
            }

            // One adorner holds all rings; it is added even when no tag matched, so the stop
            // handler finds an adorner to remove.
            iAdorner = new MovedObjectAdorner(AdornerScope, doVisuals);
            iLayer = AdornerLayer.GetAdornerLayer(AdornerScope);
            iLayer.Add(iAdorner);
        }

        /// <summary>
        /// Starts a drag preview of the selected element over the whole main window content,
        /// clipped to an area the size of the canvas viewport.
        /// </summary>
        private void vm_StartMoveInAdornerLayer(object sender, HomeDrawingViewModel.EventBroker.StartMoveInAdornerLayerEventArgs e)
        {
            AdornerScope = Application.Current.MainWindow.Content as FrameworkElement;

            Vector screenShiftOfAdornerScope = (AdornerScope.PointToScreen(new Point(0, 0)) - Application.Current.MainWindow.PointToScreen(new Point(0, 0)));

            // Preview visuals are the element's untransformed visuals plus the selected VE's
            // visuals without translation, both at real scale.
            IList<DisplayOnlyVisual> newChangeVisuals = e.SelectedVEVM.CreateVisualsForUntransformedVE(ViewModel.DTP.AsRealScale);
            foreach (DisplayOnlyVisual visual in e.SelectedVEVM.SelectedVE.CreateVisualsWithoutVETranslation(ViewModel.DTP.AsRealScale))
            {
                newChangeVisuals.Add(visual);
            }

            iAdorner = new MovedObjectAdorner(AdornerScope, newChangeVisuals);

            Point p = Mouse.GetPosition(AdornerScope);

            // The offsets place the preview so that the grab point given by TranslateVector stays
            // under the pointer.
            iAdorner.LeftOffset = p.X - e.TranslateVector.X;
            iAdorner.TopOffset = p.Y - e.TranslateVector.Y;

            // The clip rectangle has the viewport's size; its corners start from the canvas origin
            // mapped into the scope and are shifted by the scroll offsets and by the scope's
            // offset from the window origin.
            GeneralTransform gt = this.TransformToAncestor(AdornerScope);

            ScrollViewer scrolls = (ScrollViewer)Parent;
            double viewportWidth = scrolls.ViewportWidth;
            double viewportHeight = scrolls.ViewportHeight;
            double hOffset = scrolls.HorizontalOffset;
            double vOffset = scrolls.VerticalOffset;

            TranslateTransform tt = new TranslateTransform(hOffset + screenShiftOfAdornerScope.X, vOffset + screenShiftOfAdornerScope.Y);
            Point topLeft = gt.Transform(new Point(0, 0));
            Point bottomRight = gt.Transform(new Point(viewportWidth, viewportHeight));

            topLeft = tt.Transform(topLeft);
            bottomRight = tt.Transform(bottomRight);

            // Starting point for the deltas taken in vm_MoveInAdornerLayer.
            iLastGlobalMousePosX = p.X;
            iLastGlobalMousePosY = p.Y;

            iLayer = AdornerLayer.GetAdornerLayer(AdornerScope);

            iLayer.Clip = new RectangleGeometry(new Rect(topLeft, bottomRight));

            iLayer.Add(iAdorner);
        }

        /// <summary>
        /// Shifts the preview by the pointer movement since the last call. It needs a preceding
        /// start call, which sets iAdorner and AdornerScope; each offset setter makes the layer
        /// re-read the adorner's transform.
        /// </summary>
        private void vm_MoveInAdornerLayer(object sender, EventArgs e)
        {
            Point p = Mouse.GetPosition(AdornerScope);

            iAdorner.LeftOffset += p.X - iLastGlobalMousePosX;
            iAdorner.TopOffset += p.Y - iLastGlobalMousePosY;

            iLastGlobalMousePosX = p.X;
            iLastGlobalMousePosY = p.Y;
        }

        /// <summary>
        /// Removes the preview and its clip; the null checks let a second stop, or a stop with no
        /// start, pass without effect.
        /// </summary>
        private void vm_StopMoveInAdornerLayer(object sender, EventArgs e)
        {
            if (iLayer != null && iAdorner != null)
            {
                iLayer.Clip = null;
                iLayer.Remove(iAdorner);
            }
            
            iAdorner = null;
            iLayer = null;
        }

        /// <summary>
        /// Asks for a room name. An unnamed room is offered the resource room text followed by the
        /// shared counter, e.g. counter 3 gives that text plus 3. Every OK increments the counter.
        /// </summary>
        private void vm_SetRoomNameSuggested(object sender, HomeDrawingViewModel.EventBroker.SetRoomNameSuggestedEventArgs e)
        {
            bool oldNameValid = !String.IsNullOrEmpty(e.Room.Name);
            string roomName = oldNameValid ? e.Room.Name : HCMainCanvas_Res.roomName_Room1 + roomCounter;

            SetTextDialog frn = new SetTextDialog(HCMainCanvas_Res.Dialog_RoomName_Caption, HCMainCanvas_Res.Dialog_EnterRoomName_Message, roomName, true) { Owner = Application.Current.MainWindow };
            frn.ShowDialog();

            if (frn.Result == VelviBex.View.Dialogs.MessageBoxResult.OK)
            {
                roomCounter++;

                // On OK any text becomes the name; an empty entry clears a room that had a name to
                // null and sets nothing on an unnamed room.
                if (!String.IsNullOrEmpty(frn.Text) || oldNameValid)
                {
                    e.Room.Name = frn.Text.Length > 0 ? frn.Text : null;
                }
            }
            else
            {
                // Cancel leaves an unnamed room without a name and keeps an existing name.
                if (!oldNameValid)
                    e.Room.Name = null;
            }
        }

        /// <summary>
        /// Rebuilds the visuals of each listed representation: the old ones leave the display list
        /// and every floor's cache, the new ones are created at real scale, hidden if needed, and
        /// cached under their parent floor.
        /// </summary>
        private void vm_RefreshIVisualElementsSuggested(object sender, HomeDrawingViewModel.EventBroker.RefreshIVisualElementEventArgs e)
        {
            foreach (HomeDrawingViewModel.EventBroker.RefreshIVisualElementData item in e.VisualElementsToRefreshList)
            {
                int floorId = item.ParentFloorId;
                IVisualRepresentation change = item.VisualRepresentation;
               
                int id = change.VisualRepresentationId;
                if (floorId == ViewModel.SelectedFloorViewModel.Id)
                {
                    if (SelectedFloorVisuals.ContainsKey(id))
                    {
                        foreach (DisplayOnlyVisual visualToRemove in SelectedFloorVisuals[id])
                        {
                            iDOVSE.Remove(visualToRemove);
                        }
                    }
                }
                
                // The id is removed from every floor, not only from the parent floor.
                foreach (int roomId in iAllVisuals.Keys)
                {
                    if (iAllVisuals[roomId].ContainsKey(id))
                    {
                        iAllVisuals[roomId][id].Clear();
                        iAllVisuals[roomId].Remove(id);
                    }
                }
                
                IList<DisplayOnlyVisual> visuals = change.CreateVisuals(ViewModel.DTP.AsRealScale);
                InitalizeNewVisuals(visuals, ViewModel);
                
                if (!change.Visible)
                {
                    foreach (DisplayOnlyVisual visual in visuals)
                        ClipVisualIfNotAlwaysVisible(visual);
                }
                
                // Counts visuals of lower priority, so the new ones go in before the first visual
                // of equal or higher priority and the list stays sorted. Example: priorities 1, 2,
                // 2, 3 and a new 2 give index 1.
                int visualsCount = 0;
                foreach (DisplayOnlyVisual vsBorder in iDOVSE)
                {
                    if (vsBorder.DisplayZOrderPriority >= item.VisualRepresentation.DisplayZOrderPriority)
                    {
                        break;
                    }
                    visualsCount++;
                }
                
                if (floorId == ViewModel.SelectedFloorViewModel.FloorModel.StandardROMObjectProperties.ObjectId)
                {
                    iDOVSE.InsertRange(visualsCount, visuals);
                }
                
                // The new visuals are cached only if their floor already has a cache entry.
                if (iAllVisuals.ContainsKey(floorId))
                {
                    iAllVisuals[floorId].Add(id, visuals);
                }
            }
        }

        private void vm_AskForRoomDelete(object sender, HomeDrawingViewModel.EventBroker.AskForRoomDeleteEventArgs e)
        {
            string roomName = HCMainCanvas_Res.Question_SelectedRoomWillBeDeleted;

            VelviBex.View.Dialogs.MessageBoxResult res = VelviBex.View.Dialogs.MessageBox.Show(roomName, HCMainCanvas_Res.ConfirmRoomDelete_Message, VelviBex.View.Dialogs.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, false);

            // Only an explicit Yes deletes the room; No or closing the box keeps it.
            e.DoDeleteRoom = false;
            if (res == VelviBex.View.Dialogs.MessageBoxResult.Yes)
                e.DoDeleteRoom = true;
        }

        private void vm_AskForMobileGridDelete(object sender, HomeDrawingViewModel.EventBroker.AskForMobileGridDeleteEventArgs e)
        {
            string roomName = HCMainCanvas_Res.Question_SelectedMobileGridWillBeDeleted;

            VelviBex.View.Dialogs.MessageBoxResult res = VelviBex.View.Dialogs.MessageBox.Show(roomName, HCMainCanvas_Res.ConfirmMobileGridDelete_Message, VelviBex.View.Dialogs.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, false);

            // As with rooms, only Yes deletes the grid.
            e.DoDeleteMobileGrid = false;
            if (res == VelviBex.View.Dialogs.MessageBoxResult.Yes)
                e.DoDeleteMobileGrid = true;
        }

        private void vm_VETooltipSuggested(object sender, HomeDrawingViewModel.EventBroker.VETooltipSuggestedEventArgs e)
        {
            // Tooltip updates are ignored while the context menu is open, so the tooltip does not
            // appear over it.
            if (!iContextMenu.IsOpen)
                VETooltipHelper.UpdateTooltip(e.Tooltip);
        }

        /// <summary>
        /// Re-keys cached visuals from the old to the new representation id on every floor; the
        /// display list is unchanged. Add throws ArgumentException if the new id is already cached
        /// on that floor.
        /// </summary>
        private void vm_VisualIdChangeRequest(object sender, HomeDrawingViewModel.EventBroker.VisualIdChangeRequestEventArgs e)
        {
            int oldId = e.OldId;
            int newId = e.NewId;

            foreach (int floorId in iAllVisuals.Keys)
            {
                
                if (iAllVisuals[floorId].ContainsKey(oldId))
                {

                    IList<DisplayOnlyVisual> visuals = iAllVisuals[floorId][oldId];

                    iAllVisuals[floorId].Remove(oldId);
                    iAllVisuals[floorId].Add(newId, visuals);
                }
            }

        }

        private void vm_VisualsFilterChanged(object sender, HomeDrawingViewModel.EventBroker.VisualsFilterChangedEventArgs e)
        {
            // The filter is a flag set: every cached visual sharing any bit with it is hidden and
            // every other one is shown again.
            RolesHidden = e.VisualRole;
            ApplyVisualRolesVisibility();
        }

        private void vm_VisualsOpacityChangeRequest(object sender, HomeDrawingViewModel.EventBroker.VisualsOpacityChangeRequestArgs e)
        {
            foreach (int floorId in iAllVisuals.Keys)
            {
                foreach (int vId in iAllVisuals[floorId].Keys)
                {
                    foreach (DisplayOnlyVisual v in iAllVisuals[floorId][vId])
                    {
                        // Any shared role bit changes the opacity, on all floors.
                        if ((v.VisualRole & e.VisualRole) != 0)
                            v.Opacity = e.NewOpacity;
                    }
                }
            }
        }

        private void vm_ChooseMobileGridProperties(object sender, HomeDrawingViewModel.EventBroker.ChooseMobileGridPropertiesEventArgs e)
        {      
            VelviBex.View.Dialogs.MobileGridConfigDialog mgcDialog;
            mgcDialog = new VelviBex.View.Dialogs.MobileGridConfigDialog(e.MobileGridConfigViewModel);
            mgcDialog.Owner = Application.Current.MainWindow;
            
            mgcDialog.ShowDialog();
            
            // Anything but OK counts as cancel, including closing the window.
            e.WasCancel = (mgcDialog.Result != VelviBex.View.Dialogs.MessageBoxResult.OK);
        }

        /// <summary>
        /// Runs once, 2000 ms after the last zoom step: every cached visual on every floor is
        /// redrawn at the real scale, then the temporary preview transforms are dropped.
        /// </summary>
        private void iHighQualityRedrawTimer_Tick(object sender, EventArgs e)
        {
            iHighQualityRedrawTimer.Stop();

            double scale = ViewModel.DTP.AsRealScale;

            foreach (int floorId in iAllVisuals.Keys)
            {
                IDictionary<int,IList<DisplayOnlyVisual>> floorVisuals = iAllVisuals[floorId];

                foreach (int id in floorVisuals.Keys)
                {
                    foreach (DisplayOnlyVisual v in floorVisuals[id])
                    {
                        DisplayOnlyVisual visual = v;
                        string tag = null;

                        if (visual.Tag != null && visual.Tag is string)
                        {
                            tag = (string)visual.Tag;
                        }

                        // Visuals tagged to keep their scale are left untouched.
                        if (tag != null && tag.Equals("VisualTagSpecialDoNotUpdateScale"))
                        {
                        }
                        else if(tag != null && tag.Equals("VisualTagSpecialSchematicImage"))
                        {
                            // Schematic images are skipped; their scale lives in their
                            // TransformGroup, which the resize sets.
                            continue;
                        }
                        else if (tag != null && tag.Equals("EditableOnScreenVisual"))
                        {
                            if (visual is TransformableVisual)
                            {
                                TransformableVisual doVisual = (TransformableVisual)visual;

                                // On-screen editable visuals are scaled by the whole burst's
                                // ratio: zooming 1 to 1.2 to 1.5 in one burst scales them by 1.5 /
                                // 1 = 1.5.
                                doVisual.Scale((ViewModel.DTP.Scale / iBeforeChangeScale), (ViewModel.DTP.Scale / iBeforeChangeScale), 0, 0);
                            }
                            else
                                throw new Exception(HCMainCanvas_Res.Exception_HCMainCanvasOnScreenVisualNotTransformable);
                        }
                        else
                        {
                            // Other visuals get the real scale and are redrawn, replacing the
                            // preview stretch with a sharp drawing.
                            visual.Properties.Scale = scale;
                            visual.RefreshDrawing(false);
                        }
                    }
                }
            }

            // Later preview factors are measured from this scale.
            iVisualsCurrentScale = ViewModel.DTP.Scale;
            
            foreach (DisplayOnlyVisual v in iDOVSE)
            {
                // Preview ScaleTransforms go now that the drawings match the scale;
                // TransformGroups, which schematic images use, stay.
                if (!(v.Transform is TransformGroup))
                    v.Transform = null;
            }
        }

        /// <summary>
        /// The projection popup is built once and reused; Relative placement makes its offsets
        /// count from the canvas.
        /// </summary>
        private void CreateProjectionPopup()
        {

			ProjectionPopup = new Popup();
			ProjectionText = new TextBlock { Background = Brushes.BlanchedAlmond, Foreground = Brushes.Blue };

			ProjectionPopup.Child = ProjectionText;
			ProjectionPopup.PlacementTarget = this;
			ProjectionPopup.Placement = PlacementMode.Relative;
			
		}

        /// <summary>
        /// While the captured pointer, with the left button down, is outside the viewport, each
        /// tick scrolls 50 units toward it, clamped to the scroll range.
        /// </summary>
        private void iAutoScrollTimer_Tick(object sender, EventArgs e)
        {
            if (IsMouseCaptured && Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed)
            {
                ScrollViewer scrolls = (ScrollViewer)Parent;

                double oldVerticalOffset = scrolls.VerticalOffset;
                double oldHorizontalOffset = scrolls.HorizontalOffset;

                double viewportWidth = scrolls.ViewportWidth;
                double viewportHeight = scrolls.ViewportHeight;

                double scrollableWidth = scrolls.ScrollableWidth;
                double scrollableHeight = scrolls.ScrollableHeight;

                Point mPos = Mouse.PrimaryDevice.GetPosition(this);
                // Converts canvas coordinates, which include the scroll offset, to viewport
                // coordinates: negative or larger than the viewport means outside.
                mPos.Offset(-oldHorizontalOffset, -oldVerticalOffset);

                double offsetX = SCROLL_MOVE_Step_X;
                double offsetY = SCROLL_MOVE_Step_Y;

                if (mPos.X < 0)
                {
                    offsetX = SCROLL_MOVE_Step_X;
                }
                else if (mPos.X > viewportWidth)
                {
                    offsetX = SCROLL_MOVE_Step_X;
                }

                if (mPos.Y < 0)
                {
                    offsetY = SCROLL_MOVE_Step_Y;
                }
                else if (mPos.Y > viewportHeight)
                {
                    offsetY = SCROLL_MOVE_Step_Y;
                }

                // MinValue marks an axis that is not scrolled on this tick.
                double newHorizontalOffset = double.MinValue;
                double newVerticalOffset = double.MinValue;

                // In a corner both axes move. Example: viewport position (-10, -5) with offsets
                // (120, 30) gives offsets (70, 0).
                if (mPos.X < 0 && mPos.Y < 0)
                {
                    newHorizontalOffset = Math.Max(0, (oldHorizontalOffset - offsetX));
                    newVerticalOffset = Math.Max(0, (oldVerticalOffset - offsetY));
                }
                else if (mPos.X > viewportWidth && mPos.Y < 0)
                {
                    newHorizontalOffset = Math.Min(scrollableWidth, (oldHorizontalOffset + offsetX));
                    newVerticalOffset = Math.Max(0, (oldVerticalOffset - offsetY));
                }
                else if (mPos.X < 0 && mPos.Y > viewportHeight)
                {
                    newHorizontalOffset = Math.Max(0, (oldHorizontalOffset - offsetX));
                    newVerticalOffset = Math.Min(scrollableHeight, (oldVerticalOffset + offsetY));
                }
                else if (mPos.X > viewportWidth && mPos.Y > viewportHeight)
                {
                    newHorizontalOffset = Math.Min(scrollableWidth, (oldHorizontalOffset + offsetX));
                    newVerticalOffset = Math.Min(scrollableHeight, (oldVerticalOffset + offsetY));
                }
                else
                {
                    // Off a single side, X is checked before Y, so one axis moves per tick.
                    if (mPos.X > viewportWidth)
                    {
                        newHorizontalOffset = Math.Min(scrollableWidth, (oldHorizontalOffset + offsetX));
                    }
                    else if (mPos.X < 0)
                    {
                        newHorizontalOffset = Math.Max(0, (oldHorizontalOffset - offsetX));
                    }
                    else if (mPos.Y < 0)
                    {
                        newVerticalOffset = Math.Max(0, (oldVerticalOffset - offsetY));
                    }
                    else if (mPos.Y > viewportHeight)
                    {
                        newVerticalOffset = Math.Min(scrollableHeight, (oldVerticalOffset + offsetY));
                    }
                }

                if (!(newHorizontalOffset == double.MinValue))
                {
                    scrolls.ScrollToHorizontalOffset(newHorizontalOffset);
                }

                if (!(newVerticalOffset == double.MinValue))
                {
                    scrolls.ScrollToVerticalOffset(newVerticalOffset);
                }
            }
        }

        /// <summary>
        /// Rebuilds the context menu from the view model's command groups each time, hides the
        /// tooltip and opens the menu.
        /// </summary>
        private void ProcessContextMenu()
        {
            IContextMenuViewModel viewModel = ViewModel.ContextMenuViewModel;

            // Clearing first makes each opening show only the current commands.
            iContextMenu.Items.Clear();

            // Items follow the dictionary's key order, except register and unregister, which are
            // inserted at the top.
            foreach (ContextMenuCommandType type in viewModel.Commands.Keys)
            {
                switch (type)
                {
                    case ContextMenuCommandType.EditRAMCells:
                        AddEditRAMCells(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.EditROMCells:
                        AddEditROMCells(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.DisplayROMCells:
                        AddDisplayROMCells(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.DisplayRAMCells:
                        AddDisplayRAMCells(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.Presets:
                        AddPresets(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.MemCellInVEProperties:
                        AddMemCellInVEProperties(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.GoToFloorMemCellsConnection:
                        AddGoToFloorMemCellsConnection(viewModel.Commands[type], iContextMenu);
                        break;
                    // Register is inserted at the front and the change-id item appended after the
                    // others.
                    case ContextMenuCommandType.ProgramRFM:
                        AddRegisterElement(viewModel.Commands[type], iContextMenu);
                        this.AddChageRFMNo(viewModel.Commands[type], iContextMenu);
                        break;
                    // Register goes to index 0 and unregister to index 1, so they lead the menu;
                    // show-info is appended.
                    case ContextMenuCommandType.IncludeZWIR:
                        AddRegisterElement(viewModel.Commands[type], iContextMenu);
                        AddUnregisterElement(viewModel.Commands[type], iContextMenu);
                        AddShowInfo(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.IncludeEnOcean:
                        AddRegisterElement(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.Delete:
                        AddDelete(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.UserSettingsDisplay:
                        AddUserSettingsDisplay(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.VEDescriptionDisplay:
                        AddVEDescriptionDisplay(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.VEDescriptionDisplayConfigure:
                        AddVEDescriptionDisplayConfigure(viewModel.Commands[type], iContextMenu);
                        break;
                    case ContextMenuCommandType.MobileDisplayConfigure:
                        AddMobileDisplayConfigure(viewModel.Commands[type], iContextMenu);
                        break;
                }

            }
            VETooltipHelper.UpdateTooltip(null);
            
            iContextMenu.IsOpen = true;
        }


        private void AddEditRAMCells(IList<ViewModelBase> commands, ItemsControl rootMenu)
        {
            // Single-command helpers like this read only the first view model in the list: an
            // empty list throws, and another type fails the cast.
            ProjectContextMenuViewModel.EditMemCellViewModel vm = (ProjectContextMenuViewModel.EditMemCellViewModel)commands[0];
            MenuItem mi = CreateMenuItem(HCMainCanvas_Res.CreateMenuItem_UserSettings, vm.Command, vm);

            rootMenu.Items.Add(mi);
        }

        private void AddEditROMCells(IList<ViewModelBase> commands, ItemsControl rootMenu)
        {
            ProjectContextMenuViewModel.EditMemCellViewModel vm = (ProjectContextMenuViewModel.EditMemCellViewModel)commands[0];
            MenuItem mi = CreateMenuItem(HCMainCanvas_Res.CreateMenuItem_InstallerSettings, vm.Command, vm);

            rootMenu.Items.Add(mi);
        }

        private void AddDisplayROMCells(IEnumerable<ViewModelBase> commands, ItemsControl rootMenu)
        {
            AddDisplayMemCellViewModels(commands, rootMenu, HCMainCanvas_Res.AddDisplayMemCellViewModels_DisplayROMCells);
        }

        private void AddDisplayRAMCells(IEnumerable<ViewModelBase> commands, ItemsControl rootMenu)
        {
            AddDisplayMemCellViewModels(commands, rootMenu, HCMainCanvas_Res.AddDisplayMemCellViewModels_DisplayRAMCells);
        }

        private void AddPresets(IList<ViewModelBase> commands, ItemsControl rootMenu)
        {
            ProjectContextMenuViewModel.PresetSelectorContextMenuViewModel vm = (ProjectContextMenuViewModel.PresetSelectorContextMenuViewModel)commands[0];

            // Built by hand rather than through CreateMenuItem, with the same style, command and
            // parameter.
            MenuItem presets = new MenuItem();
            presets.Header = HCMainCanvas_Res.Header_Preset;
            presets.Style = (Style)FindResource("ContextMenuItem");
            presets.Command = vm.Command;
            presets.CommandParameter = vm;

            rootMenu.Items.Add(presets);
        }
		
        private void AddRegisterElement(IList<ViewModelBase> commands, ItemsControl rootMenu)
        {
            ProjectContextMenuViewModel.ProgramRFMViewModel vm = (ProjectContextMenuViewModel.ProgramRFMViewModel)commands[0];
            MenuItem registerMI = CreateMenuItem(HCMainCanvas_Res.CreateMenuItem_Register, vm.RegisterCommand, vm);
            rootMenu.Items.Insert(0, registerMI);
        }

        private void AddUnregisterElement(IList<ViewModelBase> commands, ItemsControl rootMenu)
        {
            ProjectContextMenuViewModel.ProgramRFMViewModel vm = (ProjectContextMenuViewModel.ProgramRFMViewModel)commands[0];
            MenuItem registerMI = CreateMenuItem(HCMainCanvas_Res.CreateMenuItem_Unregister, vm.UnregisterCommand, vm);
            rootMenu.Items.Insert(1, registerMI);
        }

        private void AddChageRFMNo(IList<ViewModelBase> commands, ItemsControl rootMenu)
        {
            ProjectContextMenuViewModel.ProgramRFMViewModel vm = (ProjectContextMenuViewModel.ProgramRFMViewModel)commands[0];
            VEInVDProperties ve = vm.VE;
            // The header is the resource text followed by the object id in brackets; id 42 gives
            // that text plus " [42]".
            MenuItem registerMI = CreateMenuItem(HCMainCanvas_Res.CreateMenuItem_Set + " [" + ve.StandardROMObjectProperties.ObjectId + "]" , vm.Command, vm);
            rootMenu.Items.Add(registerMI);
        }

        private void AddShowInfo(IList<ViewModelBase> commands, ItemsControl rootMenu)
        {
            ProjectContextMenuViewModel.ProgramRFMViewModel vm = (ProjectContextMenuViewModel.ProgramRFMViewModel)commands[0];
            VEInVDProperties ve = vm.VE;
            MenuItem registerMI = CreateMenuItem(HCMainCanvas_Res.CreateMenuItem_ShowInfo, vm.Command, vm);
            rootMenu.Items.Add(registerMI);
        }

        private void AddDelete(IList<ViewModelBase> commands, ItemsControl rootMenu)
        {
            ProjectContextMenuViewModel.VECommandViewModel vm = (ProjectContextMenuViewModel.VECommandViewModel)commands[0];
            VEInVDProperties ve = vm.VEInVDProperties;
            MenuItem deleteMI = CreateMenuItem(HCMainCanvas_Res.CreateMenuItem_Delete, vm.Command, vm);
            rootMenu.Items.Add(deleteMI);
        }

        private void AddMemCellInVEProperties(IEnumerable<ViewModelBase> commands, ItemsControl rootMenu)
        {
            foreach (ViewModelBase memCell in commands)
            {
                ProjectContextMenuViewModel.ConfigureMemCellInVEPropertiesViewModel memCellViewModel = (ProjectContextMenuViewModel.ConfigureMemCellInVEPropertiesViewModel)memCell;
                MenuItem mi = CreateMenuItem(HCMainCanvas_Res.CreateMenuItem_Configure, memCellViewModel.Command.Command, memCellViewModel);
                rootMenu.Items.Add(mi);
            }
        }

        private void AddVEDescriptionDisplayConfigure(IEnumerable<ViewModelBase> commands, ItemsControl rootMenu)
        {
            foreach (ViewModelBase memCell in commands)
            {
                ProjectContextMenuViewModel.ConfigureVEDescriptionDisplayVEPropertiesViewModel vmCell = 
                    (ProjectContextMenuViewModel.ConfigureVEDescriptionDisplayVEPropertiesViewModel)memCell;

                MenuItem mi = CreateMenuItem(HCMainCanvas_Res.CreateMenuItem_Configure, vmCell.Command.Command, vmCell);
                rootMenu.Items.Add(mi);
            }
        }

        /// <summary>
        /// Adds a configure item per mobile display. One aimed at a cell marks that cell, remembers
        /// it for the close handler and asks for a redraw, so the mark shows while the menu is
        /// open.
        /// </summary>
        private void AddMobileDisplayConfigure(IEnumerable<ViewModelBase> commands, ItemsControl rootMenu)
        {
            foreach (ViewModelBase memCell in commands)
            {
                ProjectContextMenuViewModel.ConfigureMobileDisplayViewModel memCellViewModel = (ProjectContextMenuViewModel.ConfigureMobileDisplayViewModel)memCell;
                
                string menuItemText = HCMainCanvas_Res.CreateMenuItem_Configure;
                if (memCellViewModel.CellIndexToConfigure >= 0)
                {
                    menuItemText = HCMainCanvas_Res.CreateMenuItem_ConfigureMobileCell;
                    memCellViewModel.MobileDisplayProperties.IndexOfCellMarkedForDrop = memCellViewModel.CellIndexToConfigure;
                    this.MarkedMobileCellIndex = memCellViewModel.CellIndexToConfigure;
                    this.MobileDisplayPropertiesForCurrentContextMenu = memCellViewModel.MobileDisplayProperties;

                    this.ViewModel.Events.SuggestInvalidateForRefresh(memCellViewModel.MobileDisplayProperties);
                }
                
                MenuItem mi = CreateMenuItem(menuItemText, memCellViewModel.Command.Command, memCellViewModel);
                rootMenu.Items.Add(mi);
            }
            
            // The close handler detaches itself when it runs.
            iContextMenu.Closed += new RoutedEventHandler(ContextMenuForMobileDisplay_Closed);
        }

        /// <summary>
        /// Unmarks the cell marked for this menu and asks for a redraw, then resets the bookkeeping
        /// so a later menu starts with no cell marked.
        /// </summary>
        private void ContextMenuForMobileDisplay_Closed(object sender, RoutedEventArgs e)
        {
            if (this.MarkedMobileCellIndex >= 0 && this.MobileDisplayPropertiesForCurrentContextMenu != null)
            {
                this.MobileDisplayPropertiesForCurrentContextMenu.IndexOfCellMarkedForDrop = -1;
                this.ViewModel.Events.SuggestInvalidateForRefresh(this.MobileDisplayPropertiesForCurrentContextMenu);
            }

            this.MarkedMobileCellIndex = -1;
            this.MobileDisplayPropertiesForCurrentContextMenu = null;

            iContextMenu.Closed -= new RoutedEventHandler(ContextMenuForMobileDisplay_Closed);
        }

        private void AddGoToFloorMemCellsConnection(IEnumerable<ViewModelBase> commands, ItemsControl rootMenu)
        {
            foreach (ViewModelBase viewModelBase in commands)
            {
                VelviBex.ViewModel.Tools.EditToolPointerBase.GoToFloorMemCellsConnectionViewModel vm = (VelviBex.ViewModel.Tools.EditToolPointerBase.GoToFloorMemCellsConnectionViewModel)viewModelBase;
                MenuItem goToFloorMenu = CreateMenuItem(vm.Command.DisplayName, vm.Command.Command, vm);
                rootMenu.Items.Add(goToFloorMenu);
            }
        }

        /// <summary>
        /// Submenu whose checkable items show whether each memory cell is displayed; each item must
        /// be a DisplayMemCellViewModel or the foreach cast throws.
        /// </summary>
        private void AddDisplayMemCellViewModels(IEnumerable<ViewModelBase> commands, ItemsControl rootMenu, string caption)
        {
            MenuItem root = new MenuItem();
            root.Header = caption;
            root.Style = (Style)FindResource("ContextMenuItem");

            foreach (ProjectContextMenuViewModel.DisplayMemCellViewModel vm in commands)
            {
                MenuItem mi = CreateMenuItem(vm.Command.DisplayName, vm.Command.Command, vm);
                mi.IsCheckable = true;
                mi.IsChecked = vm.IsDisplayed;
                root.Items.Add(mi);
            }

            rootMenu.Items.Add(root);
        }

        private void AddUserSettingsDisplay(IList<ViewModelBase> commands, ItemsControl rootMenu)
        {
            ProjectContextMenuViewModel.UserSettingsDisplayViewModel vm = (ProjectContextMenuViewModel.UserSettingsDisplayViewModel)commands[0];
            MenuItem mi = CreateMenuItem(HCMainCanvas_Res.CreateMenuItem_UserSettingsDisplay, vm.Command, vm);
            mi.IsCheckable = true;
            mi.IsChecked = vm.IsChecked;
            rootMenu.Items.Add(mi);
        }

        private void AddVEDescriptionDisplay(IList<ViewModelBase> commands, ItemsControl rootMenu)
        {
            ProjectContextMenuViewModel.VEDescriptionDisplayViewModel vm = (ProjectContextMenuViewModel.VEDescriptionDisplayViewModel)commands[0];
            MenuItem mi = CreateMenuItem(HCMainCanvas_Res.CreateMenuItem_VEDescriptionDisplay, vm.Command, vm);
            mi.IsCheckable = true;
            mi.IsChecked = vm.IsChecked;
            rootMenu.Items.Add(mi);
        }

        /// <summary>
        /// All items share the ContextMenuItem style, and the command parameter is the item's own
        /// view model.
        /// </summary>
        private MenuItem CreateMenuItem(string header, ICommand command, object commandParameter)
        {
            MenuItem res = new MenuItem();
            res.Command = command;
            res.CommandParameter = commandParameter;
            res.Header = header;
            res.Style = (Style)FindResource("ContextMenuItem");
            return res;
        }
		
        private void ProcessMemCellsEditorWindow(HomeDrawingViewModel.EventBroker.SuggestedMemCellsEditorWindowEventArgs e)
        {
            // Modal editor centred over the main window and bound to the event args; it also
            // receives the drawing's correlations.
            View.Dialogs.EditMemCellsDialog emcd = new View.Dialogs.EditMemCellsDialog(e, ViewModel.Correlations);
            {
                emcd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                emcd.Owner = Application.Current.MainWindow;
                emcd.DataContext = e;
            };
            emcd.ShowDialog();
        }
		
        private void ProcessProgramRFMDialog(HomeDrawingViewModel.EventBroker.ProgramRFMDialogSuggestedEventArgs ea)
        {
            // The application view model is reached through two ParentViewModel steps, so this
            // drawing must sit in a project view model inside the main one.
            ProjectViewModel projectVM = ViewModel.ParentViewModel as ProjectViewModel;
            ApplicationMainViewModel appVM = projectVM.ParentViewModel as ApplicationMainViewModel;
            // Same dialog as unregister, opened in replace mode; it is modal, so this returns
            // after it closes.
            AddModuleView moduleWindow = new AddModuleView(appVM, ea.VE, AddModuleActions.replace);
            moduleWindow.Owner = Application.Current.MainWindow;
            moduleWindow.ShowDialog();
        }

        private void ProcessUnregisterDialog(HomeDrawingViewModel.EventBroker.UnregisterDialogSuggestedEventArgs ea)
        {
            ProjectViewModel projectVM = ViewModel.ParentViewModel as ProjectViewModel;
            ApplicationMainViewModel appVM = projectVM.ParentViewModel as ApplicationMainViewModel;

            AddModuleView moduleWindow = new AddModuleView(appVM, ea.VE, AddModuleActions.unregister);
            moduleWindow.Owner = Application.Current.MainWindow;
            moduleWindow.ShowDialog();
        }

        private void ProcessSetIdForRFM(HomeDrawingViewModel viewModel, HomeDrawingViewModel.EventBroker.SetIdForRFMDialogSuggestedEventArgs e)
        {
            // The dialog's view model gets the element, the id generator and this drawing's view
            // model.
            VelviBex.ViewModel.Dialogs.RfmObjectIdSetViewModel vm = new VelviBex.ViewModel.Dialogs.RfmObjectIdSetViewModel(e.VE, e.IDGenerator, viewModel);
            
            RfmObjectIdSetView dialog = new RfmObjectIdSetView(vm);
            dialog.Owner = Application.Current.MainWindow;
            dialog.ShowDialog();
        }

        private void ProcessShowInfo(HomeDrawingViewModel viewModel, HomeDrawingViewModel.EventBroker.ShowInfoDialogSuggestedEventArgs e)
        {

            ShowInfoZWIRDialog dialog = new ShowInfoZWIRDialog(e.VE);
            dialog.Owner = Application.Current.MainWindow;
                
            // The dialog is placed 50 units up and left of the pointer's screen position.
            Point mPos = PointToScreen(Mouse.GetPosition(this));
            dialog.Left = mPos.X -50;
            dialog.Top = mPos.Y - 50;
            dialog.ShowDialog();
        }

        private void ProcessDelete(HomeDrawingViewModel viewModel, HomeDrawingViewModel.EventBroker.DeleteDialogSuggestedEventArgs e)
        {
            // The element leaves the floor first; then it is cleared and the floor's selection is
            // cleared.
            viewModel.RemoveVectorElementFromCurrentlySelectedFloor(e.VE);
            e.VE.Clear();
            viewModel.SelectedFloorViewModel.ClearSelectedVE();
        }

        private void ProcessMemCellInVEPropertiesConfiguration(HomeDrawingViewModel.EventBroker.SuggestedMemCellInVEConfigurationEventArgs e)
        {
            MemCellInVEConfigurationDialog d = new VelviBex.View.Dialogs.MemCellInVEConfigurationDialog();
            d.Owner = Application.Current.MainWindow;
            
            // Same 50-unit placement near the pointer as the info dialog.
            Point mPos = Mouse.PrimaryDevice.GetPosition(this);
            d.Left = PointToScreen(mPos).X - 50;
            d.Top = PointToScreen(mPos).Y - 50;

            d.EditorParams = e;
            d.DataContext = e;
            d.ShowDialog();
        }

        private void ProcessVeDescriptionDisplayConfiguration(HomeDrawingViewModel.EventBroker.SuggestedVEDescriptionDisplayConfigurationEventArgs e)
        {
            VeDescriptionDisplayConfigurationDialog d = new VelviBex.View.Dialogs.VeDescriptionDisplayConfigurationDialog();
            d.Owner = Application.Current.MainWindow;

            Point mPos = Mouse.PrimaryDevice.GetPosition(this);
            d.Left = PointToScreen(mPos).X - 50;
            d.Top = PointToScreen(mPos).Y - 50;

            d.EditorParams = e;
            d.DataContext = e;
            d.ShowDialog();
        }

        /// <summary>
        /// Resize and zoom preview: sizes the square canvas to the drawing size, scales the scroll
        /// offsets by the zoom ratio, scales schematic images, gives displayed visuals a temporary
        /// ScaleTransform and restarts the high-quality timer.
        /// </summary>
        private void UpdateSizeScrollsRunHighQualityTimer()
        {
            Width = ViewModel.DTP.RealDrawingSize;
            Height = ViewModel.DTP.RealDrawingSize;

            iOldDrawingSize = ViewModel.DTP.RealDrawingSize;

            ScrollViewer scrolls = (ScrollViewer)Parent;
            // Offsets keep the same drawing point at the viewport's top-left: an offset of 300 at
            // scale 1 becomes 600 at scale 2.
            double newHorizontalOffset = scrolls.HorizontalOffset * (ViewModel.DTP.Scale / iOldScale);
            double newVerticalOffset = scrolls.VerticalOffset * (ViewModel.DTP.Scale / iOldScale);

            scrolls.ScrollToHorizontalOffset(newHorizontalOffset);
            scrolls.ScrollToVerticalOffset(newVerticalOffset);

            // Records the start of a zoom burst only when no redraw is pending, so the burst's
            // first scale survives later steps.
            if (!iHighQualityRedrawTimer.IsEnabled)
            {
                iBeforeChangeScale = iOldScale;
            }

            // Preview factor relative to the scale the visuals were really drawn at: visuals drawn
            // at 1 and shown at 1.5 get a 1.5 transform.
            double currentZoom = ViewModel.DTP.Scale / iVisualsCurrentScale;

            iOldScale = ViewModel.DTP.Scale;

            foreach (int floorId in iAllVisuals.Keys)
            {
                IDictionary<int, IList<DisplayOnlyVisual>> floorVisuals = iAllVisuals[floorId];
                foreach (int id in floorVisuals.Keys)
                {
                    foreach (DisplayOnlyVisual v in floorVisuals[id])
                    {
                        DisplayOnlyVisual visual = v;
                        if (visual.Tag != null && visual.Tag is string && ((string)visual.Tag).Equals("VisualTagSpecialSchematicImage"))
                        {
                            // A schematic image's Transform must be a TransformGroup, or the cast
                            // throws; its fourth child holds the absolute scale, appended the
                            // first time and replaced afterwards.
                            TransformGroup tg = (TransformGroup)visual.Transform;

                            if (tg.Children.Count != 4)
                            {
                                tg.Children.Add(new ScaleTransform(ViewModel.DTP.Scale, ViewModel.DTP.Scale));
                            }
                            else
                            {
                                tg.Children[3] = new ScaleTransform(ViewModel.DTP.Scale, ViewModel.DTP.Scale);
                            }
                        }
                    }
                }
            }

            foreach (DisplayOnlyVisual v in iDOVSE)
            {
                DisplayOnlyVisual visual = v;
                if (visual.Tag != null && visual.Tag is string && ((string)visual.Tag).Equals("VisualTagSpecialSchematicImage"))
                {
                    /// Always leave Transform as TransformGroup
                    continue;
                }
                // Every other displayed visual gets a new preview transform replacing the previous
                // one, so factors do not compound.
                visual.Transform = new ScaleTransform(currentZoom, currentZoom);
            }

            // Stop then Start restarts the 2000 ms interval, so the full redraw waits until
            // zooming pauses.
            iHighQualityRedrawTimer.Stop();
            iHighQualityRedrawTimer.Start();
        }

        /// <summary>
        /// A new visual whose role is filtered out starts hidden behind a zero-size clip.
        /// </summary>
        private void InitializeNewVisual(DisplayOnlyVisual newVisual, HomeDrawingViewModel vm)
        {
            Rect clippingRect = new Rect(0,0,0,0);

            if ((newVisual.VisualRole & RolesHidden) > 0)
                newVisual.SetClipping(new RectangleGeometry(clippingRect));
        }

        private void InitalizeNewVisuals(IEnumerable newVisuals, HomeDrawingViewModel vm)
        {
            foreach (DisplayOnlyVisual visual in newVisuals)
            {
                InitializeNewVisual(visual, vm);
            }
        }

        /// <summary>
        /// Adds a representation's visuals to the cache and the display list; an id already cached
        /// on this floor throws.
        /// </summary>
        private void ProcessAddedToCurrentFloor(IDictionary<int, IList<DisplayOnlyVisual>> floorVisuals, IVisualRepresentation change)
        {
            if (floorVisuals.ContainsKey(change.VisualRepresentationId))
                throw new Exception(HCMainCanvas_Res.Exception_HCMainCanvasAlreadyIsIVisualRepresentationWithSuchId);

            IList<DisplayOnlyVisual> visuals = change.CreateVisuals(ViewModel.DTP.AsRealScale);
            InitalizeNewVisuals(visuals, ViewModel);

            floorVisuals.Add(change.VisualRepresentationId, visuals);

            if (!change.Visible)
            {
                foreach (DisplayOnlyVisual visual in visuals)
                    ClipVisualIfNotAlwaysVisible(visual);
            }

            // The index lies after every visual of equal or lower priority, keeping the list
            // sorted: priorities 1, 2, 2, 3 and a new 2 give index 3.
            int visualsCount = 0;
            foreach (DisplayOnlyVisual vsBorder in iDOVSE)
            {
                if (vsBorder.DisplayZOrderPriority > change.DisplayZOrderPriority)
                {
                    break;
                }
                visualsCount++;
            }

            iDOVSE.InsertRange(visualsCount, visuals);
        }

        /// <summary>
        /// Connection visuals carry their floor id as an int Tag. They are grouped per floor, each
        /// group is cached under that floor with the connection's id, and only the current floor's
        /// group is displayed; a non-int tag fails the cast.
        /// </summary>
        private void ProcessAddedToCurrentFloorForMemCellsConnection(IVisualRepresentation change)
        {
            IList<DisplayOnlyVisual> visuals = change.CreateVisuals(ViewModel.DTP.AsRealScale);

            IDictionary<int, List<DisplayOnlyVisual>> floorsVisuals = new Dictionary<int, List<DisplayOnlyVisual>>();

            foreach (DisplayOnlyVisual v in visuals)
            {
                DisplayOnlyVisual visual = v;
                InitializeNewVisual(visual, ViewModel);
                int current = (int)visual.Tag;

                if (!floorsVisuals.ContainsKey(current))
                    floorsVisuals.Add(current, new List<DisplayOnlyVisual>());

                List<DisplayOnlyVisual> visualsList = floorsVisuals[current];
                visualsList.Add(visual);
            }

            int currentFloorId = ViewModel.SelectedFloorViewModel.FloorModel.StandardROMObjectProperties.ObjectId;

            int currentFloorVisualsCount = 0;
            foreach (int key in floorsVisuals.Keys)
            {
                int keyInt = key;

                if (!iAllVisuals.ContainsKey(keyInt))
                    iAllVisuals.Add(keyInt, new Dictionary<int, IList<DisplayOnlyVisual>>(2048));

                // A connection id already cached on any touched floor throws; groups stored for
                // floors earlier in the loop stay cached.
                if (iAllVisuals[keyInt].ContainsKey(change.VisualRepresentationId))
                {
                    throw new Exception(HCMainCanvas_Res.Exception_HCMainCanvasAlreadyIsIVisualRepresentationWithSuchId);
                }

                iAllVisuals[keyInt].Add(change.VisualRepresentationId, floorsVisuals[keyInt]);

                // Only the current floor's group is inserted, before the first visual of equal or
                // higher priority.
                if (keyInt == currentFloorId)
                {
                    foreach (DisplayOnlyVisual vsBorder in iDOVSE)
                    {
                        if (vsBorder.DisplayZOrderPriority >= change.DisplayZOrderPriority)
                        {
                            break;
                        }
                        currentFloorVisualsCount++;
                    }
                    iDOVSE.InsertRange(currentFloorVisualsCount, floorsVisuals[keyInt]);
                }
            }
        }

        /// <summary>
        /// Recreates a moved representation's visuals in place: the cached list object is emptied
        /// and refilled, so the cache entry stays the same object. An id missing from the cache
        /// throws.
        /// </summary>
        private void ProcessMovedOnCurrentFloor(IDictionary<int, IList<DisplayOnlyVisual>> floorVisuals, IVisualRepresentation change)
        {
            if (!floorVisuals.ContainsKey(change.VisualRepresentationId))
                throw new Exception(HCMainCanvas_Res.Exception_HCMainCanvasMovedStateNoSuchVisualRepresentationId);

            IList<DisplayOnlyVisual> visuals = floorVisuals[change.VisualRepresentationId];

            foreach (DisplayOnlyVisual visual in visuals)
            {
                iDOVSE.Remove(visual);
            }

            visuals.Clear();

            int visualsCount = 0;

            // For a connection only the visuals tagged with the current floor are kept in this
            // floor's list.
            if (change is VelviBex.Model.MemCellsConnection)
            {
                int currentFloorId = ViewModel.SelectedFloorViewModel.FloorModel.StandardROMObjectProperties.ObjectId;

                foreach (DisplayOnlyVisual v in change.CreateVisuals(ViewModel.DTP.AsRealScale))
                {
                    DisplayOnlyVisual visual = v;
                    InitializeNewVisual(visual, ViewModel);
                    int visualTagInt = (int)visual.Tag;

                    if (visualTagInt == currentFloorId)
                    {
                        visuals.Add(visual);
                    }
                }
            }
            else
            {
                foreach (DisplayOnlyVisual v in change.CreateVisuals(ViewModel.DTP.AsRealScale))
                {
                    DisplayOnlyVisual visual = v;
                    InitializeNewVisual(visual, ViewModel);
                    visuals.Add(visual);
                }
            }

            // A hidden representation keeps its AlwaysVisible visuals visible.
            if (!change.Visible)
            {
                foreach (DisplayOnlyVisual visual in visuals)
                    ClipVisualIfNotAlwaysVisible(visual);
            }

            foreach (DisplayOnlyVisual vsBorder in iDOVSE)
            {
                if (vsBorder.DisplayZOrderPriority >= change.DisplayZOrderPriority)
                {
                    break;
                }
                visualsCount++;
            }
            iDOVSE.InsertRange(visualsCount, visuals);
        }

        /// <summary>
        /// Show and hide act on every floor's cache, so a connection spanning floors changes
        /// everywhere; a zero-size clip hides a visual without taking it out of the list.
        /// </summary>
        private void ProcessShowIVisualRepresentation(IDictionary<int, IList<DisplayOnlyVisual>> floorVisuals, IVisualRepresentation change)
        {
            foreach (int floorID in iAllVisuals.Keys)
            {
                if (iAllVisuals[floorID].ContainsKey(change.VisualRepresentationId))
                    foreach (DisplayOnlyVisual visual in iAllVisuals[floorID][change.VisualRepresentationId])
                    {
                        visual.SetClipping(null);
                    }
            }
        }

        private void ProcessHideIVisualRepresentation(IDictionary<int, IList<DisplayOnlyVisual>> floorVisuals, IVisualRepresentation change)
        {
            foreach (int floorID in iAllVisuals.Keys)
            {
                if (iAllVisuals[floorID].ContainsKey(change.VisualRepresentationId))
                    foreach (DisplayOnlyVisual visual in iAllVisuals[floorID][change.VisualRepresentationId])
                    {
                        Rect clippingRect = new Rect(0,0,0,0);

                        visual.SetClipping(new RectangleGeometry(clippingRect));
                    }
            }
        }

        /// <summary>
        /// Removes the representation from the display list when the current floor caches it, and
        /// from every floor's cache; an unknown id is simply ignored.
        /// </summary>
        private void ProcessDeletedIVisualRepresentation(IDictionary<int,IList<DisplayOnlyVisual>> floorVisuals, IVisualRepresentation change)
        {
            if (floorVisuals.ContainsKey(change.VisualRepresentationId))
            {
                IList<DisplayOnlyVisual> visuals = floorVisuals[change.VisualRepresentationId];
                foreach (DisplayOnlyVisual visual in visuals)
                    iDOVSE.Remove(visual);
            }

            foreach (int entityIdKey in iAllVisuals.Keys)
            {
                if (iAllVisuals[entityIdKey].ContainsKey(change.VisualRepresentationId))
                {
                    iAllVisuals[entityIdKey][change.VisualRepresentationId].Clear();
                    iAllVisuals[entityIdKey].Remove(change.VisualRepresentationId);
                }
            }
        }

        #region Visual Roles Handling

        /// <summary>
        /// Hides a visual behind a zero-size clip unless its role has the AlwaysVisible flag.
        /// </summary>
        private void ClipVisualIfNotAlwaysVisible(DisplayOnlyVisual visual)
        {
            if ((visual.VisualRole & VisualRole.AlwaysVisible) != VisualRole.AlwaysVisible)
                visual.SetClipping(new RectangleGeometry(new Rect(0, 0, 0, 0)));
        }


        /// <summary>
        /// Element the current adorner is attached to: the canvas for hints, the main window
        /// content for moves.
        /// </summary>
        private FrameworkElement AdornerScope { get; set; }

        private VETooltipHelper VETooltipHelper { get; set; }

        /// <summary>
        /// Role flags currently filtered out; None shows every role.
        /// </summary>
        private VisualRole RolesHidden { get; set; }

        private void ApplyVisualRolesVisibility()
        {
            foreach (int floorId in iAllVisuals.Keys)
            {
                foreach (int vId in iAllVisuals[floorId].Keys)
                {
                    foreach (DisplayOnlyVisual v in iAllVisuals[floorId][vId])
                    {
                        if ((v.VisualRole & RolesHidden) > 0)
                            v.SetClipping(new RectangleGeometry(new Rect(0, 0, 0, 0)));
                        else
                            v.SetClipping(null);
                    }
                }
            }
        }
        #endregion


        #region Prodection popup

        private Popup ProjectionPopup { get; set; }
        private TextBlock ProjectionText { get; set; }

        #endregion

        #region Adorner Layers

        /// <summary>
        /// Adorner that shows a fixed list of visuals as its children, shifted by LeftOffset and
        /// TopOffset.
        /// </summary>
        class MovedObjectAdorner : Adorner
        {
            /// <summary>
            /// Scale applied after the offsets in GetDesiredTransform; at 1 the preview keeps its
            /// size.
            /// </summary>
            public const double scale = 1;

            protected readonly IList<DisplayOnlyVisual> iChildren;

            public MovedObjectAdorner(UIElement owner, IList<DisplayOnlyVisual> adornVisuals)
                : base(owner)
            {
                iChildren = adornVisuals;
            }

            private double _leftOffset;

            public double LeftOffset
            {
                get { return _leftOffset; }
                set
                {
                    _leftOffset = value;
                    UpdatePosition();
                }
            }

            private double _topOffset;

            public double TopOffset
            {
                get { return _topOffset; }
                set
                {
                    _topOffset = value;
                    UpdatePosition();
                }
            }

            /// <summary>
            /// Asks the layer to update the adorned element's adorners, which re-reads
            /// GetDesiredTransform; before the adorner is in a layer Parent is null and nothing
            /// happens.
            /// </summary>
            private void UpdatePosition()
            {
                AdornerLayer adornerLayer = (AdornerLayer)Parent;

                if (adornerLayer != null)
                {
                    adornerLayer.Update(AdornedElement);
                }
            }

            /// <summary>
            /// Children are the given visuals, taken by index.
            /// </summary>
            protected override Visual GetVisualChild(int index)
            {
                return iChildren[index];
            }

            protected override int VisualChildrenCount
            {
                get { return iChildren.Count; }
            }

            /// <summary>
            /// The layer's own transform comes first, then the offsets, then the scale.
            /// </summary>
            public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
            {
                GeneralTransformGroup result = new GeneralTransformGroup();
                result.Children.Add(base.GetDesiredTransform(transform));
               
                result.Children.Add(new TranslateTransform(_leftOffset, _topOffset));
                
                result.Children.Add(new ScaleTransform(scale, scale));
                return result;
            }
        }



        #endregion
    }
}
