/*
 * Holds the corner radii of a rounded rectangle on top of the edges kept by
 * PropertiesOfRectangleBase, and turns them into display-only or editable rectangle visuals. It
 * also carries a small XML wrapper for saving and loading one shared brush on its own.
 * PropertiesOfRectangle stores, serializes and clones RadiusX and RadiusY, and their Actual
 * versions follow only the inherited Scale. SharedBrushSerializationHelper writes its Brush to a
 * file with XmlSerializer and reads one back from a ResourceDescriptor stream, failing when
 * nothing is read.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Runtime.Serialization;
using System.Security.Permissions;
using WELLERO.Visuals;
using WELLERO.Visuals.DisplayOnly;
using WELLERO.Visuals.Editable;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Utils.IO;

namespace WELLERO.PropertiesOfVisuals
{
	/// <summary>
	/// Helper class - used when serializing/deserializing SharedBrush
	/// </summary>
	[XmlRoot("SharedBrush")]
	[XmlInclude(typeof(SolidColorBrush))]
	[XmlInclude(typeof(MatrixTransform))]
	public class SharedBrushSerializationHelper
	{
		#region==========  fields  =========================
		/// <summary>
		/// The brush to persist. The XmlInclude attributes on the class let XmlSerializer write and
		/// read a SolidColorBrush behind this Brush-typed property, and a MatrixTransform behind
		/// any Transform-typed member.
		/// </summary>
		private Brush fBrush;
		#endregion
		
		#region==========  constructor  ====================
		public SharedBrushSerializationHelper()
		{
		}
		#endregion

		#region==========  properties  =====================
		public Brush Brush
		{
			get { return fBrush; }
			set { if (this.fBrush != value) fBrush = value; }
		}
		#endregion

		#region==========  event handlers  ================
		#endregion

		#region==========  public/protected methods  ======
		public void XmlSerialize(string filePath)
		{
			// FileMode.Create replaces any existing file at filePath. FileShare.None keeps other
			// openers out until the write completes.
			XmlSerializer serializer = new XmlSerializer(typeof(SharedBrushSerializationHelper));
			using (Stream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
					serializer.Serialize(stream, this);
		}

		public static SharedBrushSerializationHelper XmlDeserialize(ResourceDescriptor resDes)
		{
			SharedBrushSerializationHelper helper;
			XmlSerializer serializer = new XmlSerializer(typeof(SharedBrushSerializationHelper));
			// DTD processing is prohibited and no resolver is set, so the document cannot pull in
			// a DTD or external entities while it is read.
			XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using (Stream stream = resDes.GetStream())
			using (XmlReader reader = XmlReader.Create(stream, settings))
				helper = (SharedBrushSerializationHelper)serializer.Deserialize(reader);

			// Malformed XML already throws from Deserialize. A null result is turned into an
			// exception naming the resource, so a returned helper is never null.
			if (helper == null)
			{
				string message = "SharedBrushSerializationHelper.XmlDeserialize: invalid xml data file - '" + resDes + "'";
				throw new Exception(message);
			}
			return helper;
		}
		#endregion
	}

	/// <summary>
	/// Possible Rectangle Properties
	/// </summary>
	[Serializable]
	public class PropertiesOfRectangle : PropertiesOfRectangleBase
	{
		#region==========  fields  =========================
		private double fRadiusX;
		private double fRadiusY;
		#endregion

		#region==========  constructors  ===================
		/// <summary>
		/// Reads the radii under the keys GetObjectData writes; the edges are restored by the base
		/// constructor.
		/// </summary>
		protected PropertiesOfRectangle(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			this.RadiusX = info.GetDouble("RadiusX");
			this.RadiusY = info.GetDouble("RadiusY");
		}
		
		public PropertiesOfRectangle()
		{ }

		public PropertiesOfRectangle(Pen pen, Brush brush, double left, double top, double right, double bottom, double radiusX, double radiusY, int id)
			: this(pen, brush, left, top, right, bottom, radiusX, radiusY, null, null, true, id)
		{ }

		/// <summary>
		/// Edges arrive as left, top, right and bottom rather than as a size, and the base keeps
		/// them.
		/// </summary>
		public PropertiesOfRectangle(Pen pen, Brush brush, double left, double top, double right, double bottom, double radiusX, double radiusY, string shapeName, string groupName, bool visible, int id)
			: base(pen, brush, left, top, right, bottom, shapeName, groupName, visible, id)
		{
			this.RadiusX = radiusX;
			this.RadiusY = radiusY;
		}
		#endregion

		#region==========  serialization  ==================
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("RadiusX", this.RadiusX);
			info.AddValue("RadiusY", this.RadiusY);
		}
		#endregion

		#region==========  creation  =======================
		/// <summary>
		/// factory method for creating any resulting Rectangle object
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public override T CreateVisual<T>()
		{
			// As for the other shapes, any T that DisplayOnlyRectangle is assignable to takes the
			// first branch. Both kinds receive the unscaled radii, with Scale copied separately
			// onto their Properties before RefreshDrawing(false).
			if (typeof(T).IsAssignableFrom(typeof(DisplayOnlyRectangle)))
			{
				var dorect = new DisplayOnlyRectangle(Pen, Brush, Left, Top, Right, Bottom, RadiusX, RadiusY, ShapeName, GroupName, this.Visible);
				dorect.Properties.Scale = this.Scale;
				dorect.Properties.TranslateVector = this.TranslateVector;
				dorect.Properties.SetRotate(RotateAngle, RotateOrigin);
				dorect.Properties.SetMirror(this.MirrorType, MirrorOrigin);
				dorect.Properties.IsAntiAliased = this.IsAntiAliased;
				dorect.Properties.SharedBrushName = this.SharedBrushName;
				dorect.Properties.SharedPenName = this.SharedPenName;
				dorect.RefreshDrawing(false);
				return dorect as T;
			}
			else if (typeof(T).IsAssignableFrom(typeof(EditableRectangle)))
			{
				var edrect = new EditableRectangle(Pen, Brush, Left, Top, Right, Bottom, RadiusX, RadiusY, ShapeName, GroupName, this.Visible);
				edrect.Properties.Scale = this.Scale;
				edrect.Properties.TranslateVector = this.TranslateVector;
				edrect.Properties.SetRotate(RotateAngle, RotateOrigin);
				edrect.Properties.SetMirror(this.MirrorType, MirrorOrigin);
				edrect.Properties.IsAntiAliased = this.IsAntiAliased;
				edrect.Properties.SharedBrushName = this.SharedBrushName;
				edrect.Properties.SharedPenName = this.SharedPenName;
				edrect.RefreshDrawing(false);
				return edrect as T;
			}
			else
			{
				string message = "PropertiesOfRectangle.Create<T> invalid type argument passed. Type " + typeof(T) + " is not correct.";
				throw new System.Exception(message);
			}
		}

		public override PropertiesOfVisual Clone()
		{
			return CloneAsPropertiesOfRectangle();
		}

		public PropertiesOfRectangle CloneAsPropertiesOfRectangle()
		{
			#region==========  CloneCurrentValue is used!  =================
			//
			// NOTE THAT USAGE OF CloneCurrentValue is VERy IMPORTANT HERE for all components (possibly) have been changed since serialization started
			// 
			#endregion
			PropertiesOfRectangle clone = new PropertiesOfRectangle(Pen.CloneCurrentValue(),
																	Brush.CloneCurrentValue(),
																	Left, Top, Right, Bottom, RadiusX, RadiusY,
																	ShapeName, GroupName, Visible, ID);
			// Pen and Brush were copied above through CloneCurrentValue, while edges and radii are
			// doubles and copy by value.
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
		#endregion

		#region==========  properties  =====================
		/// <summary>
		/// x-radii needed for rectangle corners rounding
		/// </summary>
		public double RadiusX
		{
			get { return fRadiusX; }
			set 
			{
				// Throws while Freezed. The constructors and deserialization also set the radius
				// through here.
				if (Freezed) ThrowPropertiesFreezedException("Rectangle.RadiusX");
				fRadiusX = value;
			}
		}

		/// <summary>
		/// x-radii needed for rectangle corners rounding scaled if needed
		/// </summary>
		public double ActualRadiusX
		{
			// Only Scale changes the radius; translation and rotation leave it alone. RadiusX 5
			// with Scale 2 gives 10, and with no scale set the stored 5 comes back.
			get { return IsScaleSet ? RadiusX * Scale : RadiusX; }
		}

		/// <summary>
		/// y-radii needed for rectangle corners rounding
		/// </summary>
		public double RadiusY
		{
			get { return fRadiusY; }
			set 
			{
				if (Freezed) ThrowPropertiesFreezedException("Rectangle.RadiusY");
				fRadiusY = value;
			}
		}

		/// <summary>
		/// y-radii needed for rectangle corners rounding scaled if needed
		/// </summary>
		public double ActualRadiusY
		{
			// Same rule as ActualRadiusX, applied to the vertical radius.
			get { return IsScaleSet ? RadiusY * Scale : RadiusY; }
		}
		#endregion
	}
}
