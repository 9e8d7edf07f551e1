//
// The bezier visual
//
using System;

using System.Windows;
using System.Windows.Media;
using System.Windows.Input;    // for Cursors
using System.IO;

using WELLERO.PropertiesOfVisuals;

using WELLERO.Visuals.Transformable;

using WELLERO.Helpers;


namespace WELLERO.Visuals.Editable
{
  //
  // Encapsulates a bezier visual.
  //
  public class EditableBezier : EditableVisual
  {
    //
    // Constructors
    //
    public EditableBezier(Pen pen, Brush brush, Point startPoint, Point endPoint, Point startControlPoint, Point endControlPoint)
      : this(pen, brush, startPoint, endPoint, startControlPoint, endControlPoint, null, null, true)
    { }

    /// <summary>
    /// Creates the wrapped TransformableBezier first, because the Properties getter reads through
    /// it and would fail before it is set.
    /// </summary>
    public EditableBezier(Pen pen, Brush brush, Point startPoint, Point endPoint, Point startControlPoint, Point endControlPoint, string shapeName, string groupName, Boolean visible)
    {
      // Assigning through the TransformableBezier property also stores the same object as the base
      // TransformableVisual, so base-class code and this class work on one shared visual.
      TransformableBezier = new TransformableBezier(pen, brush, startPoint, endPoint, startControlPoint, endControlPoint, shapeName, groupName, visible);


      // Called only after the wrapped bezier exists, since Properties is read from it.
      Properties.Unfreeze();
    }

    public override void Draw(DrawingContext dc)
    {
      if (dc == null)
      {
        throw new ArgumentNullException("dc");
      }

      // A hidden bezier draws nothing at all, neither the curve nor its handles.
      if(!Properties.Visible) return;

      ///
      /// update the guidelines
      ///
      UpdateGuidelines();

      // The curve is drawn before the handle decorations so that the dashed lines and handles
      // appear on top of it.
      TransformableBezier.Draw(dc);

      /// draw the control handles if selected
      ///
      if (IsSelected)
      {
        // A new grey dashed pen, 4 units wide, is built on every draw of a selected bezier.
        var handleConnectingLinesPen = new Pen(Brushes.Gray, 4)
        {
          DashStyle = DashStyles.Dash
        };

        // Each dashed line joins an end point to its own control point: handle 1 to handle 3, and
        // handle 2 to handle 4.
        dc.DrawLine(handleConnectingLinesPen, Properties.StartPoint, Properties.StartControlPoint);
        dc.DrawLine(handleConnectingLinesPen, Properties.EndPoint, Properties.EndControlPoint);

        // Handles 1 and 2, the end points, are drawn as tracker squares, while handles 3 and 4,
        // the control points, are drawn as red circles, in the same numbering that GetHandle uses.
        DrawTrackerRectangle(dc, GetHandleRectangle(1));
        DrawTrackerRectangle(dc, GetHandleRectangle(2));

        DrawRedCircleTrackerRectangle(dc, GetHandleRectangle(3));
        DrawRedCircleTrackerRectangle(dc, GetHandleRectangle(4));

        DrawCenterMark(dc);

      } /// end of drawing the control handles
    		
    }

    #region Properties

    /// <summary>
    /// Returns zero when hidden, so the handle loop in MakeHitTest runs no iterations.
    /// </summary>
    public override int HandleCount { get { return Properties.Visible ? 4 : 0; } }

    #endregion Properties

    #region Methods

    /// <summary>
    /// A point hits the bezier if it lies in the filled area or within a stroke of width
    /// LineHitTestWidth, so a thin curve can still be picked.
    /// </summary>
    public override bool Contains(Point point)
    {
      if (!Properties.Visible) return false;

      return TransformableBezier.PathGeometry.FillContains(point) ||
             TransformableBezier.PathGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
    }

    public override Point GetHandle(int handleNumber)
		{
			// Out-of-range numbers are clamped rather than rejected: 0 gives the start point and 7
			// gives the end control point.
			if (handleNumber < 1) handleNumber = 1;
			if (handleNumber > 4) handleNumber = 4;

			switch (handleNumber)
			{
				case 1:
					return Properties.StartPoint;
				case 2:
					return Properties.EndPoint;
				case 3:
					return Properties.StartControlPoint;
				case 4:
					return Properties.EndControlPoint;
			}

			throw new ArgumentException("EditableBezier.GetHandle: invalid handleNumber!");
		}

    /// <summary>
    /// Returns a handle number (1 to 4) when the point is on a handle of a selected bezier, 0 when
    /// it is on the body, and -1 on a miss. Handles are tested first, so a handle that overlaps the
    /// curve wins.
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

      // The test rectangle is turned into a geometry so it can be intersected with the bezier's
      // path geometry.
      RectangleGeometry rg = new RectangleGeometry(rectangle);

      PathGeometry pg3 = Geometry.Combine(rg, TransformableBezier.PathGeometry,
                                          GeometryCombineMode.Intersect, null);

      // A non-empty intersection means the rectangle overlaps the curve's area at least in part.
      return !pg3.IsEmpty();

    }

    /// <summary>
    /// A single static cursor is shared by all beziers and is loaded once from the resource bytes.
    /// </summary>
    private static readonly Cursor iCursor = new Cursor(new MemoryStream(WELLERO.Properties.Resources.PolyHandle));
    public override Cursor GetHandleCursor(int handleNumber)
    {
			if (!Properties.Visible) return HelperFunctions.DefaultCursor;

			return iCursor;
    }

    public override void MoveHandleTo(Point point, int handleNumber)
		{
			// set variables for better readbility
			BezierSegment bz = (BezierSegment)((TransformableBezier.PathGeometry.Figures[0]).Segments[0]);

			// Handle mapping onto the first segment: 1 is the figure's StartPoint, 2 is Point3, 3
			// is Point1 and 4 is Point2. Any other number changes nothing, but the properties are
			// still synced and the visual is still redrawn.
			switch (handleNumber)
			{
				case 1: // start point.
					TransformableBezier.PathGeometry.Figures[0].StartPoint = point;
					break;
				case 2: // end point.
					bz.Point3 = point;
					break;
				case 3: // start handle.
					bz.Point1 = point;
					break;
				case 4: // end handle.
					bz.Point2 = point;
					break;
			}

      // Copies the edited geometry back into Properties, so GetHandle and the dashed lines in Draw
      // read the new positions.
      Properties.UpdatePoints(TransformableBezier.PathGeometry);

			// Force an update/redraw
			RefreshDrawing(false);
		}

    #endregion Methods

    /// <summary>
    /// The setter keeps the typed field and the base TransformableVisual pointing to the same
    /// object.
    /// </summary>
    protected TransformableBezier TransformableBezier
    {
      get { return fTransformableBezier; }
      set
      {
        fTransformableBezier = value;
        TransformableVisual = fTransformableBezier;
      }
    }

    /// <summary>
    /// Properties is read through the wrapped bezier, so it is valid only once the constructor has
    /// assigned TransformableBezier.
    /// </summary>
    public PropertiesOfBezier Properties { get { return TransformableBezier.Properties; } }

    private TransformableBezier fTransformableBezier; // hide the base class's property with the same name
  }
}
