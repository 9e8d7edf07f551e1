/*
 * Base for rectangle-shaped display-only visuals. It takes their bounds and pixel-snapping
 * guidelines from a PropertiesOfRectangleBase, and its typed Properties setter also feeds the base
 * class so that all levels share one object.
 */
using System.Windows;
using System.Windows.Media;

namespace WELLERO.Visuals.DisplayOnly
{
  public abstract class DisplayOnlyRectangleBase : DisplayOnlyVisual
  {
    public override Rect BoundingRect
    {
      get
      {
        // This is the bounds before any transform, and ActualBoundingRect in the base class
        // applies the transform.
        return (this.Properties.BoundingRect );
      }
    }
    public override DoubleCollection CalcXSnappingGuidelines()
    {
      Rect rect = this.Properties.ActualRectangle;
      double penThickness = this.Properties.ActualPenThickness / 2.00;
      // Guidelines sit half a pen thickness on either side of each edge, so Left 10, Right 50 and
      // pen 2 give 9, 49, 11, 51.
      DoubleCollection newXSnappingGuidelines = new DoubleCollection { rect.Left - penThickness, rect.Right - penThickness, rect.Left + penThickness, rect.Right + penThickness };
      return ( newXSnappingGuidelines );
    }
    public override DoubleCollection CalcYSnappingGuidelines()
    {
      Rect rect = this.Properties.ActualRectangle;
      double penThickness = this.Properties.ActualPenThickness / 2.00;
      // The same half-pen offsets apply to the top and bottom edges, in the same order as the X
      // list.
      DoubleCollection newYSnappingLine = new DoubleCollection { rect.Top - penThickness, rect.Bottom - penThickness, rect.Top + penThickness, rect.Bottom + penThickness };
      return ( newYSnappingLine );
    }

    private PropertiesOfVisuals.PropertiesOfRectangleBase fProperties = null;
    new public PropertiesOfVisuals.PropertiesOfRectangleBase Properties
    {
      get { return ( fProperties ); }
      set
      {
        fProperties = value;
        base.Properties = fProperties;
      }
    }
  }
}
