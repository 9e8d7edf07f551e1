/*
 * Describes a triangle by three corner points and turns it into display-only or editable triangle
 * visuals. Point1 to Point3 are what get serialized, cloned and measured by BoundingRect. The
 * ActualPoint properties pass them through the inherited TransformGroup when a transform is set,
 * and Contains builds a closed geometry from those transformed corners with
 * MakeGeometryFromPoints. UpdatePoints reads corners back from an edited geometry laid out the way
 * MakeGeometryFromPoints builds it: a start point then two line segments. Setters throw while
 * Freezed is true, so cloning copies that flag last.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Serialization;
using WELLERO.Visuals.DisplayOnly;
using WELLERO.Visuals.Editable;
using WELLERO.Visuals;

namespace WELLERO.PropertiesOfVisuals
{
	/// <summary>
	/// Possible Triangle Properties
	/// </summary>
	[Serializable]
	public class PropertiesOfTriangle : PropertiesOfVisual
	{
		#region==========  fields  =========================
		/// <summary>
		/// Untransformed corners, in figure order: the start point, then the ends of the first and
		/// second segments.
		/// </summary>
		Point fPoint1;
		Point fPoint2;
		Point fPoint3;
		#endregion

		#region==========  constructors  ===================
		/// <summary>
		/// Reads the corners under the same keys GetObjectData writes, after the base restores the
		/// shared settings.
		/// </summary>
		protected PropertiesOfTriangle(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			this.Point1 = (Point)info.GetValue("Point1", typeof(Point));
			this.Point2 = (Point)info.GetValue("Point2", typeof(Point));
			this.Point3 = (Point)info.GetValue("Point3", typeof(Point));
		}
		public PropertiesOfTriangle()
		{}

		public PropertiesOfTriangle(Pen pen, Brush brush, Point point1, Point point2, Point point3, int id)
			: this(pen, brush, point1, point2, point3, null, null, true, id)
		{ }

		public PropertiesOfTriangle(Pen pen, Brush brush, Point point1, Point point2, Point point3, string shapeName, string groupName, bool visible, int id)
			: base(pen, brush, shapeName, groupName, visible, id)
		{
			this.Point1 = point1;
			this.Point2 = point2;
			this.Point3 = point3;
		}
		#endregion

		#region==========  serialization  ==================
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("Point1", this.Point1);
			info.AddValue("Point2", this.Point2);
			info.AddValue("Point3", this.Point3);
		}
		#endregion
		
		#region==========  creation  =======================
		/// <summary>
		/// Any T that DisplayOnlyTriangle is assignable to takes the first branch, so the order of
		/// the checks decides the result when T is a shared base type.
		/// </summary>
		public override T CreateVisual<T>()
		{
			if (typeof(T).IsAssignableFrom(typeof(DisplayOnlyTriangle)))
			{
				var dotri = new DisplayOnlyTriangle(Pen, Brush, Point1, Point2, Point3, ShapeName, GroupName, this.Visible);
				dotri.Properties.Scale = this.Scale;
				dotri.Properties.TranslateVector = this.TranslateVector;
				dotri.Properties.SetRotate(RotateAngle, RotateOrigin);
				dotri.Properties.SetMirror(this.MirrorType, MirrorOrigin);
				dotri.Properties.IsAntiAliased = this.IsAntiAliased;
				dotri.Properties.SharedBrushName = this.SharedBrushName;
				dotri.Properties.SharedPenName = this.SharedPenName;
				dotri.RefreshDrawing(false);
				return dotri as T;
			}
			else if (typeof(T).IsAssignableFrom(typeof(EditableTriangle)))
			{
				var edtri = new EditableTriangle(Pen, Brush, Point1, Point2, Point3, ShapeName, GroupName, this.Visible);
				edtri.Properties.Scale = this.Scale;
				edtri.Properties.TranslateVector = this.TranslateVector;
				edtri.Properties.SetRotate(RotateAngle, RotateOrigin);
				edtri.Properties.SetMirror(this.MirrorType, MirrorOrigin);
				edtri.Properties.IsAntiAliased = this.IsAntiAliased;
				edtri.Properties.SharedBrushName = this.SharedBrushName;
				edtri.Properties.SharedPenName = this.SharedPenName;
				edtri.RefreshDrawing(false);
				return edtri as T;
			}
			else
			{
				string message = "PropertiesOfTriangle.Create<T> invalid type argument passed. Type " + typeof(T).ToString() + " is not correct.";
				throw new Exception(message);
			}
		}

		public override PropertiesOfVisual Clone()
		{
			return CloneAsPropertiesOfTriangle();
		}

		public override bool Contains(Point p)
		{
			// The figure is always closed, so a point inside the triangle, or on its stroke as
			// ActualPen draws it, counts as a hit.
			PathGeometry pg = MakeGeometryFromPoints(ActualPoint1, ActualPoint2, ActualPoint3);
			return pg.FillContains(p) || pg.StrokeContains(ActualPen, p);
		}

		public override Rect BoundingRect
		{
			get
			{
				// Uses the raw corners. For (0,0), (4,1) and (2,5), x runs from 0 to 4 and y from
				// 0 to 5, giving Rect(0,0,4,5).
				double minX = MinHelper(Point1.X, Point2.X, Point3.X);
				double maxX = MaxHelper(Point1.X, Point2.X, Point3.X);
				double minY = MinHelper(Point1.Y, Point2.Y, Point3.Y);
				double maxY = MaxHelper(Point1.Y, Point2.Y, Point3.Y);
				return new Rect(minX, minY, maxX - minX, maxY - minY);
			}
		}

		public PropertiesOfTriangle CloneAsPropertiesOfTriangle()
		{
			#region==========  CloneCurrentValue is used!  =================
			//
			// NOTE THAT USAGE OF CloneCurrentValue is VERy IMPORTANT HERE for all components (possibly) have been changed since serialization started
			// 
			#endregion
			PropertiesOfTriangle clone = new PropertiesOfTriangle(Pen.CloneCurrentValue(), Brush.CloneCurrentValue(),
																	Point1, Point2, Point3,
																	ShapeName, GroupName, Visible, ID);
			// The corners are structs and copy by value. Pen and Brush were copied above through
			// CloneCurrentValue.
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
		/// Expects the first figure to hold at least two LineSegments. Fewer segments throw
		/// ArgumentOutOfRangeException, another segment type throws InvalidCastException, and extra
		/// segments are ignored. On a frozen instance the Point1 setter throws before any corner
		/// changes.
		/// </summary>
		public void UpdatePoints(PathGeometry pg)
		{
			this.Point1 = pg.Figures[0].StartPoint;
			this.Point2 = ((LineSegment)pg.Figures[0].Segments[0]).Point;
			this.Point3 = ((LineSegment)pg.Figures[0].Segments[1]).Point;
		}
		#endregion

		#region==========  properties  =====================
		/// <summary>
		/// first point of the triangle
		/// </summary>
		public Point Point1
		{
			get { return fPoint1; }
			set
			{
				// Constructors, deserialization and UpdatePoints all write through this check.
				if (Freezed) ThrowPropertiesFreezedException("Triangle.Point1");
				fPoint1 = value;
			}
		}

		/// <summary>
		/// first point of the triangle translated, rotated and scaled
		/// </summary>
		[XmlIgnore]
		public Point ActualPoint1
		{
			// Recomputed on each read; with no transform set, the stored corner is returned
			// unchanged.
			get { return IsAnyTransformSet ? TransformGroup.Transform(Point1) : Point1; }
		}

		/// <summary>
		/// second point of the triangle
		/// </summary>
		public Point Point2
		{
			get { return fPoint2; }
			set
			{
				if (Freezed) ThrowPropertiesFreezedException("Triangle.Point2");
				fPoint2 = value;
			}
		}

		/// <summary>
		/// second point of the triangle translated, rotated and scaled
		/// </summary>
		[XmlIgnore]
		public Point ActualPoint2
		{
			get { return IsAnyTransformSet ? TransformGroup.Transform(Point2) : Point2; }
		}

		/// <summary>
		/// third point of the triangle
		/// </summary>
		public Point Point3
		{
			get { return fPoint3; }
			set
			{
				if (Freezed) ThrowPropertiesFreezedException("Triangle.Point3");
				fPoint3 = value;
			}
		}

		/// <summary>
		/// third point of the triangle translated, rotated and scaled
		/// </summary>
		[XmlIgnore]
		public Point ActualPoint3
		{
			get { return IsAnyTransformSet ? TransformGroup.Transform(Point3) : Point3; }
		}
		#endregion

		///======================================================================================
		///======================================================================================
		#region==========  private methods  ================
		///======================================================================================
		/// makes triangle geometry
		///======================================================================================
		internal PathGeometry MakeGeometryFromPoints(Point point1, Point point2, Point point3)
		{
			// Uses only its arguments, not the stored corners, so it serves any three points. It
			// adds two line segments and always closes the figure back to the start, filled with
			// EvenOdd.
			PathFigure path = new PathFigure() { StartPoint = point1 };
			LineSegment seg = new LineSegment(point2, true) { IsSmoothJoin = true };
			path.Segments.Add(seg);
			seg = new LineSegment(point3, true) { IsSmoothJoin = true };
			path.Segments.Add(seg);
			path.IsClosed = true;
			PathGeometry pg = new PathGeometry() { FillRule = FillRule.EvenOdd };
			pg.Figures.Add(path);
			return pg;
		}

		private double MinHelper(double v1, double v2, double v3)
		{
			// A NaN in any coordinate makes Math.Min return NaN, and the bounds with it.
			return Math.Min(Math.Min(v1, v2), v3);
		}

		private double MaxHelper(double v1, double v2, double v3)
		{
			return Math.Max(Math.Max(v1, v2), v3);
		}
		#endregion
	}
}
