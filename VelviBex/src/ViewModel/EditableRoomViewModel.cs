/*
 * Holds the temporary visuals of a room being drawn or edited: one editable polyline for its walls
 * and, optionally, a name text with a rectangle framing it. The two
 * AttachTemporaryEditablePolyline overloads build these visuals, give them this object's z-order
 * priority and tell the parent drawing that this representation was added.
 * DettachTemporaryEditablePolyline reports a deletion and drops them all. CreateVisuals returns
 * whatever is currently attached, so the attach and detach calls decide what is drawn, while
 * Invalidate sends a combined state through a SuggestedInvalidateEventArgs.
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
using WELLERO.Visuals.Transformable;
using WELLERO.Visuals.Editable;
using WELLERO.PropertiesOfVisuals;
using VelviBex.Utils;
using VelviBex.UserControls;

namespace VelviBex.ViewModel
{
    /// <summary>
    /// Editable room (ViewModel)
    /// </summary>
    public class EditableRoomViewModel : ViewModelBase, IVisualRepresentation
    {
        //Data: COMMON
        private event EventHandler<AdornerPaintEventArgs> __adornerPaint;
        public event EventHandler<AdornerPaintEventArgs> AdornerPaint { add { __adornerPaint += value; } remove { __adornerPaint -= value; } }
        /// <summary>
        /// Raises AdornerPaint with this object as sender; the null check skips the call when no
        /// handler is subscribed.
        /// </summary>
        protected void OnAdornerPaint(AdornerPaintEventArgs ea) { if (__adornerPaint != null) __adornerPaint(this, ea); }

        
        //Data
        HomeDrawingViewModel _parentHomeDrawingViewModel;
        bool _visible;
        VisualRepresentationState _visualRepresentationState;
        int _displayZOrderPriority;
        private TransformableText _temporaryTransformableName;
        private TransformableRectangle _temporaryTransformableNameRect;
        EditablePolyline _temporaryEditablePolyline;
        
        /// <summary>
        /// Attach, detach and invalidate all go through the stored parent's Events and DTP, so
        /// parentVM must not be null for them to work.
        /// </summary>
        public EditableRoomViewModel(HomeDrawingViewModel parentVM)
        {
            //Set
            ParentHomeDrawingViewModel = parentVM;
            // Each visual created by the attach methods copies this value at creation, so changing
            // it later affects only visuals attached afterwards.
            DisplayZOrderPriority = 7;
            Visible = true;
        }
        
         
        public void Clear()
        {
            // Clearing goes through detach, so the parent is told of the deletion and all
            // temporary visuals are released.
            DettachTemporaryEditablePolyline();
        }
        
        
        
        /// <summary>
        /// Implement IVisualRepresentation
        /// </summary>
        public HomeDrawingViewModel ParentHomeDrawingViewModel
        {
            get { return _parentHomeDrawingViewModel; }
            private set { _parentHomeDrawingViewModel = value; }
        }

        public int VisualRepresentationId { get { return 0xFF01; } }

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
            get { return _displayZOrderPriority; }
            set { _displayZOrderPriority = value; }
        }

        
        public void ResetRepresentationState()
        {
            VisualRepresentationState = VisualRepresentationState.Unchanged;
        }
        
        
        
        
        
        /// <summary>
        /// Builds a fresh list each call in a fixed order: the polyline first, then the name and
        /// its frame.
        /// </summary>
        public IList<DisplayOnlyVisual> CreateVisuals(double scale)
        {
            List<DisplayOnlyVisual> li = new List<DisplayOnlyVisual>();        
            li.Add(TemporaryEditablePolyline);

            // Name and frame are set and cleared together by the attach and detach methods, so
            // checking the name alone is enough to add both.
            if (TemporaryTransformableName != null)
            {
                li.Add(TemporaryTransformableName);
                li.Add(TemporaryTransformableNameRect);
            }
            return li;
        }
        
 
        
        
        
        public TransformableText TemporaryTransformableName
        {
            get { return _temporaryTransformableName; }
            set { _temporaryTransformableName = value; }
        }

        public TransformableRectangle TemporaryTransformableNameRect
        {
            get { return _temporaryTransformableNameRect; }
            set { _temporaryTransformableNameRect = value; }
        }
        
        public EditablePolyline TemporaryEditablePolyline
        {
            get { return _temporaryEditablePolyline; }
            set { _temporaryEditablePolyline = value; }
        }

        
        
        
        
        
        public EditablePolyline AttachTemporaryEditablePolyline(Point p)
        {
            // Starts a closed polyline from the given point plus a second point offset by one unit
            // on each axis, so it begins with two distinct points; the wall pen width follows the
            // drawing scale, e.g. 15 × 0.5 gives 7.5.
            TemporaryEditablePolyline = new EditablePolyline(new Pen(Consts.RoomWallsColor, 15.0 * ParentHomeDrawingViewModel.DTP.Scale), Brushes.Beige, new Point[] { p, new Point(p.X + 1.0, p.Y + 1.0) }, true);
            TemporaryEditablePolyline.Tag = "VisualTagSpecialDoNotUpdateScale";

            //So it will pass through CreateVisual similrly and visuals will be shared
            TemporaryEditablePolyline.IsSelected = true;

            //Inherit priority
            TemporaryEditablePolyline.DisplayZOrderPriority = DisplayZOrderPriority;

            // Notifies the parent that this representation has visuals to add; the returned
            // polyline is the same instance CreateVisuals returns.
            ParentHomeDrawingViewModel.Events.SuggestInvalidateForAdded(this);
            return TemporaryEditablePolyline;
        }
        
        
        
        
        public EditablePolyline AttachTemporaryEditablePolyline(PropertiesOfPolyline pop, PropertiesOfText pot)
        {
            // Builds the polyline from a clone of pop and, unlike the point overload, takes pen,
            // fill, points and the closed flag as given instead of deriving the pen width from the
            // scale.
            PropertiesOfPolyline pop1 = pop.CloneAsPropertiesOfPolyline();
            TemporaryEditablePolyline = new EditablePolyline(pop1.Pen, pop1.Brush, pop1.Points, pop1.IsClosed);
            TemporaryEditablePolyline.IsSelected = true;
            TemporaryEditablePolyline.Tag = "EditableOnScreenVisual";

            //Inherit priority
            TemporaryEditablePolyline.DisplayZOrderPriority = DisplayZOrderPriority;

            if (pot != null)
            {
                // The name text is likewise built from a clone of pot, taking its bounds, text and
                // font settings.
                PropertiesOfText pot1 = pot.CloneAsPropertiesOfText();

                TemporaryTransformableName = new TransformableText(pot1.Pen,
                                                             pot1.Left, pot1.Top, pot1.Right, pot1.Bottom, pot1.Text,
                                                             pot1.TextFontSize, pot1.TextFontFamilyName,
                                                             pot1.TextFontStyle, pot1.TextFontWeight, pot1.TextFontStretch);
                TemporaryTransformableName.Tag = "EditableOnScreenVisual";

                //Inherit priority
                TemporaryTransformableName.DisplayZOrderPriority = DisplayZOrderPriority;

                // The frame takes the name text's own Left, Top, Right and Bottom, so it starts
                // exactly around the text; its navy pen has a fixed width of 20, not multiplied by
                // the drawing scale.
                TemporaryTransformableNameRect = new TransformableRectangle(new Pen(Brushes.Navy, 20.0), Brushes.Transparent,
                                                             TemporaryTransformableName.Properties.Left,
                                                             TemporaryTransformableName.Properties.Top,
                                                             TemporaryTransformableName.Properties.Right,
                                                             TemporaryTransformableName.Properties.Bottom,
                                                             0, 0);
                TemporaryTransformableNameRect.Tag = "EditableOnScreenVisual";

                //Inherit priority
                TemporaryTransformableNameRect.DisplayZOrderPriority = DisplayZOrderPriority;
            }
            else
            {
                // Without a text, any name left by an earlier attach is cleared so CreateVisuals
                // does not return it with the new polyline.
                TemporaryTransformableName = null;
                TemporaryTransformableNameRect = null;
            }
            ParentHomeDrawingViewModel.Events.SuggestInvalidateForAdded(this);
            return TemporaryEditablePolyline;
        }
        
        

        



        public void DettachTemporaryEditablePolyline()
        {
            // The parent is notified while the visuals are still referenced; afterwards all three
            // fields are null.
            ParentHomeDrawingViewModel.Events.SuggestInvalidateForDeleted(this);
            TemporaryEditablePolyline = null;
            TemporaryTransformableName = null;
            TemporaryTransformableNameRect = null;
        }



        public void Invalidate()
        {
            HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs sie = new HomeDrawingViewModel.EventBroker.SuggestedInvalidateEventArgs();
            // Sets three flags at once by bitwise OR instead of using one of the single-purpose
            // Suggest helpers, and sends them in event args carrying only this representation.
            VisualRepresentationState = VisualRepresentationState.AddedToCurrentFloor | VisualRepresentationState.Deleted | VisualRepresentationState.Refresh;
            sie.AddVisualRepresentation(this);

            ParentHomeDrawingViewModel.Events.SuggestInvalidate(sie);
        }

    
    
    
    }
}
