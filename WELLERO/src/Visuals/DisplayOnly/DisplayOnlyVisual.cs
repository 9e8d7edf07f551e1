using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Utils.Extensions;

namespace WELLERO.Visuals.DisplayOnly
{
    /// <summary>
    /// Subclasses supply Draw and BoundingRect. Properties must be set before drawing or measuring,
    /// because members dereference it without null checks.
    /// </summary>
    public abstract class DisplayOnlyVisual : DrawingVisual
    {
        /**** PROPERTIES OF VISUAL ****/
        public abstract void Draw( DrawingContext dc );
        public abstract Rect BoundingRect { get; }
        // Returns the visual boundaries after the visual's transform has been applied to the bounding rectangle.
        public virtual Rect ActualBoundingRect
        {
            get
            {
                Rect br = this.BoundingRect;
                // All four corners are transformed because a rotation or skew can make any corner
                // the extreme. For example, a 10x20 rect at the origin rotated 90 degrees gives x
                // from -20 to 0 and y from 0 to 10, so the result is 20 wide and 10 high.
                Point ptTL = this.Properties.TransformGroup.Transform( br.TopLeft );
                Point ptBR = this.Properties.TransformGroup.Transform( br.BottomRight );
                Point ptTR = this.Properties.TransformGroup.Transform( br.TopRight );
                Point ptBL = this.Properties.TransformGroup.Transform( br.BottomLeft );
                double left = Math.Min( Math.Min( Math.Min( ptTL.X, ptTR.X ), ptBR.X ), ptBL.X );
                double top = Math.Min( Math.Min( Math.Min( ptTL.Y, ptTR.Y ), ptBR.Y ), ptBL.Y );
                double right = Math.Max( Math.Max( Math.Max( ptTL.X, ptTR.X ), ptBR.X ), ptBL.X );
                double bottom = Math.Max( Math.Max( Math.Max( ptTL.Y, ptTR.Y ), ptBR.Y ), ptBL.Y );
                return new Rect( left, top, right - left, bottom - top );
            }
        }
        public virtual void SetClipping( Geometry clipGeometry )
        {
            this.Clip = clipGeometry;
        }
        /**** END PROPERTIES OF VISUAL ****/

        /**** GUIDE LINES ****/
        // Care must be taken when calling these functions as their implementation is unchecked.
        // By that strictly they can only be meaningfully called when this.Properties.IsAntiAliased == false.
        public virtual DoubleCollection CalcXSnappingGuidelines()
        {
            // Any subclass that can be drawn with anti-aliasing off must override both methods,
            // since the base throws.
            throw new Exception( "Should not be here." );
        }
        public virtual DoubleCollection CalcYSnappingGuidelines()
        {
            throw new Exception( "Should not be here." );
        }
        public virtual void UpdateGuidelines()
        {
            // Guidelines are only recalculated when anti-aliasing is off. With it on, the throwing
            // base methods are never reached.
            if( this.Properties.IsAntiAliased == false )
            {
                XSnappingGuidelines = CalcXSnappingGuidelines();
                YSnappingGuidelines = CalcYSnappingGuidelines();
            }
        }
        /**** END GUIDE LINES ****/

        /**** EFFECTS ****/
        #region Effect(dependency property)
        public Effect Effect
        {
            get { return (Effect)GetValue( EffectProperty ); }
            set { SetValue( EffectProperty, value ); }
        }
        /// <summary>
        /// The change callback copies the value into VisualEffect, which Visual exposes only as
        /// protected.
        /// </summary>
        public static readonly DependencyProperty EffectProperty = DependencyProperty.Register("Effect", typeof( Effect ), typeof( DisplayOnlyVisual ),
            new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback( OnEffectChanged ) ) );
        private static void OnEffectChanged( DependencyObject o, DependencyPropertyChangedEventArgs e )
        {
            DisplayOnlyVisual comp = o as DisplayOnlyVisual;
            if( comp != null )
                comp.setMyProtectedVisualEffect( (Effect)e.NewValue );
        }
        private void setMyProtectedVisualEffect( Effect effect )
        {
            VisualEffect = effect;
        }
        #endregion Effect(dependency property)
        /**** END EFFECTS ****/

        /**** CENTER MARK ****/
        protected void DrawCenterMark( DrawingContext dc )
        {
            // Marks the centre of the transformed bounding box, which is not always the centre of
            // the drawn shape.
            dc.DrawXMark( new Pen( Brushes.Black, 1.0 ), new Point( CenterX, CenterY ), 6 );
        }
        public void RefreshDrawing( bool isSelected = false )
        {
            // RenderOpen replaces all previous content, so the shape and the centre mark must be
            // written in this single pass.
            using( DrawingContext dc = this.RenderOpen() )
            {
                Draw( dc );
                if( isSelected == true )
                    DrawCenterMark( dc );
            }
        }
        /**** END CENTER MARK ****/

        /**** POSITION & ORIENTATION PROPERTIES ****/
        public double Width
        {
            // Width and Height measure the transformed bounds, so a rotation changes them.
            get { return ( this.ActualBoundingRect.Width ); }
        }
        public double Height
        {
            get { return ( this.ActualBoundingRect.Height ); }
        }
        public double CenterX
        {
            get { return ( this.ActualBoundingRect.X + this.Width / 2.00 ); }
        }
        public double CenterY
        {
            get { return ( this.ActualBoundingRect.Y + this.Height / 2.00 ); }
        }
        public double GetCenterXDistanceToSnapLine( double snapGridSize )
        {
            // Signed offset to the nearest grid line. With CenterX 13 and grid 5: round(2.6) = 3,
            // so 15 - 13 = 2. Math.Round rounds midpoints to even, and a grid size of 0 yields
            // NaN.
            return ( Math.Round( this.CenterX / snapGridSize ) * snapGridSize - this.CenterX );
        }
        public double GetCenterYDistanceToSnapLine( double snapGridSize )
        {
            return ( Math.Round( this.CenterY / snapGridSize ) * snapGridSize - this.CenterY );
        }
        /**** POSITION & ORIENTATION PROPERTIES ****/

        /**** PROPERTIES ****/
        // In C++, properties tend to be exposed as public data fields rather than gets and sets. However, a desire to handle dynamic control information
        // from the editor, passing the reference and recieving notification when values are changed ( as well as the general cludge of getting and setting )
        // has meant gets and sets are in use where practical.
        private PropertiesOfVisuals.PropertiesOfVisual fProperties = null;
        public PropertiesOfVisuals.PropertiesOfVisual Properties
        {
            get { return fProperties; }
            set
            {
                fProperties = value;
                // A null value throws here, because the new object is dereferenced right after it
                // is assigned.
                fProperties.RemovePreviousHandlerForDisplayOnlyVisual();
                fProperties.PropertyChanged += new PropertyChangedEventHandler( Properties_Changed );
            }
        }
        protected internal virtual void Properties_Changed( object sender, PropertyChangedEventArgs ea )
        {
            // Only these three names trigger a redraw. The redraw always drops any centre mark.
            if( ea.PropertyName == "Pen" ||
                ea.PropertyName == "Brush" ||
                ea.PropertyName == "Visible" )
            {
                RefreshDrawing( false );
            }
        }

        private int fDisplayZOrderPriority;
        public int DisplayZOrderPriority
        {
            get { return fDisplayZOrderPriority; }
            set { fDisplayZOrderPriority = value; }
        }
        private object fTag;
        public object Tag
        {
            get { return fTag; }
            set { fTag = value; }
        }
        private VisualRole fVisualRole;
        public VisualRole VisualRole
        {
            get { return fVisualRole; }
            set { fVisualRole = value; }
        }
        /**** END PROPERTIES ****/
        protected DisplayOnlyVisual() { }
    }
}
