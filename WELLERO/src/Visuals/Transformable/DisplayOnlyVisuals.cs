using System;
using System.Windows;
using System.Windows.Media;
using WELLERO.PropertiesOfVisuals;

namespace WELLERO.Visuals.Transformable
{
	/// <summary>
	/// Transformable version of DisplayOnlyTriangle
	/// </summary>
	public class TransformableTriangle: TransformableVisual
	{

		/// <summary>
		/// Every Transformable wrapper holds its display shape in one field; geometry, properties
		/// and drawing all go through it, so the wrapper keeps no point data of its own.
		/// </summary>
		private DisplayOnly.DisplayOnlyTriangle	fDisplayOnlyTriangle;

		/// <summary>
		/// TransformableTriangle contructor (simple)
		/// </summary>
		public TransformableTriangle( Pen pen, Brush brush, Point point1, Point point2, Point point3 ) :
			this( pen, brush, point1, point2, point3, null, null, true )
		{
		}

		/// <summary>
		/// TransformableTriangle contructor
		/// </summary>
		public TransformableTriangle( Pen pen, Brush brush, Point point1, Point point2, Point point3, string shapeName, string groupName, bool visible )
		{
			// Assigning through the property, not the field, also hands the shape to the base
			// class as DisplayOnlyVisual; a direct field write would leave the base without it.
			DisplayOnlyTriangle = new DisplayOnly.DisplayOnlyTriangle( pen, brush, point1, point2, point3, shapeName, groupName, visible );
		}

		/// <summary>
		/// Overrides method declared in base class. It is done to give ability
		/// to abbot base class to do it's part of drawing before actual wirk of
		/// this class is done.
		/// </summary>
		public override void Draw( DrawingContext dc )
		{
			// parameter checkup
			if( dc == null )
			{
				throw new ArgumentNullException( "dc" );
			}

			// Hidden shapes draw nothing and skip guideline updates, so a hidden shape leaves the
			// drawing context untouched.
			if( !Properties.Visible )
				return;

			// Guidelines are updated before every draw so the inner shape renders against the
			// current snapping lines.
			UpdateGuidelines();

			// call our code that lets us to display drawn visual
			DisplayOnlyTriangle.Draw( dc );
		}

		/// <summary>
		/// Moves shape by given deltas.
		/// </summary>
		/// <param name="dx">X displacement distance.</param>
		/// <param name="dy">Y displacement distance.</param>
		public override void Translate( double dx, double dy )
		{
			// we have to transform each of triangle's vertices
			Properties.Point1 = new Point( Properties.Point1.X + dx, Properties.Point1.Y + dy );
			// Each vertex is rebuilt as a new Point and assigned back, since Point is a struct and
			// changing a copy's X or Y would not reach the stored value.
			Properties.Point2 = new Point( Properties.Point2.X + dx, Properties.Point2.Y + dy );
			Properties.Point3 = new Point( Properties.Point3.X + dx, Properties.Point3.Y + dy );

			// make cached geometry to contain new vertices
			DisplayOnlyTriangle.MakeGeometryFromPoints( Properties.Point1, Properties.Point2, Properties.Point3 );

			// invalidate all
			RefreshDrawing( false );
		}

		/// <summary>
		/// Scales shape around defined point
		/// </summary>
		public override void Scale( double sx, double sy, double originX, double originY )
		{
			// create scale transformation
			ScaleTransform scaleTransform = new ScaleTransform( sx, sy, originX, originY );

			// we have to transform each of triangle's vertices
			Properties.Point1 = scaleTransform.Transform( Properties.Point1 );
			// All three vertices use one transform, so for sx = 2 around origin (0,0) the point
			// (3,4) becomes (6,4·sy).
			Properties.Point2 = scaleTransform.Transform( Properties.Point2 );
			Properties.Point3 = scaleTransform.Transform( Properties.Point3 );

			// make cached geometry to contain new vertices
			DisplayOnlyTriangle.MakeGeometryFromPoints( Properties.Point1, Properties.Point2, Properties.Point3 );

			// scale line width
			Properties.ScalePenThickness( sx );

			// invalidate all
			RefreshDrawing( false );
		}

		/// <summary>
		/// Displayed visual object
		/// </summary>
		protected DisplayOnly.DisplayOnlyTriangle DisplayOnlyTriangle
		{
			// The setter keeps this field and the base class reference pointing to the same
			// object; both must always be set together.
			get
			{
				return fDisplayOnlyTriangle;
			}
			set
			{
				fDisplayOnlyTriangle = value;
				// Without this line the base class would keep a stale or null visual while this
				// class draws the new one.
				DisplayOnlyVisual = fDisplayOnlyTriangle;
			}
		}

		/// <summary>
		/// Returns properties of triangle.
		/// </summary>
		public PropertiesOfTriangle Properties
		{
			get
			{
				// Properties live on the display shape, so a change here is seen by both the
				// wrapper and the inner shape.
				return DisplayOnlyTriangle.Properties;
			}
		}

        /// <summary>
        /// Exposes the cached geometry of the inner shape; it reflects the points only after
        /// MakeGeometryFromPoints has run.
        /// </summary>
        public PathGeometry PathGeometry
        {
            get
            {
                return DisplayOnlyTriangle.PathGeometry;
            }
        }
	}

	/// <summary>
	/// Transformable version of DisplayOnlyPolyline
	/// </summary>
	public class TransformablePolyline: TransformableVisual
	{
		/// <summary>
		/// Holds the polyline being drawn; the base class gets the same instance through the
		/// DisplayOnlyPolyline property.
		/// </summary>
		private DisplayOnly.DisplayOnlyPolyline fDisplayOnlyPolyline;

		/// <summary>
		/// TransformablePolyline contructor (simple)
		/// </summary>
		public TransformablePolyline( Pen pen, Brush brush, Point[] points, bool isClosed ): 
			this( pen, brush, points, isClosed, null, null, true )
		{
		}

		/// <summary>
		/// TransformablePolyline contructor
		/// </summary>
		public TransformablePolyline( Pen pen, Brush brush, Point[] points, bool isClosed, string shapeName, string groupName, bool visible )
		{
			// An empty point array gives a polyline whose Translate and Scale loops do nothing but
			// still rebuild the geometry.
			DisplayOnlyPolyline = new DisplayOnly.DisplayOnlyPolyline( pen, brush, points, isClosed, shapeName, groupName, visible );
		}

		/// <summary>
		/// Overrides method declared in base class. It is done to give ability
		/// to abbot base class to do it's part of drawing before actual wirk of
		/// this class is done.
		/// </summary>
		public override void Draw( DrawingContext dc )
		{
			// parameter checkup
			if( dc == null )
			{
				throw new ArgumentNullException( "dc" );
			}

			// Hidden polylines return before guideline updates and drawing.
			if( !Properties.Visible )
				return;

			UpdateGuidelines();

		// call our code that lets us to display drawn visual
			DisplayOnlyPolyline.Draw( dc );
		}

		/// <summary>
		/// Moves shape by given deltas.
		/// </summary>
		/// <param name="dx">X displacement distance.</param>
		/// <param name="dy">Y displacement distance.</param>
		public override void Translate( double dx, double dy )
		{
			// The array is edited in place element by element and then passed back through
			// MakeGeometryFromPoints, which rebuilds the cached geometry from it.
			Point[] tmpPoints = Properties.Points;

			// we have to transform picture's border 
			for( int i = 0; i < tmpPoints.Length; ++i )
			{
				// Array elements are variables, so setting X and Y here changes the stored Point,
				// unlike the property-returned Points of the other shapes.
				tmpPoints[i].X += dx;
				tmpPoints[i].Y += dy;
			}

			// make cached geometry to contain new border
			DisplayOnlyPolyline.MakeGeometryFromPoints( ref tmpPoints );

			// invalidate all
			RefreshDrawing( false );
		}

		/// <summary>
		/// Scales shape around defined point
		/// </summary>
		public override void Scale( double sx, double sy, double originX, double originY )
		{
			// create scale transformation
			ScaleTransform scaleTransform = new ScaleTransform( sx, sy, originX, originY );

			// The same array is rewritten with the scaled points and then handed to
			// MakeGeometryFromPoints by reference.
			Point[] tmpPoints = Properties.Points;

			// we have to transform picture's border 
			for( int i = 0; i < tmpPoints.Length; ++i )
			{
				// Each point goes through the one transform; with sx = 0.5 around origin x = 10,
				// an x of 30 becomes 20.
				tmpPoints[i] = scaleTransform.Transform( tmpPoints[i] );
			}

			// make cached geometry to contain new border
			DisplayOnlyPolyline.MakeGeometryFromPoints( ref tmpPoints );

			// scale line width
			Properties.ScalePenThickness( sx );

			// invalidate all
			RefreshDrawing( false );
		}

		/// <summary>
		/// Displayed visual object
		/// </summary>
		protected DisplayOnly.DisplayOnlyPolyline DisplayOnlyPolyline
		{
			// Reading returns the same instance that was handed to the base class as
			// DisplayOnlyVisual.
			get
			{
				return fDisplayOnlyPolyline;
			}
			set
			{
				fDisplayOnlyPolyline = value;
				// Keeps the base class reference in step with this field.
				DisplayOnlyVisual = fDisplayOnlyPolyline;
			}
		}

		/// <summary>
		/// Returns properties of polyline.
		/// </summary>
		public PropertiesOfPolyline Properties
		{
			get
			{
				return DisplayOnlyPolyline.Properties;
			}
		}


        /// <summary>
        /// Geometry of the inner polyline, rebuilt after each Translate or Scale.
        /// </summary>
        public PathGeometry PathGeometry
        {
            get
            {
                return DisplayOnlyPolyline.PathGeometry;
            }
        }
	}

	/// <summary>
	/// Transformable version of DisplayOnlyBezier
	/// </summary>
	public class TransformableBezier: TransformableVisual
	{
		/// <summary>
		/// Holds the curve being drawn; its four points are kept in Properties.
		/// </summary>
		private DisplayOnly.DisplayOnlyBezier fDisplayOnlyBezier;

		/// <summary>
		/// TransformableBezier contructor (simple)
		/// </summary>
		public TransformableBezier( Pen pen, Brush brush,
			Point startPoint, Point endPoint,
			Point startControlPoint, Point endControlPoint
			): 
			this(
			pen, brush,
			startPoint, endPoint,
			startControlPoint, endControlPoint,
			null, null, true
			)
		{

		}

		/// <summary>
		/// TransformableBezier contructor
		/// </summary>
		public TransformableBezier( Pen pen, Brush brush,
			Point startPoint, Point endPoint,
			Point startControlPoint, Point endControlPoint,
			string shapeName, string groupName, bool visible )
		{
			// Going through the property also registers the curve with the base class as
			// DisplayOnlyVisual.
			DisplayOnlyBezier = new DisplayOnly.DisplayOnlyBezier( pen, brush,
				startPoint, endPoint,
				startControlPoint, endControlPoint,
				shapeName, groupName, visible );
		}

		/// <summary>
		/// Overrides method declared in base class. It is done to give ability
		/// to abbot base class to do it's part of drawing before actual wirk of
		/// this class is done.
		/// </summary>
		public override void Draw( DrawingContext dc )
		{
			// parameter checkup
			if( dc == null )
			{
				throw new ArgumentNullException( "dc" );
			}

			// Hidden curves return before guideline updates and drawing.
			if( !Properties.Visible )
				return;

			UpdateGuidelines();

			// call our code that lets us to display drawn visual
			DisplayOnlyBezier.Draw( dc );
		}

		/// <summary>
		/// Moves shape by given deltas.
		/// </summary>
		/// <param name="dx">X displacement distance.</param>
		/// <param name="dy">Y displacement distance.</param>
		public override void Translate( double dx, double dy )
		{
			// we have to transform bezier curve's points
			Properties.StartPoint = new Point(
				Properties.StartPoint.X + dx,
				Properties.StartPoint.Y + dy
				);

			// All four points, control points included, move by the same delta, so the curve's
			// shape stays exactly the same.
			Properties.EndPoint = new Point(
				Properties.EndPoint.X + dx,
				Properties.EndPoint.Y + dy
				);

			// Control points have to move with the end points, otherwise the curve would bend
			// while being dragged.
			Properties.StartControlPoint = new Point(
				Properties.StartControlPoint.X + dx,
				Properties.StartControlPoint.Y + dy
				);

			// After all four points are set, the geometry is rebuilt from them in one call.
			Properties.EndControlPoint = new Point(
				Properties.EndControlPoint.X + dx,
				Properties.EndControlPoint.Y + dy
				);

			// make cached geometry to contain new points
			DisplayOnlyBezier.MakeGeometryFromPoints(
				Properties.StartPoint, Properties.EndPoint,
				Properties.StartControlPoint, Properties.EndControlPoint
				);

			// invalidate all
			RefreshDrawing( false );
		}

		/// <summary>
		/// Scales shape around defined point
		/// </summary>
		public override void Scale( double sx, double sy, double originX, double originY )
		{
			// create scale transformation
			ScaleTransform scaleTransform = new ScaleTransform( sx, sy, originX, originY );

			// we have to transform bezier curve's points
			Properties.StartPoint = scaleTransform.Transform( Properties.StartPoint );
			// Scaling control points with the same transform keeps the scaled curve an exact
			// scaled copy of the original.
			Properties.EndPoint = scaleTransform.Transform( Properties.EndPoint );
			Properties.StartControlPoint = scaleTransform.Transform( Properties.StartControlPoint );
			Properties.EndControlPoint = scaleTransform.Transform( Properties.EndControlPoint );

			// make cached geometry to contain new points
			DisplayOnlyBezier.MakeGeometryFromPoints(
				Properties.StartPoint, Properties.EndPoint,
				Properties.StartControlPoint, Properties.EndControlPoint
				);

			// scale line width
			Properties.ScalePenThickness( sx );

			// invalidate all
			RefreshDrawing( false );
		}

		/// <summary>
		/// Displayed visual object
		/// </summary>
		protected DisplayOnly.DisplayOnlyBezier DisplayOnlyBezier
		{
			// Returns the same instance that the base class holds.
			get
			{
				return fDisplayOnlyBezier;
			}
			set
			{
				fDisplayOnlyBezier = value;
				// Keeps the base class reference in step with this field.
				DisplayOnlyVisual = fDisplayOnlyBezier;
			}
		}

		/// <summary>
		/// Returns properties of bezier curve.
		/// </summary>
		public PropertiesOfBezier Properties
		{
			get
			{
				return DisplayOnlyBezier.Properties;
			}
		}


        /// <summary>
        /// Cached geometry of the curve, valid after the latest MakeGeometryFromPoints.
        /// </summary>
        public PathGeometry PathGeometry
        {
            get
            {
                return DisplayOnlyBezier.PathGeometry;
            }
        }
	}

	/// <summary>
	/// Transformable version of DisplayOnlyText
	/// </summary>
	public class TransformableText: TransformableRectangleBase
	{
		/// <summary>
		/// Text is a rectangle-based shape, so moving and scaling the box is done by
		/// TransformableRectangleBase.
		/// </summary>
		private DisplayOnly.DisplayOnlyText		fDisplayOnlyText;

		/// <summary>
		/// TransformableText contructor (simple)
		/// </summary>
		public TransformableText( Pen pen, double left, double top, double right, double bottom, string text, double textFontSize, string textFontFamilyName, FontStyle textFontStyle,  FontWeight textFontWeight, FontStretch textFontStretch ): 
			this( pen, left, top, right, bottom, text, textFontSize, textFontFamilyName, textFontStyle, textFontWeight, textFontStretch, null, null, true )
		{

		}

		/// <summary>
		/// TransformableText contructor
		/// </summary>
		public TransformableText( Pen pen, double left, double top, double right, double bottom, string text, double textFontSize, string textFontFamilyName, FontStyle textFontStyle,  FontWeight textFontWeight, FontStretch textFontStretch, string shapeName, string groupName, bool visible )
		{
			// The text has no brush parameter; only a pen is passed.
			DisplayOnlyText = new DisplayOnly.DisplayOnlyText( pen, left, top, right, bottom, text, textFontSize, textFontFamilyName, textFontStyle, textFontWeight, textFontStretch, shapeName, groupName, visible );

			// Properties are unfrozen right after creation so later edits such as the font size
			// change in Scale can be written.
			Properties.Unfreeze();
		}

		/// <summary>
		/// Scales shape around defined point
		/// </summary>
		public override void Scale( double sx, double sy, double originX, double originY )
		{
			// Only sx is applied to the font size, so a non-uniform scale stretches the box but
			// not the glyph height; sx = 2 turns size 12 into 24.
			Properties.TextFontSize *= sx;

			// The font is changed first, then the base scales the rectangle and refreshes, so the
			// redraw already uses the new size.
			base.Scale( sx, sy, originX, originY );
		}

		/// <summary>
		/// Overrides method declared in base class. It is done to give ability
		/// to abbot base class to do it's part of drawing before actual wirk of
		/// this class is done.
		/// </summary>
		public override void Draw( DrawingContext dc )
		{
			// parameter checkup
			if( dc == null )
			{
				throw new ArgumentNullException( "dc" );
			}

			// Hidden text returns before guideline updates and drawing.
			if( !Properties.Visible )
				return;

			UpdateGuidelines();

			// call our code that lets us to display drawn visual
			DisplayOnlyText.Draw( dc );
		}

		/// <summary>
		/// Displayed visual object
		/// </summary>
		protected DisplayOnly.DisplayOnlyText DisplayOnlyText
		{
			// Returns the instance that the base class holds as DisplayOnlyRectangleBase.
			get
			{
				return fDisplayOnlyText;
			}
			set
			{
				fDisplayOnlyText = value;
				// Rectangle-based shapes register with DisplayOnlyRectangleBase instead of
				// DisplayOnlyVisual.
				DisplayOnlyRectangleBase = fDisplayOnlyText;
			}
		}

		/// <summary>
		/// Returns properties of text.
		/// </summary>
		public PropertiesOfText Properties
		{
			get
			{
				return DisplayOnlyText.Properties;
			}
		}

	}

	/// <summary>
	/// Transformable version of DisplayOnlyEllipse.
	/// </summary>
	public class TransformableEllipse: TransformableRectangleBase
	{
		/// <summary>
		/// Holds the ellipse; moving and scaling come from TransformableRectangleBase.
		/// </summary>
		private DisplayOnly.DisplayOnlyEllipse fDisplayOnlyEllipse;

		/// <summary>
		/// TransformableEllipse contructor (simple)
		/// </summary>
		public TransformableEllipse( Pen pen, Brush brush, double left, double top, double right, double bottom ): 
			this( pen, brush, left, top, right, bottom, null, null, true )
		{

		}

		/// <summary>
		/// TransformableEllipse contructor
		/// </summary>
		public TransformableEllipse( Pen pen, Brush brush, double left, double top, double right, double bottom, string shapeName, string groupName, bool visible )
		{
			// Going through the property registers the ellipse with the rectangle base.
			DisplayOnlyEllipse = new DisplayOnly.DisplayOnlyEllipse( pen, brush, left, top, right, bottom, shapeName, groupName, visible );
		}

		/// <summary>
		/// Overrides method declared in base class. It is done to give ability
		/// to abbot base class to do it's part of drawing before actual wirk of
		/// this class is done.
		/// </summary>
		public override void Draw( DrawingContext dc )
		{
			// parameter checkup
			if( dc == null )
			{
				throw new ArgumentNullException( "dc" );
			}

			// Hidden ellipses return before guideline updates and drawing.
			if( !Properties.Visible )
				return;

			UpdateGuidelines();

			// call our code that lets us to display drawn visual
			DisplayOnlyEllipse.Draw( dc );
		}
 
		/// <summary>
		/// Displayed visual object
		/// </summary>
		protected DisplayOnly.DisplayOnlyEllipse DisplayOnlyEllipse
		{
			get
			{
				return fDisplayOnlyEllipse;
			}
			set
			{
				fDisplayOnlyEllipse = value;
				// Keeps the rectangle base reference in step with this field.
				DisplayOnlyRectangleBase = fDisplayOnlyEllipse;
			}
		}

		/// <summary>
		/// Returns properties of ellipse.
		/// </summary>
		public PropertiesOfEllipse Properties
		{
			get
			{
				return DisplayOnlyEllipse.Properties;
			}
		}
	}

	/// <summary>
	/// Transformable version of DisplayOnlySelectionRectangle.
	/// </summary>
	public class TransformableSelectionRectangle: TransformableRectangleBase
	{

		/// <summary>
		/// Holds the selection box; it takes no pen or brush, only its bounds.
		/// </summary>
		private DisplayOnly.DisplayOnlySelectionRectangle fDisplayOnlySelectionRectangle;

		/// <summary>
		/// TransformableSelectionRectangle contructor (simple)
		/// </summary>
		public TransformableSelectionRectangle( double left, double top, double right, double bottom ): 
			this( left, top, right, bottom, null, null, true )
		{
		}

		/// <summary>
		/// TransformableSelectionRectangle contructor
		/// </summary>
		public TransformableSelectionRectangle( double left, double top, double right, double bottom, string shapeName, string groupName, bool visible )
		{
			// Going through the property registers the box with the rectangle base.
			DisplayOnlySelectionRectangle = new WELLERO.Visuals.DisplayOnly.DisplayOnlySelectionRectangle( left, top, right, bottom, shapeName, groupName, visible );
		}

		/// <summary>
		/// Overrides method declared in base class. It is done to give ability
		/// to abbot base class to do it's part of drawing before actual wirk of
		/// this class is done.
		/// </summary>
		public override void Draw( DrawingContext dc )
		{
			// parameter checkup
			if( dc == null )
			{
				throw new ArgumentNullException( "dc" );
			}

			// A hidden selection box returns before guideline updates and drawing.
			if( !Properties.Visible )
				return;

			UpdateGuidelines();

			// call our code that lets us to display drawn visual
			DisplayOnlySelectionRectangle.Draw( dc );
		}

		/// <summary>
		/// Displayed visual object
		/// </summary>
		protected DisplayOnly.DisplayOnlySelectionRectangle DisplayOnlySelectionRectangle
		{
			get
			{
				return fDisplayOnlySelectionRectangle;
			}
			set
			{
				fDisplayOnlySelectionRectangle = value;
				// Keeps the rectangle base reference in step with this field.
				DisplayOnlyRectangleBase = fDisplayOnlySelectionRectangle;
			}
		}


		/// <summary>
		/// Returns properties of selection rectangle.
		/// </summary>
		public PropertiesOfSelectionRectangle Properties
		{
			get
			{
				return DisplayOnlySelectionRectangle.Properties;
			}
		}

	}

	/// <summary>
	/// Transformable version of DisplayOnlyLine.
	/// </summary>
	public class TransformableLine: TransformableVisual
	{
		/// <summary>
		/// Holds the line; it has only two points.
		/// </summary>
		private DisplayOnly.DisplayOnlyLine fDisplayOnlyLine;

		/// <summary>
		/// TransformableLine contructor (simple)
		/// </summary>
		public TransformableLine( Pen pen, Point startPoint, Point endPoint ): 
			this( pen, startPoint, endPoint, null, null, true )
		{

		}

		/// <summary>
		/// TransformableLine contructor
		/// </summary>
		public TransformableLine( Pen pen, Point startPoint, Point endPoint, string shapeName, string groupName, bool visible )
		{
			// Going through the property registers the line with the base class as
			// DisplayOnlyVisual.
			DisplayOnlyLine = new DisplayOnly.DisplayOnlyLine( pen, startPoint, endPoint, shapeName, groupName, visible );
		}

		/// <summary>
		/// Overrides method declared in base class. It is done to give ability
		/// to abbot base class to do it's part of drawing before actual wirk of
		/// this class is done.
		/// </summary>
		public override void Draw( DrawingContext dc )
		{
			// parameter checkup
			if( dc == null )
			{
				throw new ArgumentNullException( "dc" );
			}

			// Hidden lines return before guideline updates and drawing.
			if( !Properties.Visible )
				return;

			UpdateGuidelines();

			// call our code that lets us to display drawn visual
			DisplayOnlyLine.Draw( dc );
		}

		/// <summary>
		/// Moves shape by given deltas.
		/// </summary>
		/// <param name="dx">X displacement distance.</param>
		/// <param name="dy">Y displacement distance.</param>
		public override void Translate( double dx, double dy )
		{
			// update end point coordinates

			Properties.StartPoint = new Point(
				Properties.StartPoint.X + dx,
				Properties.StartPoint.Y + dy
				);

			// Unlike the other point shapes, there is no MakeGeometryFromPoints call here; only
			// the two properties are updated before the refresh.
			Properties.EndPoint = new Point(
				Properties.EndPoint.X + dx,
				Properties.EndPoint.Y + dy
				);

			// invalidate all
			RefreshDrawing( false );
		}

		/// <summary>
		/// Scales shape around defined point
		/// </summary>
		public override void Scale( double sx, double sy, double originX, double originY )
		{
			// create scale transformation
			ScaleTransform scaleTransform = new ScaleTransform( sx, sy, originX, originY );

			// update end point coordinates
			Properties.StartPoint = scaleTransform.Transform( Properties.StartPoint );
			// The pen thickness is scaled by sx only, so a vertical-only stretch keeps the line
			// width.
			Properties.EndPoint = scaleTransform.Transform( Properties.EndPoint );

			// scale line width
			Properties.ScalePenThickness( sx );

			// invalidate all
			RefreshDrawing( false );
		}

		/// <summary>
		/// Displayed visual object
		/// </summary>
		protected DisplayOnly.DisplayOnlyLine DisplayOnlyLine
		{
			get
			{
				return fDisplayOnlyLine;
			}
			set
			{
				fDisplayOnlyLine = value;
				// Keeps the base class reference in step with this field.
				DisplayOnlyVisual = fDisplayOnlyLine;
			}
		}

		/// <summary>
		/// Returns properties of line.
		/// </summary>
		public PropertiesOfLine Properties
		{
			get
			{
				return DisplayOnlyLine.Properties;
			}
		}
	}
}
