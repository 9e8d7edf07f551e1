//
// The rectangle editable visual
//

using System;

using System.Windows;        // for Cursors
using System.Windows.Input;  // for Cursors
using System.Windows.Media;

using WELLERO.PropertiesOfVisuals;

using WELLERO.Visuals.Transformable;

using WELLERO.Helpers;


namespace WELLERO.Visuals.Editable
{
  //
  // Encapsulates a rounded rectangle visual.
  //
  public class EditableRectangle : EditableRectangleBase
  {
    //
    // Constructors
    //
    public EditableRectangle(Pen pen, Brush brush, double left, double top, double right, double bottom, double radiusX, double radiusY)
      : this(pen, brush, left, top, right, bottom, radiusX, radiusY, null, null, true)
    { }

    /// <summary>
    /// Creates the wrapped rectangle first, because Properties reads through it.
    /// </summary>
    public EditableRectangle(Pen pen, Brush brush, double left, double top, double right, double bottom, double radiusX, double radiusY, string shapeName, string groupName, Boolean visible)
    {
      // Assigning through the property also registers the rectangle as the base
      // TransformableRectangleBase.
      TransformableRectangle = new TransformableRectangle(pen, brush, left, top, right, bottom, radiusX, radiusY, shapeName, groupName, visible);

      Properties.Unfreeze();
    }

    public override void Draw(DrawingContext dc)
    {
      if (dc == null)
      {
        throw new ArgumentNullException("dc");
      }

      // A hidden rectangle draws neither itself nor its handles.
      if(!Properties.Visible) return;

      ///
      /// update the guidelines
      ///
      UpdateGuidelines();

      TransformableRectangle.Draw(dc);

      /// draw the handles if selected
      ///
      if (IsSelected)
      {
        // Handles 1 to 8 are the inherited resize handles, with positions taken from
        // base.GetHandle.
        for (int handleNumber = 1; handleNumber <= 8; handleNumber++)
        {
          DrawTrackerRectangle(dc, GetHandleRectangle(handleNumber));
        }

        // A grey dashed pen, 2 units wide, is used for the guide lines of the corner-radius
        // handles.
        var handleConnectingLinesPen = new Pen(Brushes.Gray, 2)
        {
          DashStyle = DashStyles.Dash
        };

        // Guide lines join radius handle 9 to handle 2, and radius handle 10 to handle 8.
        dc.DrawLine(handleConnectingLinesPen, GetHandle(9), GetHandle(2));
        dc.DrawLine(handleConnectingLinesPen, GetHandle(10), GetHandle(8));

        // The radius handles are drawn as red circles after the guide lines, so they stay visible
        // on top of them.
        DrawRedCircleTrackerRectangle(dc, GetHandleRectangle(9));
        DrawRedCircleTrackerRectangle(dc, GetHandleRectangle(10));

        DrawCenterMark(dc);

      } /// end of drawing the handles
    }

    #region Properties

    /// <summary>
    /// Ten handles: eight resize handles plus the two corner-radius handles, 9 and 10.
    /// </summary>
    public override int HandleCount { get { return Properties.Visible ? 10 : 0; } }

    #endregion Properties

		#region Methods

    public override Point GetHandle(int handleNumber)
		{
			// Every number up to 8, including 0 or negative values, is resolved by the base class.
			if (handleNumber <= 8) return base.GetHandle(handleNumber);

				// else

			double centerX = Properties.Rectangle.Left + Properties.Rectangle.Width / 2.0;
			double centerY = Properties.Rectangle.Top + Properties.Rectangle.Height / 2.0;

			// These defaults apply to any number above 10, which returns the top-left corner.
			double x = Properties.Left;
			double y = Properties.Top;

			switch (handleNumber)
			{
				case 9:
					x = centerX;
					// Handle 9 sits on the vertical centre line, RadiusY below the quarter-height
					// line. For example, with top 0 and height 100, centerY is 50 and the quarter
					// line is at 25; with RadiusY 10 the handle is at y = 35.
					y = Properties.RadiusY + (centerY - Properties.Rectangle.Height / 4.0);
					break;
				case 10:
					// Handle 10 sits on the horizontal centre line, RadiusX to the right of the
					// quarter-width line. For example, with left 0 and width 200 the quarter line
					// is at 50; with RadiusX 20 the handle is at x = 70.
					x = Properties.RadiusX + (centerX - Properties.Rectangle.Width / 4.0);
					y = centerY;
					break;
			}

			return new Point(x, y);
		}

    public override Cursor GetHandleCursor(int handleNumber)
    {
      if (!Properties.Visible) return HelperFunctions.DefaultCursor;

      // Cursors for handles 1 to 8 come from the base class.
      if(handleNumber <= 8)
      {
        return base.GetHandleCursor(handleNumber);
      }
      
      // else

      switch (handleNumber)
      {
        // Handle 9 changes only RadiusY, so it gets a vertical cursor; handle 10 changes only
        // RadiusX, so it gets a horizontal cursor.
        case 9:
          return Cursors.SizeNS;
        case 10:
          return Cursors.SizeWE;
        default:
          return HelperFunctions.DefaultCursor;
      }
    }

    public override void MoveHandleTo(Point point, int handleNumber)
		{

			// The centre is computed from the rectangle before any change, the same way GetHandle
			// computes it.
			double centerX = Properties.Rectangle.Left + Properties.Rectangle.Width / 2.0;
			double centerY = Properties.Rectangle.Top + Properties.Rectangle.Height / 2.0;

			switch (handleNumber)
			{
				case 9:
					// This is the inverse of GetHandle: a drag to y = 35 with the quarter line at
					// 25 gives RadiusY = 10. A point above the quarter line gives a negative
					// value, which is stored unchanged.
					Properties.RadiusY = point.Y - (centerY - Properties.Rectangle.Height / 4.0);
					break;
				case 10:
					// The same inverse applies along the horizontal centre line: x = 70 with the
					// quarter line at 50 gives RadiusX = 20.
					Properties.RadiusX = point.X - (centerX - Properties.Rectangle.Width / 4.0);
					break;
			}

			// The base call is made for every handle number, including 9 and 10, after any radius
			// change.
			base.MoveHandleTo(point, handleNumber);
		}
    #endregion Methods


    /// <summary>
    /// The setter keeps the typed field and the base TransformableRectangleBase in sync.
    /// </summary>
    protected TransformableRectangle TransformableRectangle
    {
      get { return fTransformableRectangle; }
      set
      {
        fTransformableRectangle = value;
        TransformableRectangleBase = fTransformableRectangle;
      }
    }

    /// <summary>
    /// Properties is read through the wrapped rectangle.
    /// </summary>
    public PropertiesOfRectangle Properties { get { return TransformableRectangle.Properties; } }


    private TransformableRectangle fTransformableRectangle; // hide the base class's property with the same name
  } 
}
