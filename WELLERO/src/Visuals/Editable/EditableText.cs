//
// Encapsulates a text visual.
//


using System;

using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;  // for DPI

using WELLERO.PropertiesOfVisuals;

using WELLERO.Visuals.Transformable;


namespace WELLERO.Visuals.Editable
{
  /// <summary>
  /// A text visual placed inside a bounding rectangle, with font settings passed straight to the
  /// wrapped TransformableText.
  /// </summary>
  public class EditableText : EditableRectangleBase
  {
    //
    // Constructors
    //
    public EditableText(Pen pen, double left, double top, double right, double bottom,
                       string text, double textFontSize, string textFontFamilyName, FontStyle textFontStyle,
                       FontWeight textFontWeight, FontStretch textFontStretch)
      : this(pen, left, top, right, bottom, text, textFontSize, textFontFamilyName, textFontStyle, textFontWeight, textFontStretch, null, null, true)
    { }

    public EditableText(Pen pen, double left, double top, double right, double bottom,
                       string text, double textFontSize, string textFontFamilyName, FontStyle textFontStyle,
                       FontWeight textFontWeight, FontStretch textFontStretch, string shapeName, string groupName, Boolean visible)
    {
      // Assigning through the property also registers the text as the base
      // TransformableRectangleBase.
      TransformableText = new TransformableText(pen, left, top, right, bottom, text, textFontSize, textFontFamilyName, textFontStyle, textFontWeight, textFontStretch, shapeName, groupName, visible);

      // Called after the wrapped text exists, because Properties reads through it.
      Properties.Unfreeze();
    }

    public override void Draw(DrawingContext dc)
    {
      if (dc == null)
      {
        throw new ArgumentNullException("dc");
      }

      // Hidden text draws nothing: no text, no outline and no handles.
      if(!Properties.Visible) return;

      ///
      /// update the guidelines
      ///
      UpdateGuidelines();

      // The text is drawn first, so the selection outline and handles appear over it.
      TransformableText.Draw(dc);

      /// draw a rectangle around the area of interest if selected
      ///
      if (IsSelected)
      {
        // When selected, the bounding rectangle is outlined with the visual's own pen and no fill,
        // which shows the area that can be edited.
        dc.DrawRectangle(null, Properties.Pen, Properties.Rectangle);
      }

      /// now that the background is drawn, draw the handles if selected
      ///
      base.Draw(dc);
    }

    /// <summary>
    /// The setter keeps the typed field and the base TransformableRectangleBase in sync.
    /// </summary>
    protected TransformableText TransformableText
    {
      get { return fTransformableText; }
      set
      {
        fTransformableText = value;
        TransformableRectangleBase = fTransformableText;
      }
    }

    /// <summary>
    /// Properties is read through the wrapped text.
    /// </summary>
    public PropertiesOfText Properties { get { return TransformableText.Properties; } }

    private TransformableText fTransformableText; // hide the base class's property with the same name
  }
}
