//
// The line editable visual
//
using System;

using System.Windows;        // for Rect, Cursors
using System.Windows.Media;
using System.Windows.Input;  // for Cursors
using System.Windows.Controls;  // for WPF 4 Cursors

using WELLERO.PropertiesOfVisuals;

using WELLERO.Visuals.Transformable;

using WELLERO.Helpers;


namespace WELLERO.Visuals.Editable
{
  //
  // Encapsulates an line visual.
  //
  public class EditableLine : EditableVisual
  {
    //
    // Constructors
    //
    public EditableLine(Pen pen, Point startPoint, Point endPoint)
      : this(pen, startPoint, endPoint, null, null, true)
    { }

    /// <summary>
    /// Creates the wrapped line first, because Properties reads through it.
    /// </summary>
    public EditableLine(Pen pen, Point startPoint, Point endPoint, string shapeName, string groupName, Boolean visible)
    {
      // Assigning through the property also sets the base TransformableVisual to the same object.
      TransformableLine = new TransformableLine(pen, startPoint, endPoint, shapeName, groupName, visible);

      Properties.Unfreeze();
    }

    public override void Draw(DrawingContext dc)
    {
      if (dc == null)
      {
        throw new ArgumentNullException("dc");
      }

      // A hidden line draws nothing, and base.Draw is skipped as well.
      if(!Properties.Visible) return;

      ///
      /// update the guidelines
      ///
      UpdateGuidelines();

      TransformableLine.Draw(dc);

      // base.Draw runs after the line is painted, so anything it draws sits on top.
      base.Draw(dc);

    }

    #region Properties

    /// <summary>
    /// A line has two handles, its two end points, or none when it is hidden.
    /// </summary>
    public override int HandleCount { get { return Properties.Visible ? 2 : 0; } }

    #endregion Properties

    #region Methods

    public override bool Contains(Point point)
		{
      if (!Properties.Visible) return false;

      // A line has no fill, so only the stroke is tested.
      var lineGeometry = new LineGeometry(Properties.StartPoint, Properties.EndPoint);
      // The stroke is tested at LineHitTestWidth rather than at the real pen width, so a hairline
      // can still be clicked.
      return lineGeometry.StrokeContains(new Pen(Brushes.Black, LineHitTestWidth), point);
    }

    public override Point GetHandle(int handleNumber)
		{
			// Any number other than 1, including 0 or 5, returns the end point.
			if (handleNumber == 1) return Properties.StartPoint;
			return Properties.EndPoint;
		}

		/// <summary>
		/// Returns 1 or 2 when the point is on a handle of a selected line, 0 when it is on the
		/// line itself, and -1 on a miss. Handles are checked first.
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
      // A hidden line never intersects anything.
      if (!Properties.Visible) return false;

      /// create a rectangle geometry object.
      RectangleGeometry rectangleGeometry = new RectangleGeometry(rectangle);

      /// create a line geometry
      LineGeometry lineGeometry = new LineGeometry(Properties.StartPoint, Properties.EndPoint);

      /// create an OUTLINE of the line geometry with thickness to facilitate a line hit test
      PathGeometry pg1 = lineGeometry.GetWidenedPathGeometry(new Pen(Brushes.Black, LineHitTestWidth));

      /// intersect the rectangle with the outline; check for an empty result  
      PathGeometry pg3 = Geometry.Combine(rectangleGeometry, pg1,
                                          GeometryCombineMode.Intersect, null);
      // Because the outline is widened, a line that passes outside the rectangle but within half
      // of LineHitTestWidth of its edge still counts as intersecting.
      return !pg3.IsEmpty();
    }

    public override Cursor GetHandleCursor(int handleNumber)
    {
      if (!Properties.Visible) return HelperFunctions.DefaultCursor;

      // Both end-point handles use the move-in-all-directions cursor.
      switch (handleNumber)
      {
        case 1:
        case 2:
          return Cursors.SizeAll;
        default:
          return HelperFunctions.DefaultCursor;
      }
    }

    public override void MoveHandleTo(Point point, int handleNumber)
		{
			// Any handle number other than 1 moves the end point. The line edits its properties
			// directly, not a path geometry.
			if (handleNumber == 1) Properties.StartPoint = point;
			else Properties.EndPoint = point;

			// Redraws the line so the moved end point shows.
			RefreshDrawing(false);
		}
    #endregion Methods

    /// <summary>
    /// The setter keeps the typed field and the base TransformableVisual in sync.
    /// </summary>
    protected TransformableLine TransformableLine
    {
      get { return fTransformableLine; }
      set
      {
        fTransformableLine = value;
        TransformableVisual = fTransformableLine;
      }
    }

    /// <summary>
    /// Properties is read through the wrapped line, so it is valid only after construction.
    /// </summary>
    public PropertiesOfLine Properties { get { return TransformableLine.Properties; } }

    private TransformableLine fTransformableLine; // hide the base class's property with the same name
  }
}
