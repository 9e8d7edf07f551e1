/*
 * Holds a cubic Bezier curve (start point, end point and two control points) on top of the pen,
 * brush, name, group and transform data of PropertiesOfVisual. The four points are saved and
 * restored through GetObjectData and the serialisation constructor, and each of their setters
 * throws through ThrowPropertiesFreezedException while Freezed is true. CreateVisual turns the
 * stored values into a display-only or editable Bezier visual, Clone makes an independent copy,
 * and UpdatePoints reads edited points back from a PathGeometry. The Actual* points apply the
 * transform group and feed hit testing, while BoundingRect works on the stored points.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Utils;

using WELLERO.Visuals.Editable;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.PropertiesOfVisuals
{
	#region PropertiesOfBezier
	/// <summary>
	/// Serialisation poperties of bezier-visuals
	/// </summary>
	[Serializable]
	public class PropertiesOfBezier : PropertiesOfVisual
	{
		/// <summary>
		/// Reads the four points under the same keys GetObjectData writes; a stream lacking any of
		/// them makes GetValue throw.
		/// </summary>
		protected PropertiesOfBezier( SerializationInfo info, StreamingContext context )
			: base(info, context) 
		{
			this.StartPoint = ( Point )info.GetValue( "StartPoint", typeof( Point ) );
			this.EndPoint = ( Point )info.GetValue( "EndPoint", typeof( Point ) );
			this.StartControlPoint = ( Point )info.GetValue( "StartControlPoint", typeof( Point ) );
			this.EndControlPoint = ( Point )info.GetValue( "EndControlPoint", typeof( Point ) );
		}

		/// <summary>
		/// Parameterless constructor required by XmlSerializer, which then fills the points through
		/// the public setters.
		/// </summary>
		public PropertiesOfBezier()
		{
		}

		/// <summary>
		/// don't use this contructor to create visuals but must be public because of serialisation
		/// </summary>
		public PropertiesOfBezier( Pen pen, Brush brush, Point startPoint, Point endPoint, 
			Point startControlPoint, Point endControlPoint, int id )
			: this( pen, brush, startPoint, endPoint,
			startControlPoint, endControlPoint,
			null, null, true, id )
		{
		}

		/// <summary>
		/// don't use this contructor to create visuals but must be public because of serialisation
		/// </summary>
		public PropertiesOfBezier( Pen pen, Brush brush, Point startPoint, Point endPoint,
			Point startControlPoint, Point endControlPoint,
			string shapeName, string groupName, bool visible, int id )
			: base( pen, brush, shapeName, groupName, visible, id )
		{
			// The setters are used rather than the fields, so the Freezed check applies here too.
			this.StartPoint = startPoint;
			this.EndPoint = endPoint;
			this.StartControlPoint = startControlPoint;
			this.EndControlPoint = endControlPoint;
		}

		#region overrides

		/// <summary>
		/// Demands serialisation-formatter permission from callers; base data is written first,
		/// then the four points under the keys the protected constructor reads.
		/// </summary>
		[System.Security.Permissions.SecurityPermission( System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData( SerializationInfo info, StreamingContext context )
		{  base.GetObjectData( info, context );

			info.AddValue( "StartPoint", this.StartPoint );
			info.AddValue( "EndPoint", this.EndPoint );
			info.AddValue( "StartControlPoint", this.StartControlPoint );
			info.AddValue( "EndControlPoint", this.EndControlPoint );
		}

		/// <summary>
		/// The display-only type is tested first, so a T that both DisplayOnlyBezier and
		/// EditableBezier can be assigned to gets a DisplayOnlyBezier; a T that neither fits
		/// throws.
		/// </summary>
		public override T CreateVisual< T >()
		{
			if( typeof( T ).IsAssignableFrom( typeof( DisplayOnlyBezier ) ) )
			{
				DisplayOnlyBezier me = new DisplayOnlyBezier( this.Pen, this.Brush,
					this.StartPoint, this.EndPoint, this.StartControlPoint, this.EndControlPoint,
					this.ShapeName, this.GroupName, this.Visible );
				// The visual's constructor takes only points, pen, brush and names, so scale,
				// translation, rotation, mirror, antialiasing and shared-resource names are copied
				// onto its own properties afterwards.
				me.Properties.Scale = this.Scale;
				me.Properties.TranslateVector = this.TranslateVector;
				me.Properties.SetRotate( this.RotateAngle, this.RotateOrigin );
				me.Properties.SetMirror( this.MirrorType, this.MirrorOrigin );
				me.Properties.IsAntiAliased = this.IsAntiAliased;
				me.Properties.SharedBrushName = this.SharedBrushName;
				me.Properties.SharedPenName = this.SharedPenName;
				// Redraws once, after every value is copied, so the drawing reflects the
				// transforms and style just set; the editable branch below follows the same
				// sequence.
				me.RefreshDrawing( false );

				return me as T;
			}
			else
			if( typeof( T ).IsAssignableFrom( typeof( EditableBezier ) ) )
			{
				EditableBezier me = new EditableBezier( this.Pen, this.Brush,
					this.StartPoint, this.EndPoint, this.StartControlPoint, this.EndControlPoint,
					this.ShapeName, this.GroupName, this.Visible );
				me.Properties.Scale = this.Scale;
				me.Properties.TranslateVector = this.TranslateVector;
				me.Properties.SetRotate( this.RotateAngle, this.RotateOrigin );
				me.Properties.SetMirror( this.MirrorType, this.MirrorOrigin );
				me.Properties.IsAntiAliased = this.IsAntiAliased;
				me.Properties.SharedBrushName = this.SharedBrushName;
				me.Properties.SharedPenName = this.SharedPenName;
				me.RefreshDrawing( false );

				return me as T;
			}
			else
				throw new Exception( "PropertiesOfBezier.Create<T> invalid type argument passed. Type " + typeof( T ) + " is not correct.");
		}

		public override PropertiesOfVisual Clone()
		{  return this.CloneAsPropertiesOfBezier();
		}

		/// <summary>
		/// Hit test in transformed space: the geometry is built from the Actual* points,
		/// FillContains checks the area the curve encloses with its chord, and StrokeContains
		/// checks the outline ActualPen would draw.
		/// </summary>
		public override bool Contains( Point p )
		{
			PathGeometry geo = this.MakeGeometryFromPoints( this.ActualStartPoint, this.ActualEndPoint,
				this.ActualStartControlPoint, this.ActualEndControlPoint );
			return geo.FillContains( p ) || geo.StrokeContains( this.ActualPen, p );
		}

		/// <summary>
		/// Axis-aligned box over the stored, untransformed start, end and control points. A cubic
		/// Bezier stays inside the hull of its four points, so the box encloses the curve but can
		/// be larger. Example: start (0,0), end (10,0), controls (2,8) and (8,-4) give minX 0, maxX
		/// 10, minY -4, maxY 8, so Rect(0,-4,10,12).
		/// </summary>
		public override Rect BoundingRect
		{
			get
			{  double minX = this.MinHelper( this.StartPoint.X, this.EndPoint.X, this.StartControlPoint.X, this.EndControlPoint.X );
				double maxX = this.MaxHelper( this.StartPoint.X, this.EndPoint.X, this.StartControlPoint.X, this.EndControlPoint.X );
				double minY = this.MinHelper( this.StartPoint.Y, this.EndPoint.Y, this.StartControlPoint.Y, this.EndControlPoint.Y );
				double maxY = this.MaxHelper( this.StartPoint.Y, this.EndPoint.Y, this.StartControlPoint.Y, this.EndControlPoint.Y );

				return new Rect( minX, minY, maxX-minX, maxY-minY );
			}
		}
		#endregion overrides

		/// <summary>
		/// Pen and brush are copied with CloneCurrentValue so the copy does not share them, and the
		/// ID is kept. Freezed is copied after every other value, because setters guarded by
		/// Freezed throw once it is true.
		/// </summary>
		public PropertiesOfBezier CloneAsPropertiesOfBezier()
		{  PropertiesOfBezier pm = new PropertiesOfBezier( this.Pen.CloneCurrentValue(), this.Brush.CloneCurrentValue(),
				this.StartPoint, this.EndPoint,
				this.StartControlPoint, this.EndControlPoint, 
				this.ShapeName, this.GroupName, this.Visible, this.ID );
			pm.Scale = this.Scale;
			pm.TranslateVector = this.TranslateVector;
			pm.SetRotate( this.RotateAngle, this.RotateOrigin );
			pm.SetMirror( this.MirrorType, this.MirrorOrigin );
			pm.IsAntiAliased = this.IsAntiAliased;
			pm.SharedBrushName = this.SharedBrushName;
			pm.SharedPenName = this.SharedPenName;
			pm.Freezed = this.Freezed;

			return pm;
		}

		/// <summary>
		/// Expects geometry shaped like the output of MakeGeometryFromPoints. The first figure's
		/// start point becomes StartPoint, and its first segment must be a BezierSegment or the
		/// cast throws. Point1 and Point2 become the control points and Point3 the end point;
		/// throws PropertiesFreezedException while Freezed is set.
		/// </summary>
		public void UpdatePoints( PathGeometry pg )
		{  this.StartPoint = pg.Figures[ 0 ].StartPoint;
			BezierSegment bs = ( BezierSegment )pg.Figures[ 0 ].Segments[ 0 ];
			this.EndPoint = bs.Point3;
			this.StartControlPoint = bs.Point1;
			this.EndControlPoint = bs.Point2;
		}

		public System.Windows.Point StartPoint
		{
			get{ return this.fStartPoint; }
			set
			{  if( this.Freezed )
				   this.ThrowPropertiesFreezedException( "Bezier.StartPoint" );
			   this.fStartPoint = value;
			}
		} private System.Windows.Point fStartPoint;

		/// <summary>
		/// Derived rather than stored, hence XmlIgnore: the stored point when no transform is set,
		/// otherwise the point mapped through TransformGroup. The other Actual* points follow the
		/// same rule.
		/// </summary>
		[ XmlIgnore ]
		public System.Windows.Point ActualStartPoint
		{
			get{ return (!this.IsAnyTransformSet) ? this.StartPoint : this.TransformGroup.Transform( this.StartPoint ); }
		}

		public System.Windows.Point EndPoint
		{
			get{ return this.fEndPoint; }
			set
			{  if( this.Freezed )
				   this.ThrowPropertiesFreezedException( "Bezier.EndPoint" );
			   this.fEndPoint = value;
			}
		} private System.Windows.Point fEndPoint;

		[ XmlIgnore ]
		public System.Windows.Point ActualEndPoint
		{
			get{ return (!this.IsAnyTransformSet) ? this.EndPoint : this.TransformGroup.Transform( this.EndPoint ); }
		}

		public System.Windows.Point StartControlPoint
		{
			get{ return this.fStartControlPoint; }
			set
			{  if( this.Freezed )
				   this.ThrowPropertiesFreezedException( "Bezier.StartControlPoint" );
			   this.fStartControlPoint = value;
			}
		} private System.Windows.Point fStartControlPoint;

		[ XmlIgnore ]
		public System.Windows.Point ActualStartControlPoint
		{
			get{ return (!this.IsAnyTransformSet) ? this.StartControlPoint : this.TransformGroup.Transform( this.StartControlPoint ); }
		}

		public System.Windows.Point EndControlPoint
		{
			get{ return this.fEndControlPoint; }
			set
			{  if( this.Freezed )
				   this.ThrowPropertiesFreezedException( "Bezier.EndControlPoint" );
			   this.fEndControlPoint = value;
			}
		} private System.Windows.Point fEndControlPoint;

		[ XmlIgnore ]
		public System.Windows.Point ActualEndControlPoint
		{
			get{ return (!this.IsAnyTransformSet) ? this.EndControlPoint : this.TransformGroup.Transform( this.EndControlPoint ); }
		}

		#region implementation

		/// <summary>
		/// Builds a one-figure, one-segment path whose stroked BezierSegment takes the control
		/// points as Point1 and Point2 and the end point as Point3, the same order UpdatePoints
		/// reads back.
		/// </summary>
		protected PathGeometry MakeGeometryFromPoints( Point startPoint, Point endPoint, Point startControlPoint, Point endControlPoint )
		{  PathFigure pf = new PathFigure() { StartPoint = startPoint };
			BezierSegment bs = new BezierSegment( startControlPoint, endControlPoint, endPoint, true ) { IsSmoothJoin = true };
			pf.Segments.Add( bs );

			PathGeometry pge = new PathGeometry() { Figures = { pf } };
			return pge;
		}
		
		/// <summary>
		/// Smallest of four values by pairwise Math.Min; a NaN among them yields NaN, and MaxHelper
		/// behaves the same way.
		/// </summary>
		private double MinHelper( double v1, double v2, double v3, double v4 )
		{  return Math.Min( Math.Min( Math.Min( v1, v2 ), v3 ), v4 );
		}

		private double MaxHelper( double v1, double v2, double v3, double v4 )
		{  return Math.Max( Math.Max( Math.Max( v1, v2 ), v3 ), v4 );
		}
		#endregion implementation
	}
	#endregion PropertiesOfBezier
}
