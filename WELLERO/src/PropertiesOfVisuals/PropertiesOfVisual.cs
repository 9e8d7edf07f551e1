using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Serialization;
using Utils.IO;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.PropertiesOfVisuals
{
	/// <summary>
	/// Base of the properties of every visual: pen, brush, names, visibility and the transforms
	/// (translate, rotate, mirror, then scale) applied when the visual is drawn. Geometry setters of
	/// the subclasses and Pen, Brush, ShapeName, GroupName and Visible throw while Freezed; the
	/// transform settings may be changed at any time.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(SolidColorBrush))]
	[XmlInclude(typeof(MatrixTransform))]
	public abstract class PropertiesOfVisual : ISerializable, INotifyPropertyChanged
	{
		/// <summary>
		/// Folders, relative to the library root, holding the shared brushes and pens as
		/// "&lt;name&gt;.xml".
		/// </summary>
		private const string SharedBrushesRelativeDir = "SharedProperties\\Brushes";
		private const string SharedPensRelativeDir = "SharedProperties\\Pens";

		#region==========  fields  =========================
		private Pen fPen;
		private Brush fBrush;
		private string fShapeName;
		private string fGroupName;
		private bool fVisible = true;
		private int fID;
		private double fScale = 1.0;
		private Vector fTranslateVector;
		private double fRotateAngle;
		private Point fRotateOrigin;
		private MirrorType fMirrorType = MirrorType.None;
		private Point fMirrorOrigin;
		private bool fIsAntiAliased = true;
		private string fSharedBrushName;
		private string fSharedPenName;
		private bool fFreezed;
		#endregion

		#region==========  constructors  ===================
		protected PropertiesOfVisual()
		{
		}

		protected PropertiesOfVisual(Pen pen, Brush brush, string shapeName, string groupName, bool visible, int id)
		{
			fPen = pen;
			fBrush = brush;
			fShapeName = shapeName;
			fGroupName = groupName;
			fVisible = visible;
			fID = id;
		}

		/// <summary>
		/// Pen and Brush travel as XAML text. Freezed is not stored, so the subclasses can restore
		/// their geometry through their guarded setters.
		/// </summary>
		protected PropertiesOfVisual(SerializationInfo info, StreamingContext context)
		{
			fPen = (Pen)FromXaml(info.GetString("Pen"));
			fBrush = (Brush)FromXaml(info.GetString("Brush"));
			fShapeName = info.GetString("ShapeName");
			fGroupName = info.GetString("GroupName");
			fVisible = info.GetBoolean("Visible");
			fID = info.GetInt32("ID");
			fScale = info.GetDouble("Scale");
			fTranslateVector = new Vector(info.GetDouble("TranslateX"), info.GetDouble("TranslateY"));
			fRotateAngle = info.GetDouble("RotateAngle");
			fRotateOrigin = new Point(info.GetDouble("RotateOriginX"), info.GetDouble("RotateOriginY"));
			fMirrorType = (MirrorType)info.GetInt32("MirrorType");
			fMirrorOrigin = new Point(info.GetDouble("MirrorOriginX"), info.GetDouble("MirrorOriginY"));
			fIsAntiAliased = info.GetBoolean("IsAntiAliased");
			fSharedBrushName = info.GetString("SharedBrushName");
			fSharedPenName = info.GetString("SharedPenName");
		}
		#endregion

		#region==========  serialization  ==================
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Pen", ToXaml(fPen));
			info.AddValue("Brush", ToXaml(fBrush));
			info.AddValue("ShapeName", fShapeName);
			info.AddValue("GroupName", fGroupName);
			info.AddValue("Visible", fVisible);
			info.AddValue("ID", fID);
			info.AddValue("Scale", fScale);
			info.AddValue("TranslateX", fTranslateVector.X);
			info.AddValue("TranslateY", fTranslateVector.Y);
			info.AddValue("RotateAngle", fRotateAngle);
			info.AddValue("RotateOriginX", fRotateOrigin.X);
			info.AddValue("RotateOriginY", fRotateOrigin.Y);
			info.AddValue("MirrorType", (int)fMirrorType);
			info.AddValue("MirrorOriginX", fMirrorOrigin.X);
			info.AddValue("MirrorOriginY", fMirrorOrigin.Y);
			info.AddValue("IsAntiAliased", fIsAntiAliased);
			info.AddValue("SharedBrushName", fSharedBrushName);
			info.AddValue("SharedPenName", fSharedPenName);
		}

		private static string ToXaml(object value)
		{
			return value == null ? null : XamlWriter.Save(value);
		}

		private static object FromXaml(string xaml)
		{
			return string.IsNullOrEmpty(xaml) ? null : XamlReader.Parse(xaml);
		}
		#endregion

		#region==========  abstract members  ===============
		/// <summary>
		/// Creates the display-only or editable visual (T) drawing these properties.
		/// </summary>
		public abstract T CreateVisual<T>() where T : class;

		public abstract PropertiesOfVisual Clone();

		/// <summary>
		/// True when p, in drawn (transformed) coordinates, hits the shape.
		/// </summary>
		public abstract bool Contains(Point p);

		/// <summary>
		/// Untransformed bounds of the shape.
		/// </summary>
		[XmlIgnore]
		public abstract Rect BoundingRect { get; }

		/// <summary>
		/// Puts the stored geometry in canonical order; nothing to do by default.
		/// </summary>
		public virtual void Normalize()
		{
		}
		#endregion

		#region==========  change notification  ==========
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Detaches the handlers of the visuals that showed these properties before, so only the
		/// visual that takes them next redraws on changes. Other subscribers stay.
		/// </summary>
		public void RemovePreviousHandlerForDisplayOnlyVisual()
		{
			if (PropertyChanged == null)
				return;
			foreach (Delegate d in PropertyChanged.GetInvocationList())
			{
				if (d.Target is DisplayOnlyVisual)
					PropertyChanged -= (PropertyChangedEventHandler)d;
			}
		}
		#endregion

		#region==========  freezing  =======================
		[XmlIgnore]
		public bool Freezed
		{
			get { return fFreezed; }
			set { fFreezed = value; }
		}

		public void Freeze()
		{
			fFreezed = true;
		}

		public void Unfreeze()
		{
			fFreezed = false;
		}

		protected void ThrowPropertiesFreezedException(string propertyName)
		{
			throw new PropertiesFreezedException("Property '" + propertyName + "' cannot be set while the properties are freezed.")
			{
				AccessedPropertyName = propertyName
			};
		}
		#endregion

		#region==========  properties  =====================
		public Pen Pen
		{
			get { return fPen; }
			set
			{
				if (Freezed) ThrowPropertiesFreezedException("PropertiesOfVisual.Pen");
				fPen = value;
				OnPropertyChanged("Pen");
			}
		}

		public Brush Brush
		{
			get { return fBrush; }
			set
			{
				if (Freezed) ThrowPropertiesFreezedException("PropertiesOfVisual.Brush");
				fBrush = value;
				OnPropertyChanged("Brush");
			}
		}

		public string ShapeName
		{
			get { return fShapeName; }
			set
			{
				if (Freezed) ThrowPropertiesFreezedException("PropertiesOfVisual.ShapeName");
				fShapeName = value;
				OnPropertyChanged("ShapeName");
			}
		}

		public string GroupName
		{
			get { return fGroupName; }
			set
			{
				if (Freezed) ThrowPropertiesFreezedException("PropertiesOfVisual.GroupName");
				fGroupName = value;
				OnPropertyChanged("GroupName");
			}
		}

		public bool Visible
		{
			get { return fVisible; }
			set
			{
				if (Freezed) ThrowPropertiesFreezedException("PropertiesOfVisual.Visible");
				fVisible = value;
				OnPropertyChanged("Visible");
			}
		}

		public int ID
		{
			get { return fID; }
			set { fID = value; }
		}

		/// <summary>
		/// Uniform scale applied last, about (0,0); 1 means none.
		/// </summary>
		public double Scale
		{
			get { return fScale; }
			set
			{
				fScale = value;
				OnPropertyChanged("Scale");
			}
		}

		[XmlIgnore]
		public bool IsScaleSet
		{
			get { return fScale != 1.0; }
		}

		public Vector TranslateVector
		{
			get { return fTranslateVector; }
			set
			{
				fTranslateVector = value;
				OnPropertyChanged("TranslateVector");
			}
		}

		public double RotateAngle
		{
			get { return fRotateAngle; }
			set { fRotateAngle = value; }
		}

		/// <summary>
		/// Centre of the rotation, in translated but unscaled coordinates.
		/// </summary>
		public Point RotateOrigin
		{
			get { return fRotateOrigin; }
			set { fRotateOrigin = value; }
		}

		public void SetRotate(double angle, Point origin)
		{
			fRotateAngle = angle;
			fRotateOrigin = origin;
			OnPropertyChanged("RotateAngle");
		}

		public MirrorType MirrorType
		{
			get { return fMirrorType; }
			set { fMirrorType = value; }
		}

		/// <summary>
		/// Centre of the mirror, in translated but unscaled coordinates.
		/// </summary>
		public Point MirrorOrigin
		{
			get { return fMirrorOrigin; }
			set { fMirrorOrigin = value; }
		}

		public void SetMirror(MirrorType mirrorType, Point origin)
		{
			fMirrorType = mirrorType;
			fMirrorOrigin = origin;
			OnPropertyChanged("MirrorType");
		}

		[XmlIgnore]
		public bool IsAnyTransformSet
		{
			get
			{
				return IsScaleSet || fTranslateVector.X != 0 || fTranslateVector.Y != 0
					|| fRotateAngle != 0 || fMirrorType != MirrorType.None;
			}
		}

		/// <summary>
		/// Translate, rotate about RotateOrigin, mirror about MirrorOrigin, then scale; a new group
		/// on each read.
		/// </summary>
		[XmlIgnore]
		public TransformGroup TransformGroup
		{
			get
			{
				TransformGroup tg = new TransformGroup();
				tg.Children.Add(new TranslateTransform(fTranslateVector.X, fTranslateVector.Y));
				tg.Children.Add(new RotateTransform(fRotateAngle, fRotateOrigin.X, fRotateOrigin.Y));
				double mx = (fMirrorType & MirrorType.LeftToRight) != 0 ? -1 : 1;
				double my = (fMirrorType & MirrorType.TopToBottom) != 0 ? -1 : 1;
				tg.Children.Add(new ScaleTransform(mx, my, fMirrorOrigin.X, fMirrorOrigin.Y));
				tg.Children.Add(new ScaleTransform(fScale, fScale));
				return tg;
			}
		}

		public bool IsAntiAliased
		{
			get { return fIsAntiAliased; }
			set { fIsAntiAliased = value; }
		}

		public string SharedBrushName
		{
			get { return fSharedBrushName; }
			set { fSharedBrushName = value; }
		}

		public string SharedPenName
		{
			get { return fSharedPenName; }
			set { fSharedPenName = value; }
		}

		/// <summary>
		/// The pen as drawn: its thickness multiplied by Scale.
		/// </summary>
		[XmlIgnore]
		public Pen ActualPen
		{
			get
			{
				if (fPen == null || !IsScaleSet)
					return fPen;
				Pen pen = fPen.CloneCurrentValue();
				pen.Thickness = fPen.Thickness * fScale;
				return pen;
			}
		}

		[XmlIgnore]
		public double ActualPenThickness
		{
			get { return fPen == null ? 0 : fPen.Thickness * fScale; }
		}

		/// <summary>
		/// Multiplies the pen thickness by factor, for a shape resized by that factor. The pen is
		/// replaced by a copy, since the same pen object may be shared with other properties.
		/// </summary>
		public void ScalePenThickness(double factor)
		{
			if (fPen == null)
				return;
			Pen pen = fPen.CloneCurrentValue();
			pen.Thickness = pen.Thickness * factor;
			Pen = pen;
		}

		/// <summary>
		/// Replaces Brush and Pen with the shared ones named by SharedBrushName/SharedPenName,
		/// read from the library that libraryRoot points into.
		/// </summary>
		public void ApplySharedProperties(ResourceDescriptor libraryRoot)
		{
			if (!string.IsNullOrEmpty(SharedBrushName))
				Brush = SharedBrushSerializationHelper.XmlDeserialize(
					libraryRoot.RootClone(SharedBrushesRelativeDir + "\\" + SharedBrushName + ".xml")).Brush;
			if (!string.IsNullOrEmpty(SharedPenName))
				Pen = SharedPenSerializationHelper.XmlDeserialize(
					libraryRoot.RootClone(SharedPensRelativeDir + "\\" + SharedPenName + ".xml")).Pen;
		}
		#endregion
	}
}
