/*
 * Draws a filled and outlined rectangle, with or without rounded corners, as a display-only
 * visual. Construction stores a PropertiesOfRectangle built from the pen, brush, edges, corner
 * radii, names and visibility, then freezes it. Draw skips hidden shapes, refreshes the
 * guidelines, pushes the stored transform and chooses a rounded or plain rectangle call. The
 * snapping guidelines come from the base class.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace WELLERO.Visuals.DisplayOnly
{
    public class DisplayOnlyRectangle : DisplayOnlyRectangleBase
    {
        public DisplayOnlyRectangle( Pen pen, Brush brush, double left, double top, double right, double bottom, double radiusX, double radiusY )
            : this( pen, brush, left, top, right, bottom, radiusX, radiusY, null, null, true )
        {
        }

        public DisplayOnlyRectangle( Pen pen, Brush brush, double left, double top, double right, double bottom, double radiusX, double radiusY, string shapeName, string groupName, bool visible )
        {
            this.Properties = new PropertiesOfVisuals.PropertiesOfRectangle( pen, brush, left, top, right, bottom, radiusX, radiusY, shapeName, groupName, visible, this.GetHashCode() );
            this.Properties.Freeze();
        }

        public override void Draw( DrawingContext dc )
        {
            if( dc == null )
                throw new ArgumentNullException( "dc" );
            if( this.Properties.Visible == false )
                return;
            UpdateGuidelines();
            // Radii are taken as absolute values, so a radius of -4 draws the same corners as 4.
            double radiusX = Math.Abs( this.Properties.RadiusX );
            double radiusY = Math.Abs( this.Properties.RadiusY );
            dc.PushTransform( this.Properties.TransformGroup );
            // Either nonzero radius selects the rounded call, so radiusX 0 with radiusY 3 still
            // rounds, and only when both are zero is a plain rectangle drawn.
            if( radiusX > 0.00 || radiusY > 0.00 )
                dc.DrawRoundedRectangle( this.Properties.Brush, this.Properties.Pen, this.Properties.Rectangle, radiusX, radiusY );
            else
                dc.DrawRectangle( this.Properties.Brush, this.Properties.Pen, this.Properties.Rectangle );
            dc.Pop();
        }

        private PropertiesOfVisuals.PropertiesOfRectangle fProperties = null;
        new public PropertiesOfVisuals.PropertiesOfRectangle Properties
        {
            get { return ( fProperties ); }
            set
            {
                fProperties = value;
                // Forwarding to the base chain keeps every typed level on the same object and lets
                // DisplayOnlyVisual subscribe to its changes.
                base.Properties = fProperties;
            }
        }
    }
}
