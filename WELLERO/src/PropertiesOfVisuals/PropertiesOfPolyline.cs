/*
 * Describes a polyline or polygon as an ordered array of points plus an open/closed flag, and
 * creates display-only or editable polyline visuals from it. The stored Points are what get
 * serialized, cloned and measured by BoundingRect. ActualPoints maps them through the inherited
 * TransformGroup, and Contains turns the mapped points into a geometry for hit testing via
 * MakeGeometryFromPoints. UpdatePoints writes the points back from an edited PathGeometry whose
 * first figure is made of line segments. Setters throw while Freezed is true, so cloning copies
 * that flag last.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Runtime.Serialization;
using System.Security.Permissions;
using WELLERO.Visuals;
using WELLERO.Visuals.DisplayOnly;
using WELLERO.Visuals.Editable;
using System.Xml.Serialization;

namespace WELLERO.PropertiesOfVisuals
{
	/// <summary>
	/// Possible Polyline Properties
	/// </summary>
	[Serializable]
	public class PropertiesOfPolyline : PropertiesOfVisual
	{
		#region==========  fields  =========================
		private Point[] fPoints;
		private bool fIsClosed;
		#endregion

		#region==========  constructors  ===================
		/// <summary>
		/// Reads back the keys GetObjectData writes; the points return as the same Point[] that was
		/// stored.
		/// </summary>
		protected PropertiesOfPolyline(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			IsClosed = info.GetBoolean("IsClosed");
			Points = (Point[])info.GetValue("Points", typeof(Point[]));
		}
		
		public PropertiesOfPolyline()
		{}

		public PropertiesOfPolyline(Pen pen, Brush brush, Point[] points, bool isClosed, int id)
			: this(pen, brush, points, isClosed, null /*shapeName*/, null /*groupName*/, true, id)
		{ }

		public PropertiesOfPolyline(Pen pen, Brush brush, Point[] points, bool isClosed, string shapeName, string groupName, bool visible, int id)
			: base(pen, brush, shapeName, groupName, visible, id)
		{
			this.Points = points;
			this.IsClosed = isClosed;
		}
		#endregion

		#region==========  serialization  ==================
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("IsClosed", this.IsClosed);
			info.AddValue("Points", this.Points);
		}
		#endregion

		#region==========  creation  =======================
		/// <summary>
		/// A T that DisplayOnlyPolyline is assignable to wins over the editable branch. The Points
		/// array reference itself is handed to the visual's constructor.
		/// </summary>
		public override T CreateVisual<T>()
		{
			if (typeof(T).IsAssignableFrom(typeof(DisplayOnlyPolyline)))
			{
				var dopo = new DisplayOnlyPolyline(Pen, Brush, Points, IsClosed, ShapeName, GroupName, this.Visible);
				dopo.Properties.Scale = this.Scale;
				dopo.Properties.TranslateVector = this.TranslateVector;
				dopo.Properties.SetRotate(RotateAngle, RotateOrigin);
				dopo.Properties.SetMirror(this.MirrorType, MirrorOrigin);
				dopo.Properties.IsAntiAliased = this.IsAntiAliased;
				dopo.Properties.SharedBrushName = this.SharedBrushName;
				dopo.Properties.SharedPenName = this.SharedPenName;
				dopo.RefreshDrawing(false);
				return dopo as T;
			}
			else if (typeof(T).IsAssignableFrom(typeof(EditablePolyline)))
			{
				var edpo = new EditablePolyline(Pen, Brush, Points, IsClosed, ShapeName, GroupName, this.Visible);
				edpo.Properties.Scale = this.Scale;
				edpo.Properties.TranslateVector = this.TranslateVector;
				edpo.Properties.SetRotate(RotateAngle, RotateOrigin);
				edpo.Properties.SetMirror(this.MirrorType, MirrorOrigin);
				edpo.Properties.IsAntiAliased = this.IsAntiAliased;
				edpo.Properties.SharedBrushName = this.SharedBrushName;
				edpo.Properties.SharedPenName = this.SharedPenName;
				edpo.RefreshDrawing(false);
				return edpo as T;
			}
			else 
			{
				string message = "PropertiesOfPolyline.Create<T> invalid type argument passed. Type " + typeof(T).ToString() + " is not correct.";
				throw new Exception(message);
			}
		}

		public override PropertiesOfVisual Clone()
		{
			return CloneAsPropertiesOfPolyline();
		}

		public override bool Contains(Point p)
		{
			// Tests against the transformed points. Because the fill rule is EvenOdd, an area
			// covered twice by a self-crossing outline counts as outside unless the point also
			// falls on the stroke drawn with ActualPen.
			PathGeometry pg = MakeGeometryFromPoints(ActualPoints);
			return pg.FillContains(p) || pg.StrokeContains(ActualPen, p);
		}

		public override Rect BoundingRect
		{
			get
			{
				// The extremes start at opposite ends of the double range so the first point
				// replaces them. For (0,0), (3,-2) and (1,4) the result is Rect(0,-2,3,6). An
				// empty array leaves the extremes untouched, giving a negative width that the Rect
				// constructor rejects with an exception.
				double minX = double.MaxValue;
				double maxX = double.MinValue;
				double minY = double.MaxValue;
				double maxY = double.MinValue;
				
				for (int i = 0; i < Points.Length; i++)
				{
					if (Points[i].X <= minX)
						minX = Points[i].X;

					if (Points[i].X > maxX)
						maxX = Points[i].X;

					if (Points[i].Y <= minY)
						minY = Points[i].Y;

					if (Points[i].Y > maxY)
						maxY = Points[i].Y;
				}
				return new Rect(minX, minY, maxX - minX, maxY - minY);
			}
		}

		public PropertiesOfPolyline CloneAsPropertiesOfPolyline()
		{
			#region==========  CloneCurrentValue is used!  =================
			//
			// NOTE THAT USAGE OF CloneCurrentValue is VERy IMPORTANT HERE for all components (possibly) have been changed since serialization started - they can't be Frozen!!
			// 
			#endregion
			PropertiesOfPolyline clone = new PropertiesOfPolyline(Pen.CloneCurrentValue(),
																    Brush.CloneCurrentValue(), 
																    (Point[])this.Points.Clone(), this.IsClosed,
																    ShapeName, GroupName, Visible, ID);
			// The constructor above received a copy of the points array. Since Point is a struct,
			// later edits to either array leave the other unchanged.
			clone.Scale = this.Scale;
			clone.TranslateVector = this.TranslateVector;
			clone.SetRotate(RotateAngle, RotateOrigin);
			clone.SetMirror(this.MirrorType, MirrorOrigin);
			clone.IsAntiAliased = this.IsAntiAliased;
			clone.SharedBrushName = this.SharedBrushName;
			clone.SharedPenName = this.SharedPenName;
			// Copied last, after every value whose setter checks it.
			clone.Freezed = this.Freezed;
			return clone;
		}

		/// <summary>
		/// Rebuilds Points from the first figure only: its start point plus one point per segment.
		/// A figure starting at (0,0) with segments to (5,0) and (5,5) gives three points. A
		/// segment that is not a LineSegment throws InvalidCastException. The rebuild throws on a
		/// frozen instance, because it goes through the Points setter.
		/// </summary>
		public void UpdatePoints(PathGeometry pg)
		{
			Points = new Point[pg.Figures[0].Segments.Count + 1];
			Points[0] = pg.Figures[0].StartPoint;
			for (int k = 0; k < pg.Figures[0].Segments.Count; k++)
			{
				Points[k + 1] = ((LineSegment)pg.Figures[0].Segments[k]).Point;
			}
		}
		#endregion
		
		#region==========  properties  =====================
		/// <summary>
		/// Points describing the Polyline
		/// </summary>
		public Point[] Points
		{
			get { return fPoints; }
			set
			{
				if (Freezed) ThrowPropertiesFreezedException("Polyline.Points");
				fPoints = value;
			}
		}

		/// <summary>
		/// Points describing the Polyline translated rotated and scaled
		/// </summary>
		[XmlIgnore]
		public Point[] ActualPoints
		{
			get
			{
				// Without a transform, the stored array itself is returned, so a caller writing
				// into it changes Points.
				if (!IsAnyTransformSet)
					return Points;
				
				// make actual points
				Point[] aPoints = new Point[Points.Length];
				// Otherwise a new array is built on each read, with one transformed point per
				// stored point.
				for(int i = 0; i < aPoints.Length; i++)
				{
					aPoints[i] = TransformGroup.Transform(Points[i]);
				}
				return aPoints;
			}
		}

		/// <summary>
		/// flag defining if Polyline is closed
		/// </summary>
		public bool IsClosed
		{
			get { return fIsClosed; }
			set 
			{
				if (Freezed) ThrowPropertiesFreezedException("Polyline.IsClosed");
				fIsClosed = value;
			}
		}
		#endregion

		///======================================================================================
		///======================================================================================
		#region==========  private methods  =============
		///======================================================================================
		///======================================================================================
		protected PathGeometry MakeGeometryFromPoints(Point[] points)
		{
			// A null array is rejected; an empty one yields a figure at the default start point
			// with no segments.
			if (points == null) { throw new ArgumentNullException("points"); }
			PathFigure path = new PathFigure();
			if (points.Length >= 1)
			{
				path.StartPoint = points[0];
			}
			// IsClosed is set inside the loop, so with fewer than two points the figure keeps its
			// default and stays open.
			for (int k = 1; k < points.Length; k++)
			{
				LineSegment seg = new LineSegment(points[k], true) { IsSmoothJoin = true };
				path.Segments.Add(seg);
				path.IsClosed = IsClosed;
			}
			PathGeometry pg = new PathGeometry() { FillRule = FillRule.EvenOdd };
			pg.Figures.Add(path);
			return pg;
		}
		#endregion
	}
}
