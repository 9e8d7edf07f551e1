/*
 * Holds the vector elements of a drawing and answers hit-test queries against them, with points
 * given in fixed coordinates. Replacing the collection, or adding, removing or clearing its items,
 * raises PropertyChanged for "VectorElements". Each query walks elements in collection order and
 * skips those that are not visible or whose fixed bounding rect misses the point, then inspects
 * their sub-elements. Visual selection maps the point back through the preset transforms built by
 * CalcInversedTransform. Clickable selection and cursor data test only bounding rects.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;

using WELLERO.PropertiesOfVisuals;
using WELLERO.VectorSubElements;

using Utils;
using Utils.Extensions;
using Utils.Localisation;

namespace WELLERO.Model
{
	public class VDProperties : INotifyPropertyChanged
    {
        #region INotifyChanged members

        public event PropertyChangedEventHandler PropertyChanged;


        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Calls are compiled only in DEBUG builds; it throws when TypeDescriptor finds no property
        /// of that name on this object.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = WELLERO_Res.InvalidPropertyName + propertyName;

                throw new Exception(msg);
            }
        }
        #endregion

        public VDProperties()
        {
            VectorElements = new ObservableCollection<VEInVDProperties>();
			// From here on, item adds, removes and Clear on this collection are forwarded as a
			// "VectorElements" change of this object.
			VectorElements.CollectionChanged += VectorElements_CollectionChanged;
        }

        /// <summary>
        /// Each element's own Clear runs while it is still in the collection; the collection Clear
        /// then raises a single reset notification.
        /// </summary>
        public void Clear()
        {
            foreach (var ve in VectorElements)
                ve.Clear();
            VectorElements.Clear();
        }

        #region Properties

		ObservableCollection<VEInVDProperties> fVectorElements;
        public ObservableCollection<VEInVDProperties> VectorElements
        {
            get
            {
                return fVectorElements;
            }
            set
            {
                // Assigning the same instance raises no notification.
                if (fVectorElements == value)
                    return;
                fVectorElements = value;
                OnPropertyChanged("VectorElements");
            }
        }
		void VectorElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged("VectorElements");
		}

		#endregion

		#region Extenders

        public void AddVEInVDProperties(VEInVDProperties veInVDToAdd)
		{
			VectorElements.Add(veInVDToAdd);
		}

        #region SelectVisualUnderPoint

        /// <summary>
        /// Result of a selection: VE and VSE identify the hit element and sub-element, and
        /// PropertiesOfVisual is the visual containing the point, or null from
        /// SelectClickableUnderPoint.
        /// </summary>
        public class SelectorHelper
        {
            public PropertiesOfVisual PropertiesOfVisual { get; set; }

            public VSEInVEProperties VSE { get; set; }

            public VEInVDProperties VE { get; set; }
        }

        /// <summary>
        /// Returns the first match, or null. Elements are tried in forward order, but sub-elements
        /// in reverse, so within one element the last-listed sub-element containing the point wins.
        /// </summary>
        public SelectorHelper SelectVisualUnderPoint(Point point)// in fixed coordinates
        {
			foreach (VEInVDProperties ve in VectorElements)
			{
				if (!ve.Visible)
					continue;

                if (!ve.FixedBoundingRect.Contains(point))
                    continue;

                foreach (VSEInVEProperties vse in ve.VE.VectorSubElements.Reverse<VSEInVEProperties>())
                {
                    if (!vse.FixedBoundingRect.Contains(point))
                        continue;
                    if (!vse.ActualIsVisible(ve.VE.GetCurrentPreset()))
                        continue;

                    // changes in default preset 
                    Preset defaultPreset = ve.VE.GetDefaultPreset();
                    // The default preset's change is the baseline transform for this sub-element.
                    var changesInDefaultPreset = defaultPreset.GetChangeFor(vse.Name);
                    // The pivot for rotation and mirroring is the centre of the untransformed
                    // bounding rect, shifted by the preset translation; for example, rect
                    // (10,10,20,40) has centre (20,30), and translate (5,-5) gives pivot (25,25).
                    var vsCenterPoint = vse.VSE.BoundingRect.GetCenterPoint();
                    vsCenterPoint.Offset(changesInDefaultPreset.TranslateX, changesInDefaultPreset.TranslateY);
                    GeneralTransform inversedTransform = CalcInversedTransform(changesInDefaultPreset, vsCenterPoint);

                    // changes in current preset
                    var currentPreset = ve.VE.GetCurrentPreset();
                    // A change in the current preset replaces the default transform rather than
                    // composing with it.
                    if (currentPreset != null)
                    {
                        var changes = currentPreset.GetChangeFor(vse.Name);
                        if (changes != null)
                        {
                            vsCenterPoint = vse.VSE.BoundingRect.GetCenterPoint();
                            vsCenterPoint.Offset(changes.TranslateX, changes.TranslateY);

                            inversedTransform = CalcInversedTransform(changes, vsCenterPoint);
                        }
                    }

                    double tX = ve.TranslateX;
                    double tY = ve.TranslateY;
                    // The element's own translation is removed first, then the inverse preset
                    // transform maps the point into the sub-element's untransformed space; for
                    // example, point (100,50) with element translate (30,20) becomes (70,30)
                    // before inversion.
                    Point pointInVSE = new Point(point.X - tX, point.Y - tY);
                    pointInVSE = inversedTransform.Transform(pointInVSE);
					foreach (PropertiesOfVisual propertyOfVisual in vse.VSE.Properties)
					{
						if (propertyOfVisual.Contains(pointInVSE))
						{
                            return new SelectorHelper
							{
                                PropertiesOfVisual = propertyOfVisual,
								VSE = vse,
								VE = ve,
							};
						}
					}
                }
            }
            return null;
        }

        #endregion

        #region SelectClickableUnderPoint

        /// <summary>
        /// Returns the first visible Clickable sub-element, in forward order, whose fixed rect
        /// contains the point, without any inverse transform; PropertiesOfVisual is left null.
        /// </summary>
        public SelectorHelper SelectClickableUnderPoint(Point point)// in fixed coordinates
        {
            foreach (VEInVDProperties ve in VectorElements)
            {
                if (!ve.Visible)
                    continue;

                if (!ve.FixedBoundingRect.Contains(point))
                    continue;

                foreach (VSEInVEProperties vse in ve.VE.VectorSubElements)
                {
                    if (!vse.FixedBoundingRect.Contains(point))
                        continue;

                    if (!vse.ActualIsVisible(ve.VE.GetCurrentPreset()))
                        continue;
                    if (vse.Type != VectorSubElementType.Clickable)
                        continue;

                    return new SelectorHelper
                    {
                        PropertiesOfVisual = null,
                        VE = ve,
                        VSE = vse,
                    };
                }
            }
            return null;
        }
        #endregion
        #region ElementUnderCursor

        /// <summary>
        /// Either a problem-icon hit, with VE set and one flag true, or a tooltip-only result with
        /// VE null and both flags false.
        /// </summary>
        public class DataOfElementUnderCursor
        {
            public string Tooltip { get; set; }

            public bool IsIconWithConnectionProblem { get; set; }

            public bool IsIconWithBatteryProblem { get; set; }

            public VEInVDProperties VE { get; set; }
        }

        /// <summary>
        /// Problem icons are tested before visibility, so an icon of a hidden element is still hit.
        /// The tooltip carries across elements, so a later element under the point overwrites an
        /// earlier one's.
        /// </summary>
        public DataOfElementUnderCursor GetDataOfElementUnderCursor(Point point, bool considerClickables) // in fixed coordinates
        {
            string tooltip = null;
            foreach (VEInVDProperties ve in VectorElements)
            {
                if (ve.HasProblemWithConnection && ve.RectForConnectionProblemIcon.Contains(point))
                {
                    return new DataOfElementUnderCursor
                    {
                        Tooltip = null,
                        IsIconWithConnectionProblem = true,
                        IsIconWithBatteryProblem = false, 
                        VE = ve,
                    };
                }

                if (ve.HasProblemWithBattery && ve.RectForBatteryProblemIcon.Contains(point))
                {
                    return new DataOfElementUnderCursor
                    {
                        Tooltip = null,
                        IsIconWithConnectionProblem = false,
                        IsIconWithBatteryProblem = true,
                        VE = ve,
                    };
                }

                if (!ve.Visible)
                    continue;

                if (!ve.FixedBoundingRect.Contains(point))
                    continue;

                // The element tooltip is the default; any matching sub-element with its own
                // tooltip overrides it, the last one winning unless a clickable stops the loop.
                if (!ve.VE.ToolTip.IsNullOrEmpty())
                {
                    tooltip = ve.VE.ToolTip.Phrase;
                }
                foreach (VSEInVEProperties vse in ve.VE.VectorSubElements)
                {
                    if (!vse.FixedBoundingRect.Contains(point))
                        continue;

                    if (!vse.ActualIsVisible(ve.VE.GetCurrentPreset()))
                        continue;

                    // With considerClickables false, Clickable sub-elements are ignored entirely,
                    // tooltip included.
                    if (!considerClickables)
						if (vse.Type == VectorSubElementType.Clickable)
							continue;


                    if (!vse.ToolTip.IsNullOrEmpty())
                    {
                        tooltip = vse.ToolTip.Phrase;

                        // With considerClickables true, a clickable that has a tooltip ends the
                        // sub-element loop, so its tooltip wins over later sub-elements.
                        if (considerClickables)
                        {
                            if (vse.Type == VectorSubElementType.Clickable)
                                break; // first clickable has heighest priority
                        }
                    }
                }
                // Each '|' becomes a line break, so "Pump|Running" shows on two lines; repeating
                // this for later elements finds no '|' left in an already converted text.
                if (tooltip != null)
                   tooltip = tooltip.Replace("|", Environment.NewLine);
            }

			return new DataOfElementUnderCursor
			{
				Tooltip = tooltip,
			};
        }
        #endregion

        #region CalcInversedTransform

        /// <summary>
        /// Builds translate, then rotate about the pivot, then mirror as a scale of -1 about the
        /// pivot, and returns the inverse, which undoes these steps in reverse order. Rotation and
        /// ±1 scaling keep the determinant at ±1, so the group is invertible.
        /// </summary>
        private GeneralTransform CalcInversedTransform(PresetVSEChanges changes, Point centerPoint)
        {
            double tY = centerPoint.Y;
            double tX = centerPoint.X;

            // The pivot passed in already includes this translation, so rotation and mirroring act
            // about the moved centre.
            TranslateTransform translateTransform = new TranslateTransform(changes.TranslateX, changes.TranslateY);
            RotateTransform rotateTransform = new RotateTransform(changes.RotateAngle, tX, tY);
            double scaleX = 1.0;
            double scaleY = 1.0;
            switch (changes.Mirror)
            {
                case MirrorType.None:
                    break;
                // LeftToRight flips horizontally about the pivot: x maps to 2·tX − x, so with tX =
                // 25, x = 30 becomes 20.
                case MirrorType.LeftToRight:
                    scaleX = scaleX * (-1.0);
                    break;
                case MirrorType.TopToBottom:
                    scaleY = scaleY * (-1.0);
                    break;
                // Both flips the two axes, which equals a 180° turn about the pivot.
                case MirrorType.Both:
                    scaleX = scaleX * (-1.0);
                    scaleY = scaleY * (-1.0);
                    break;
            }
            ScaleTransform scaleTransform = new ScaleTransform(scaleX, scaleY, tX, tY);
            TransformGroup transformGroup = new TransformGroup()
            {
                Children =
                {
                    translateTransform,
                    rotateTransform,
                    scaleTransform,
                },
            };
            return transformGroup.Inverse;
        }
        #endregion
		#endregion
	}
}
