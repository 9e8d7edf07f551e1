/*
 * Draws an image into a rectangle as a display-only visual. The constructors build a
 * PropertiesOfImageSource from the pen, image, edges, names and visibility, then freeze it. Draw
 * refreshes the snapping guidelines, applies the stored transform and paints the image. The
 * snapping overrides replace the pen-offset versions of the base class with the bare rectangle
 * edges.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace WELLERO.Visuals.DisplayOnly
{
    public class DisplayOnlyImageSource : DisplayOnlyRectangleBase
    {
        public DisplayOnlyImageSource( Pen pen, ImageSource imageSource, double left, double top, double right, double bottom )
            : this( pen, imageSource, left, top, right, bottom, null, null, true )
        {
        }

        public DisplayOnlyImageSource( Pen pen, ImageSource imageSource, double left, double top, double right, double bottom, string shapeName, string groupName, bool visible )
        {
            this.Properties = new PropertiesOfVisuals.PropertiesOfImageSource( pen, imageSource, left, top, right, bottom, shapeName, groupName, visible, this.GetHashCode() );
            this.Properties.Freeze();
        }

        public override void Draw( DrawingContext dc )
        {
            if( dc == null )
                throw new ArgumentNullException( "dc" );
            if( this.Properties.Visible == false )
                return;
            // Guidelines are refreshed before painting, and UpdateGuidelines only sets them when
            // IsAntiAliased is false.
            UpdateGuidelines();
            dc.PushTransform( this.Properties.TransformGroup );
            dc.DrawImage( this.Properties.ImageSource, this.Properties.Rectangle );
            // Pop undoes the PushTransform, so later drawing on the same context is not
            // transformed.
            dc.Pop();
        }

        public override DoubleCollection CalcXSnappingGuidelines()
        {
      Rect rect = this.Properties.Rectangle;
      // Each edge appears twice, which keeps the base class's four-value layout with no pen
      // offset: left 10 and right 50 give 10, 50, 10, 50.
      DoubleCollection newXSnappingGuidelines = new DoubleCollection { rect.Left, rect.Right, rect.Left, rect.Right };
      return ( newXSnappingGuidelines );
        }
        public override DoubleCollection CalcYSnappingGuidelines()
        {
      Rect rect = this.Properties.Rectangle;
      DoubleCollection newYSnappingLine = new DoubleCollection { rect.Top, rect.Bottom, rect.Top, rect.Bottom };
      return ( newYSnappingLine );
        }

        private PropertiesOfVisuals.PropertiesOfImageSource fProperties = null;
        new public PropertiesOfVisuals.PropertiesOfImageSource Properties
        {
            get { return ( fProperties ); }
            set
            {
                fProperties = value;
                // Forwarding to the base chain reaches DisplayOnlyVisual's setter, which hooks its
                // PropertyChanged handler to this object.
                base.Properties = fProperties;
            }
        }
    }
}
