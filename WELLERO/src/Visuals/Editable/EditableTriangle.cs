//
// The triangle editable visual
//

using System;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;         // Cursors for WPF 4
using System.Windows.Input;            // Cursors for WPF 3.5
using System.IO;

using WELLERO.PropertiesOfVisuals;

using WELLERO.Visuals.Transformable;

using WELLERO.Helpers;


namespace WELLERO.Visuals.Editable
{
  //
  // Encapsulates a triangle visual.
  //
  public class EditableTriangle : EditableVisual
  {
    //
    // Constructors
    //
    public EditableTriangle(Pen pen, Brush brush, Point point1, Point point2, Point point3)
      : this(pen, brush, point1, point2, point3, null, null, true)
    { }

    /// <summary>
    /// Builds the triangle from three corner points, which become handles 1, 2 and 3.
    /// </summary>
    public EditableTriangle(Pen pen, Brush brush, Point point1, Point point2, Point point3, string shapeName, string groupName, Boolean visible)
    {

      // Assigning through the property also sets the base TransformableVisual.
      TransformableTriangle = new TransformableTriangle(pen, brush, point1, point2, point3, shapeName, groupName, visible);

      // Called only after the wrapped triangle exists, because Properties reads through it.
      Properties.Unfreeze();
    }

    public override void Draw(DrawingContext dc)
    {
      if (dc == null)
      {
        throw new ArgumentNullException("dc");
      }

      // A hidden triangle draws nothing, and base.Draw is skipped as well.
      if(!Properties.Visible) return;

      ///
      /// update the guidelines
      ///
      UpdateGuidelines();

      TransformableTriangle.Draw(dc);

      // base.Draw runs after the triangle is painted, so anything it adds lies on top.
      base.Draw(dc);
    }

    #region Properties

    /// <summary>
    /// Three handles, one per corner, or none when hidden.
    /// </summary>
    public override int HandleCount { get { return Properties.Visible ? 3 : 0; } }

    #endregion Properties

    #region Methods

    public override bool Contains(Point point)
    {
      if (!Properties.Visible) return false;

      // A hit is a point inside the triangle or within a LineHitTestWidth-wide stroke around its
      // edges.
      return  TransformableTriangle.PathGeometry.FillContains(point) ||
              TransformableTriangle.PathGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
    }  
    
    public override Point GetHandle(int handleNumber)
		{
			// Out-of-range numbers are clamped: 0 gives Point1 and 5 gives Point3.
			if (handleNumber < 1) handleNumber = 1;
			if (handleNumber > 3) handleNumber = 3;

			switch (handleNumber)
			{
				case 1:
					return Properties.Point1;
				case 2:
					return Properties.Point2;
				case 3:
					return Properties.Point3;
			}

			throw new ArgumentException("EditableTriangle.GetHandle: invalid handleNumber!");
		}

		/// <summary>
		/// Returns a handle number 1 to 3 when the point is on a handle of a selected triangle, 0
		/// when it is on the body, and -1 on a miss. Handles are checked first.
		/// </summary>
		public override int MakeHitTest(Point point)
		{
      if (!Properties.Visible) return -1;

      if (IsSelected)
			{
				for (int i = 1; i <= HandleCount; i++)
				{
					if (GetHandleRectangle(i).Contains(point)) return i;
				}
			}

			if (Contains(point)) return 0;

			return -1;
		}

    public override bool IntersectsWith(Rect rectangle)
    {
      if (!Properties.Visible) return false;

      // The rectangle is converted to a geometry so it can be intersected with the triangle's
      // path.
      RectangleGeometry rg = new RectangleGeometry(rectangle);

      PathGeometry pg3 = Geometry.Combine(rg, TransformableTriangle.PathGeometry,
                                          GeometryCombineMode.Intersect, null);

      // A non-empty intersection means the rectangle overlaps the triangle's area.
      return !pg3.IsEmpty();

    }

    /// <summary>
    /// A single static cursor is shared by all triangles and loaded once from resource bytes.
    /// </summary>
    private static readonly Cursor iCursor = new Cursor(new MemoryStream(WELLERO.Properties.Resources.PolyHandle));
    public override Cursor GetHandleCursor(int handleNumber)
    {
      if (!Properties.Visible) return HelperFunctions.DefaultCursor;

      return iCursor;
    }

    public override void MoveHandleTo(Point point, int handleNumber)
		{

			// note the 0 offset
			if (handleNumber == 1)
			{
				// Handle 1 is the figure's start point, which belongs to no segment.
				TransformableTriangle.PathGeometry.Figures[0].StartPoint = point;
			}
			else
			{
				// Handle 2 maps to Segments[0] and handle 3 maps to Segments[1]. The cast requires
				// line segments.
				LineSegment segment = (LineSegment)((TransformableTriangle.PathGeometry.Figures[0]).Segments[handleNumber - 2]);

				segment.Point = point;
			}

      // Copies the edited geometry back into Properties, so GetHandle returns the moved corner.
      Properties.UpdatePoints(TransformableTriangle.PathGeometry);

			// Force an update/redraw
			RefreshDrawing(false);
		}
    #endregion Methods

    /// <summary>
    /// The setter keeps the typed field and the base TransformableVisual pointing to the same
    /// object.
    /// </summary>
    protected TransformableTriangle TransformableTriangle
    {
      get { return fTransformableTriangle; }
      set
      {
        fTransformableTriangle = value;
        TransformableVisual = fTransformableTriangle;
      }
    }

    /// <summary>
    /// Properties is read through the wrapped triangle.
    /// </summary>
    public PropertiesOfTriangle Properties { get { return TransformableTriangle.Properties; } }

    private TransformableTriangle fTransformableTriangle; // hide the base class's property with the same name
  } 
}
