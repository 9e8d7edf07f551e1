/*
 * Holds a straight line as two end points on top of the shared visual settings in
 * PropertiesOfVisual, and turns it into either a display-only or an editable line visual.
 * StartPoint and EndPoint are stored untransformed, and that raw form is what gets serialized,
 * cloned and measured by BoundingRect. The Actual properties pass the points through the inherited
 * TransformGroup only when a transform is set, and hit testing uses those transformed points. Both
 * point setters refuse changes while Freezed is true, so a clone must receive Freezed after every
 * other value.
 */
using System;
using System.Linq;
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
	/// Possible Line Properties
	/// </summary>
	[Serializable]
	public class PropertiesOfLine : PropertiesOfVisual
	{
		#region==========  fields  =========================
		private Point fStartPoint;
		private Point fEndPoint;
		#endregion

		#region==========  constructors  ===================
		/// <summary>
		/// Reads the points under the same keys GetObjectData writes. The base constructor runs
		/// first and restores the shared settings.
		/// </summary>
		protected PropertiesOfLine(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			this.StartPoint = (Point)info.GetValue("StartPoint", typeof(Point));
			this.EndPoint = (Point)info.GetValue("EndPoint", typeof(Point));
		}

		public PropertiesOfLine() { }

		public PropertiesOfLine(Pen pen, Point startPoint, Point endPoint, int id)
			: this(pen, startPoint, endPoint, null /*shapeName*/, null /*groupName*/, true, id)
		{ }

		/// <summary>
		/// A line has no fill, so the base always receives a null brush.
		/// </summary>
		public PropertiesOfLine(Pen pen, Point startPoint, Point endPoint, string shapeName, string groupName, bool visible, int id)
			: base(pen, null /*Brush*/, shapeName, groupName, visible, id)
		{
			this.StartPoint = startPoint;
			this.EndPoint = endPoint;
		}
		#endregion

		#region==========  serialization  ==================
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			// AddValue boxes the Point struct, so the stored entry is a snapshot of the
			// coordinates at this moment.
			info.AddValue("StartPoint", this.StartPoint);
			info.AddValue("EndPoint", this.EndPoint);
		}
		#endregion

		#region==========  creation  =======================
		/// <summary>
		/// T is matched by assignability, so any T that DisplayOnlyLine can be assigned to takes
		/// the first branch, including a base type shared with EditableLine. Transform,
		/// antialiasing and shared-resource names are copied onto the new visual's own Properties
		/// before RefreshDrawing(false) runs. Any other T ends in an exception.
		/// </summary>
		public override T CreateVisual<T>()
		{
			// if requested line derived instance/object
			if (typeof(T).IsAssignableFrom(typeof(DisplayOnlyLine)))
			{
				var doline = new DisplayOnlyLine(Pen, StartPoint, EndPoint, ShapeName, GroupName, this.Visible);
				doline.Properties.Scale = this.Scale;
				doline.Properties.TranslateVector = this.TranslateVector;
				doline.Properties.SetRotate(RotateAngle, RotateOrigin);
				doline.Properties.SetMirror(this.MirrorType, MirrorOrigin);
				doline.Properties.IsAntiAliased = this.IsAntiAliased;
				doline.Properties.SharedBrushName = this.SharedBrushName;
				doline.Properties.SharedPenName = this.SharedPenName;
				doline.RefreshDrawing(false);
				return doline as T;
			}
			// else if editable line derived instance/object
			else if (typeof(T).IsAssignableFrom(typeof(EditableLine)))
			{
				var edline = new EditableLine(Pen, StartPoint, EndPoint, ShapeName, GroupName, this.Visible);
				edline.Properties.Scale = this.Scale;
				edline.Properties.TranslateVector = this.TranslateVector;
				edline.Properties.SetRotate(RotateAngle, RotateOrigin);
				edline.Properties.SetMirror(this.MirrorType, MirrorOrigin);
				edline.Properties.IsAntiAliased = this.IsAntiAliased;
				edline.Properties.SharedBrushName = this.SharedBrushName;
				edline.Properties.SharedPenName = this.SharedPenName;
				edline.RefreshDrawing(false);
				return edline as T;
			}
			else
			{
				string message = "PropertiesOfLine.Create<T> invalid type argument passed. Type " + typeof(T).ToString() + " is not correct.";
				throw new Exception(message);
			}
		}

		public override PropertiesOfVisual Clone()
		{
			return CloneAsPropertiesOfLine();
		}

		public override bool Contains(Point p)
		{
			// Uses the transformed end points and a pen at least 8 wide. A 2-unit pen is tested as
			// an 8-unit band, about 4 units either side of the line, while a 12-unit pen keeps its
			// own width.
			LineGeometry lg = new LineGeometry(ActualStartPoint, ActualEndPoint);
			return lg.FillContains(p) || lg.StrokeContains(new Pen(Brushes.Black, Math.Max(8, ActualPenThickness)), p);
		}

		public override Rect BoundingRect
		{
			get
			{
				// Works from the untransformed points and widens each side by half the pen. Start
				// (10,20), end (0,5) and a 2-unit pen give minimum (-1,4), maximum (11,21) and so
				// Rect(-1,4,12,17).
				double minX = Math.Min(StartPoint.X, EndPoint.X);
				double maxX = Math.Max(StartPoint.X, EndPoint.X);
				double minY = Math.Min(StartPoint.Y, EndPoint.Y);
				double maxY = Math.Max(StartPoint.Y, EndPoint.Y);
				minX -= Pen.Thickness / 2;
				minY -= Pen.Thickness / 2;
				maxX += Pen.Thickness / 2;
				maxY += Pen.Thickness / 2;
				return new Rect(minX, minY, maxX - minX, maxY - minY);
			}
		}

		public PropertiesOfLine CloneAsPropertiesOfLine()
		{
			#region==========  CloneCurrentValue is used!  =================
			//
			// NOTE THAT USAGE OF CloneCurrentValue is VERy IMPORTANT HERE for all components (possibly) have been changed since serialization started
			// 
			#endregion
			PropertiesOfLine clone = new PropertiesOfLine(Pen.CloneCurrentValue(), StartPoint, EndPoint, 
															ShapeName, GroupName, Visible, ID);
			clone.Scale = this.Scale;
			clone.TranslateVector = this.TranslateVector;
			clone.SetRotate(RotateAngle, RotateOrigin);
			clone.SetMirror(this.MirrorType, MirrorOrigin);
			clone.IsAntiAliased = this.IsAntiAliased;
			clone.SharedBrushName = this.SharedBrushName;
			clone.SharedPenName = this.SharedPenName;
			// Freezed is copied as the final step, because the setters here throw while it is
			// true.
			clone.Freezed = this.Freezed;
			return clone;
		}
		#endregion

		#region==========  properties  =====================
		/// <summary>
		/// point from which the line is drawn originally
		/// </summary>
		public Point StartPoint
		{
			get { return fStartPoint; }
			set 
			{
				// Every write goes through this check, including the ones made by the constructors
				// and by deserialization.
				if (Freezed) ThrowPropertiesFreezedException("Line.StartPoint");
				fStartPoint = value;
			}
		}

		/// <summary>
		/// point from which the line is drawn - actually = original one translated, rotated and scaled
		/// </summary>
		[XmlIgnore]
		public Point ActualStartPoint
		{
			// Recomputed on each read; with no transform set, the stored point is returned
			// unchanged.
			get { return IsAnyTransformSet ? TransformGroup.Transform(this.StartPoint) : StartPoint; }
		}

		/// <summary>
		/// point to which the line is drawn originally
		/// </summary>
		public Point EndPoint
		{
			get { return fEndPoint; }
			set 
			{
				if (Freezed) ThrowPropertiesFreezedException("Line.EndPoint");
				fEndPoint = value;
			}
		}

		/// <summary>
		/// point to which the line is drawn - actually = original one translated, rotated and scaled
		/// </summary>
		[XmlIgnore]
		public Point ActualEndPoint
		{
			get { return IsAnyTransformSet ? TransformGroup.Transform(EndPoint) : EndPoint; }
		}
		#endregion
	}
}
