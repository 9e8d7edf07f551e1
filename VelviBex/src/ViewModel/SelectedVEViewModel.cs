/*
 * Draws a selection marker for one VE: a red rectangle with a transparent fill, 10 units larger on
 * each side than the VE's bounds. CreateVisuals and CreateVisualsForUntransformedVE share one
 * helper and differ only in which bounding rectangle they start from. Clear reports a deletion to
 * the parent drawing and drops the VE, Invalidate asks the parent for a refresh, and the z-order
 * priority is fixed at 9.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using WELLERO.Model;
using WELLERO.Visuals.DisplayOnly;
using VelviBex.ViewModel;
using WELLERO.PropertiesOfVisuals;

namespace VelviBex.ViewModel
{
    /// <summary>
    /// Selected VE (ViewModel)
    /// </summary>
    public class SelectedVEViewModel : ViewModelBase, IVisualRepresentation
    {
        //Data: COMMON
        private event EventHandler<AdornerPaintEventArgs> __adornerPaint;
        public event EventHandler<AdornerPaintEventArgs> AdornerPaint { add { __adornerPaint += value; } remove { __adornerPaint -= value; } }
        protected void OnAdornerPaint(AdornerPaintEventArgs ea) { if (__adornerPaint != null) __adornerPaint(this, ea); }

        
        
        //Data
        HomeDrawingViewModel _parentHomeDrawingViewModel;
        VEInVDProperties _selectedVE;
        bool _visible;
        VisualRepresentationState _visualRepresentationState;

        
        
        /// <summary>
        /// ve is kept as given; the visuals helper dereferences it, so it must be non-null whenever
        /// visuals are requested.
        /// </summary>
        public SelectedVEViewModel(HomeDrawingViewModel parentVM, VEInVDProperties ve)
        {
            //Set
            ParentHomeDrawingViewModel = parentVM;
            SelectedVE = ve;
            Visible = true;
        }
        
        
       
        
        
        public void Clear()
        {
            ParentHomeDrawingViewModel.Events.SuggestInvalidateForDeleted(this);
            // After this, SelectedVE is null and its private setter allows no new value, so this
            // instance must not be asked for visuals again.
            SelectedVE = null;
        }
        
        
        
        /// <summary>
        /// Implement IVisualRepresentation
        /// </summary>
        public HomeDrawingViewModel ParentHomeDrawingViewModel
        {
            get { return _parentHomeDrawingViewModel; }
            private set { _parentHomeDrawingViewModel = value; }
        }

        public VEInVDProperties SelectedVE
        {
            get { return _selectedVE; }
            private set { _selectedVE = value; }
        }
        
        
        
        
        
        public void Invalidate()
        {
            ParentHomeDrawingViewModel.Events.SuggestInvalidateForRefresh(this);
        }

        public int VisualRepresentationId { get { return 0xCC0000; } }

        
        
        public bool Visible 
        { 
            get { return _visible; }
            set { _visible = value; }
        }
        
        
        
        public VisualRepresentationState VisualRepresentationState
        {
            get { return _visualRepresentationState; }
            set { _visualRepresentationState = value; }
        }

        public int DisplayZOrderPriority 
        { 
            get { return 9; }
            // The priority is constant and any assignment throws, so code that sets priorities on
            // representations must skip this one.
            set { throw new Exception("InternalException: The method or operation is not implemented."); }
        }

        
        public void ResetRepresentationState()
        {
            VisualRepresentationState = VisualRepresentationState.Unchanged;
        }
        
        
        
        public IList<DisplayOnlyVisual> CreateVisuals(double scale)
        {
            return CreateVisualsHelper(scale, false);
        }
        
        
        
        public IList<DisplayOnlyVisual> CreateVisualsForUntransformedVE(double scale)
        {
            return CreateVisualsHelper(scale, true);
        }
        
        
        
        private IList<DisplayOnlyVisual> CreateVisualsHelper(double scale, bool forUntransformedVE)
        {
            List<DisplayOnlyVisual> li = new List<DisplayOnlyVisual>(1);

            // Rect is a value type, so r is a copy and inflating it leaves the VE's own bounds
            // untouched; the untransformed case reads VE.BoundingRect, the other
            // FixedBoundingRect.
            Rect r = forUntransformedVE? SelectedVE.VE.BoundingRect : SelectedVE.FixedBoundingRect;
            // Grows by 10 on every side: left 0, top 0, width 100, height 50 becomes left -10, top
            // -10, width 120, height 70.
            r.Inflate(10, 10);
            // The outline width follows the drawing scale, e.g. 15 × 2 = 30, while the scale
            // argument is stored separately on the rectangle's properties before it is redrawn.
            DisplayOnlyRectangle scaledrect = new DisplayOnlyRectangle(new Pen(Brushes.Red, 15.0 * ParentHomeDrawingViewModel.DTP.Scale), Brushes.Transparent, r.Left, r.Top, r.Right, r.Bottom, 0, 0);
            scaledrect.Properties.Scale = scale;
            scaledrect.DisplayZOrderPriority = DisplayZOrderPriority;
            scaledrect.RefreshDrawing(false);
            li.Add(scaledrect);
            return li;
        }
        
        
    }
}
