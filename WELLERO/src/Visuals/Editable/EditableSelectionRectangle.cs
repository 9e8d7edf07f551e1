//
// The selection rectangle editable visual
//

using System;

using System.Windows.Media;
using System.Windows.Input;      // Cursors

using WELLERO.PropertiesOfVisuals;

using WELLERO.Visuals.Transformable;

using WELLERO.Helpers;

namespace WELLERO.Visuals.Editable
{
  /// <summary>
  /// A rectangle visual built from coordinates only, with no pen or brush arguments. It relies on
  /// EditableRectangleBase for everything except drawing.
  /// </summary>
  public class EditableSelectionRectangle : EditableRectangleBase
  {
    //
    // Constructors
    //
    public EditableSelectionRectangle(double left, double top, double right, double bottom)
      : this(left, top, right, bottom, null, null, true)
    { }

    /// <summary>
    /// Creates the wrapped selection rectangle first, because Properties reads through it.
    /// </summary>
    public EditableSelectionRectangle(double left, double top, double right, double bottom, string shapeName, string groupName, Boolean visible)
    {
      // Assigning through the property also sets the base TransformableRectangleBase.
      TransformableSelectionRectangle = new TransformableSelectionRectangle(left, top, right, bottom, shapeName, groupName, visible);

      Properties.Unfreeze();
    }

    public override void Draw(DrawingContext dc)
    {
      if (dc == null)
      {
        throw new ArgumentNullException("dc");
      }

      // A hidden selection rectangle draws nothing.
      if(!Properties.Visible) return;

      ///
      /// update the guidelines
      ///
      UpdateGuidelines();

      // Unlike the other rectangle visuals, Draw does not call base.Draw, so no handles are
      // painted even when the rectangle is selected.
      TransformableSelectionRectangle.Draw(dc);
    }

    /// <summary>
    /// The setter keeps the typed field and the base TransformableRectangleBase pointing to the
    /// same object.
    /// </summary>
    protected TransformableSelectionRectangle TransformableSelectionRectangle
    {
      get { return fTransformableSelectionRectangle; }
      set
      {
        fTransformableSelectionRectangle = value;
        TransformableRectangleBase = fTransformableSelectionRectangle;
      }
    }

    /// <summary>
    /// Properties is read through the wrapped selection rectangle, so it is valid only after
    /// construction.
    /// </summary>
    public PropertiesOfSelectionRectangle Properties { get { return TransformableSelectionRectangle.Properties; } }
    
    private TransformableSelectionRectangle fTransformableSelectionRectangle; // hide the base class's property with the same name
  }
}
