//
// encapsulates a classic rounded rectangle visual
//


using System;

using System.Windows.Media;

using WELLERO.PropertiesOfVisuals;

using WELLERO.Visuals.DisplayOnly;


namespace WELLERO.Visuals.Transformable
{
  /// <summary>
  /// A rounded rectangle that can be moved and scaled. Drawing is delegated to a wrapped
  /// DisplayOnlyRectangle, and translation and scaling come from TransformableRectangleBase.
  /// </summary>
  public class TransformableRectangle : TransformableRectangleBase
  {
    //
    // Constructors
    //
    public TransformableRectangle(Pen pen, Brush brush, double left, double top, double right, double bottom, double radiusX, double radiusY)
      : this(pen, brush, left, top, right, bottom, radiusX, radiusY, null, null, true)
    { }

    public TransformableRectangle(Pen pen, Brush brush, double left, double top, double right, double bottom, double radiusX, double radiusY, string shapeName, string groupName, Boolean visible)
    {
      // Assigning through the property also sets the base DisplayOnlyRectangleBase, which the
      // inherited Translate and Scale work on.
      DisplayOnlyRectangle = new DisplayOnlyRectangle(pen, brush, left, top, right, bottom, radiusX, radiusY, shapeName, groupName, visible);

      // Called after the display-only rectangle exists, because Properties reads through it.
      Properties.Unfreeze();
    }

    public override void Draw(DrawingContext dc)
    {
      if (dc == null)
      {
        throw new ArgumentNullException("dc");
      }

      // A hidden rectangle draws nothing.
      if(!Properties.Visible) return;

      ///
      /// update the guidelines
      ///
      UpdateGuidelines();

      // All painting is done by the wrapped display-only rectangle.
      DisplayOnlyRectangle.Draw(dc);
    }

    /// <summary>
    /// The setter keeps the typed field and the base DisplayOnlyRectangleBase in sync.
    /// </summary>
    protected DisplayOnlyRectangle DisplayOnlyRectangle
    {
      get { return fDisplayOnlyRectangle; }
      set
      {
        fDisplayOnlyRectangle = value;
        DisplayOnlyRectangleBase = fDisplayOnlyRectangle;
      }
    }

    /// <summary>
    /// Properties is read through the wrapped display-only rectangle.
    /// </summary>
    public PropertiesOfRectangle Properties { get { return DisplayOnlyRectangle.Properties; } }
    
    private DisplayOnlyRectangle fDisplayOnlyRectangle; // hide the base class's property with the same name
  } 
}
