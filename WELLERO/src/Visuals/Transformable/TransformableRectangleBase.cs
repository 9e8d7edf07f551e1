//
// Transformable rectangle base visual
//

using System.Windows;
using System.Windows.Media;

using WELLERO.PropertiesOfVisuals;

using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.Visuals.Transformable
{
  /// <summary>
  /// Gives rectangle-shaped visuals translation and scaling by editing their four edge values, then
  /// redrawing.
  /// </summary>
  public abstract class TransformableRectangleBase : TransformableVisual
  {
    public override void Translate(double dx, double dy)
    {
      // All four edges shift by the same amount, so the size stays the same: Left 10 and Right 50
      // with dx 5 become 15 and 55.
      Properties.Left += dx;
      Properties.Top += dy;
      Properties.Right += dx;
      Properties.Bottom += dy;

      // Redraws so the moved position shows.
      RefreshDrawing(false); 
    }

    public override void Scale(double sx, double sy, double originX, double originY)
    {
      var ST = new ScaleTransform(sx, sy, originX, originY);

      // Each edge is mapped as (value - origin) * scale + origin. For example, Left 10 with origin
      // 0 and sx 2 becomes 20, while Left 10 with origin 10 stays at 10.
      double l = (Properties.Left - originX) * sx + originX;
      double t = (Properties.Top - originY) * sy + originY;

      double r = (Properties.Right - originX) * sx + originX;
      double b = (Properties.Bottom - originY) * sy + originY;

      // All four new values are computed from the old edges before any of them is written, so the
      // order of these assignments does not affect the result.
      Properties.Top = t;
      Properties.Left = l;
      Properties.Bottom = b;
      Properties.Right = r;

      // Pen thickness is scaled by sx alone; sy does not affect it.
      Properties.ScalePenThickness(sx);

      RefreshDrawing(false);
    }

    /// <summary>
    /// The setter keeps this field and the base DisplayOnlyVisual pointing to the same object.
    /// </summary>
    protected DisplayOnlyRectangleBase DisplayOnlyRectangleBase
    {
      get { return fDisplayOnlyRectangleBase; }
      set
      {
        fDisplayOnlyRectangleBase = value;
        DisplayOnlyVisual = fDisplayOnlyRectangleBase;
      }
    }

    /// <summary>
    /// Properties is read through the display-only rectangle, so a subclass must assign
    /// DisplayOnlyRectangleBase before Translate or Scale is called.
    /// </summary>
    public PropertiesOfRectangleBase Properties { get { return DisplayOnlyRectangleBase.Properties; } }

    private DisplayOnlyRectangleBase fDisplayOnlyRectangleBase; // hide the base class's property with the same name
  } 
}
