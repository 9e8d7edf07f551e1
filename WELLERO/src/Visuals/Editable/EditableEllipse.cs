//
// The ellipse editable visual
//

using System;

using System.Windows;  // for 'Rect'
using System.Windows.Media;

using WELLERO.PropertiesOfVisuals;

using WELLERO.Visuals.Transformable;


namespace WELLERO.Visuals.Editable
{
  //
  // Encapsulates an ellipse visual.
  //
  public class EditableEllipse : EditableRectangleBase
  {
    //
    // Constructors
    //
    public EditableEllipse(Pen pen, Brush brush, double left, double top, double right, double bottom)
      : this(pen, brush, left, top, right, bottom, null, null, true)
    { }

    /// <summary>
    /// Creates the wrapped ellipse first, because Properties reads through it.
    /// </summary>
    public EditableEllipse(Pen pen, Brush brush, double left, double top, double right, double bottom, string shapeName, string groupName, Boolean visible)
    {
      // Assigning through the property also registers the ellipse as the base
      // TransformableRectangleBase.
      TransformableEllipse = new TransformableEllipse(pen, brush, left, top, right, bottom, shapeName, groupName, visible);

      Properties.Unfreeze();
    }

    public override void Draw(DrawingContext dc)
    {
      if (dc == null)
      {
        throw new ArgumentNullException("dc");
      }

      // A hidden ellipse draws nothing, and base.Draw is skipped as well.
      if(!Properties.Visible) return;

      ///
      /// update the guidelines
      ///
      UpdateGuidelines();

      TransformableEllipse.Draw(dc);

      // base.Draw runs after the ellipse is painted, so anything it draws lies on top of the
      // shape.
      base.Draw(dc);
    }

    public override bool Contains(Point point)
    {
      if (!Properties.Visible) return false;

      EllipseGeometry eg;

      // When the ellipse is selected, the whole bounding rectangle counts as a hit, including the
      // corners that lie outside the ellipse.
      if (IsSelected)
      {
        return Properties.Rectangle.Contains(point);
      }
      
      // else

      eg = new EllipseGeometry(Properties.Rectangle);
      // When not selected, the point must lie in the ellipse fill or within a stroke as wide as
      // the actual pen, not LineHitTestWidth.
      return eg.FillContains(point) ||
             eg.StrokeContains(new Pen(Brushes.Black, Properties.ActualPenThickness), point);
    }

    public override bool IntersectsWith(Rect rectangle)
    {
      if (!Properties.Visible) return false;

      RectangleGeometry rg = new RectangleGeometry(rectangle);
      // The ellipse geometry is rebuilt from the current bounding rectangle for every test, and no
      // stroke width is added to it.
      EllipseGeometry eg = new EllipseGeometry(Properties.Rectangle);

      PathGeometry pg3 = Geometry.Combine(rg, eg,
                                          GeometryCombineMode.Intersect, null);

      // A non-empty result means the rectangle overlaps the ellipse's filled area.
      return !pg3.IsEmpty();

    }

    protected TransformableEllipse TransformableEllipse
    {
      get { return fTransformableEllipse; }
      set
      {
        fTransformableEllipse = value;
        TransformableRectangleBase = fTransformableEllipse;
      }
    }

    public PropertiesOfEllipse Properties { get { return TransformableEllipse.Properties; } }
    
    private TransformableEllipse fTransformableEllipse; // hide the base class's property with the same name
  }
}
