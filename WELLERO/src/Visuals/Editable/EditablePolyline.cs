//
// The polyline visual
//
using System;

using System.Windows;
using System.Windows.Media;
using System.Windows.Input;            // Cursors for WPF 3.5
using System.Windows.Controls;         // Cursors for WPF 4

using System.IO;

using WELLERO.PropertiesOfVisuals;

using WELLERO.Visuals.Transformable;

using WELLERO.Helpers;


namespace WELLERO.Visuals.Editable
{
  //
  // Encapsulates a polyline visual.
  //
  public class EditablePolyline : EditableVisual
  {
    //
    // Constructors
    //
    public EditablePolyline(Pen pen, Brush brush, Point[] points, bool isClosed)
      : this(pen, brush, points, isClosed, null, null, true)
    { }

    /// <summary>
    /// Creates the wrapped polyline first, because Properties reads through it.
    /// </summary>
    public EditablePolyline(Pen pen, Brush brush, Point[] points, bool isClosed, string shapeName, string groupName, Boolean visible)
    {
      // Assigning through the property also sets the base TransformableVisual.
      TransformablePolyline = new TransformablePolyline(pen, brush, points, isClosed, shapeName, groupName, visible);

      Properties.Unfreeze();
    }

    public override void Draw(DrawingContext dc)
    {
      if (dc == null)
      {
        throw new ArgumentNullException("dc");
      }

      // A hidden polyline draws nothing, and base.Draw is skipped as well.
      if(!Properties.Visible) return;

      ///
      /// update the guidelines
      ///
      UpdateGuidelines();

      TransformablePolyline.Draw(dc);

      base.Draw(dc);
    }

    #region Properties

    /// <summary>
    /// There is one handle for the figure's start point plus one per segment, so 3 segments give 4
    /// handles. The count grows as AddPoint appends segments.
    /// </summary>
    public override int HandleCount { get { return Properties.Visible ? TransformablePolyline.PathGeometry.Figures[0].Segments.Count + 1 : 0; } }

    #endregion Properties

    #region Methods

    public override bool Contains(Point point)
    {
      if (!Properties.Visible) return false;

      // A hit is a point in the filled area or within a LineHitTestWidth-wide stroke.
      return TransformablePolyline.PathGeometry.FillContains(point) ||
						 TransformablePolyline.PathGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
    }

    public override Point GetHandle(int handleNumber)
		{
			// The handle number is clamped into the range 1 to Points.Length, so 0 gives the first
			// point and a number past the end gives the last point.
			if (handleNumber < 1) handleNumber = 1;
			if (handleNumber > Properties.Points.Length) handleNumber = Properties.Points.Length;
      // Handle numbers are 1-based while the array is 0-based, hence the minus one.
      return Properties.Points[handleNumber - 1];
		}

		/// <summary>
		/// Returns a handle number when the point is on a handle of a selected polyline, 0 when it
		/// is on the body, and -1 on a miss. Handles are checked first.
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

      RectangleGeometry rg = new RectangleGeometry(rectangle);

      // Intersects the rectangle with the polyline's path geometry; a non-empty result means they
      // overlap.
      PathGeometry pg3 = Geometry.Combine(rg, TransformablePolyline.PathGeometry,
                                          GeometryCombineMode.Intersect, null);

      return !pg3.IsEmpty();
    }

    /// <summary>
    /// A single static cursor is shared by every polyline and loaded once from resource bytes.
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
				// Handle 1 is the figure's start point, which is not part of any segment.
				TransformablePolyline.PathGeometry.Figures[0].StartPoint = point;
			}
			else
			{
				// Handle n maps to segment n-2: handle 2 is Segments[0] and handle 4 is
				// Segments[2]. The cast requires that the segment be a LineSegment.
				LineSegment segment = (LineSegment)((TransformablePolyline.PathGeometry.Figures[0]).Segments[handleNumber-2]);

				segment.Point = point;
			}

      // Syncs Properties.Points with the edited geometry, so GetHandle returns the moved point.
      Properties.UpdatePoints(TransformablePolyline.PathGeometry);

			// Force an update/redraw
			RefreshDrawing(false);
		}

		/// <summary>
		/// Appends a new vertex as a line segment at the end of the first figure, which adds one
		/// handle.
		/// </summary>
		public void AddPoint(Point point)
		{
			LineSegment pathPoint = new LineSegment(point, true);
			pathPoint.IsSmoothJoin = true;
			TransformablePolyline.PathGeometry.Figures[0].Segments.Add(pathPoint);

      // Syncs Properties with the geometry. No redraw is triggered here, unlike in MoveHandleTo.
      Properties.UpdatePoints(TransformablePolyline.PathGeometry);
		}

    #endregion Methods

    /// <summary>
    /// The setter keeps the typed field and the base TransformableVisual pointing to the same
    /// object.
    /// </summary>
    protected TransformablePolyline TransformablePolyline
    {
      get { return fTransformablePolyline; }
      set
      {
        fTransformablePolyline = value;
        TransformableVisual = fTransformablePolyline;
      }
    }

    /// <summary>
    /// Properties is read through the wrapped polyline.
    /// </summary>
    public PropertiesOfPolyline Properties { get { return TransformablePolyline.Properties; } }

    private TransformablePolyline fTransformablePolyline; // hide the base class's property with the same name
  }
}
