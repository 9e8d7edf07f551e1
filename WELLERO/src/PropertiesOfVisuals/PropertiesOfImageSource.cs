/*
 * Holds the settings for an image drawn into a rectangle, and turns them into a display visual or
 * a copy. CreateVisual builds a DisplayOnlyImageSource from the pen, image and corner values. It
 * then copies the scale, translation, rotation, mirror, anti-aliasing and shared brush and pen
 * names onto the new visual's Properties, and redraws it. CloneAsPropertiesOfImageSource does the
 * same copying into a new PropertiesOfImageSource. The pen is cloned, but the ImageSource
 * reference is shared between original and copy.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.IO;
using
    System.Runtime.Serialization;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.PropertiesOfVisuals
{
    [Serializable]
    public class PropertiesOfImageSource: PropertiesOfRectangleBase
    {
        #region Default ctor
        public PropertiesOfImageSource()
        {
        }
        #endregion

        #region Init ctor
        /// <summary>
        /// Short form that leaves the shape and group names null and makes the image visible.
        /// </summary>
        public PropertiesOfImageSource(Pen pen, ImageSource imageSource,
            double left, double top, double right, double bottom, int id)
            : this(pen, imageSource, left, top, right, bottom, null, null, true, id)
        {
        }

        public PropertiesOfImageSource(Pen pen, ImageSource imageSource,
            double left, double top, double right, double bottom, 
            string shapeName, string groupName, bool visible, int id)
            : base(pen, null, left, top, right, bottom, shapeName, groupName, visible, id)
        {
            ImageSource = imageSource;
        }
        #endregion
        #region PropertiesOfVisual Members
        public override T CreateVisual<T>()
        {
            // T may be DisplayOnlyImageSource or any type it can be assigned to, so asking for one
            // of its base types also succeeds; a derived or unrelated type goes to the exception
            // branch.
            if (typeof(T).IsAssignableFrom(typeof(DisplayOnlyImageSource)))
            {

                DisplayOnlyImageSource p = new DisplayOnlyImageSource(Pen, ImageSource,
                    Left, Top, Right, Bottom, ShapeName, GroupName, Visible);
                // The constructor takes no transform state, so scale, translation, rotation and
                // mirror are copied onto the new visual's properties afterwards, each origin
                // paired with its angle or mirror type.
                p.Properties.Scale = Scale;
                p.Properties.TranslateVector = TranslateVector;
                p.Properties.SetRotate(RotateAngle, RotateOrigin);
                p.Properties.SetMirror(MirrorType, MirrorOrigin);
                p.Properties.IsAntiAliased = IsAntiAliased;
                p.Properties.SharedBrushName = SharedBrushName;
                p.Properties.SharedPenName = SharedPenName;
                // Called after every property has been copied, so the drawing is built from the
                // final values.
                p.RefreshDrawing(false);
                return p as T;
            }
            else
            {
                string s = "PropertiesOfImageSource.Create<T> invalid type argument passed. Type " +
                    typeof(T) + " is not correct.";
                throw new Exception(s);
            }
        }

        public override PropertiesOfVisual Clone()
        {
            return CloneAsPropertiesOfImageSource();
        }

        #endregion

        #region Public functions
        public PropertiesOfImageSource CloneAsPropertiesOfImageSource()
        {
            // CloneCurrentValue gives the copy its own Pen, so editing it leaves this object's pen
            // unchanged; a null Pen would raise a NullReferenceException here. ID is kept, so the
            // copy carries the same identifier.
            PropertiesOfImageSource p = new PropertiesOfImageSource(Pen.CloneCurrentValue(), ImageSource,
                Left, Top, Right, Bottom, ShapeName, GroupName, Visible, ID);
            p.Scale = Scale;
            p.TranslateVector = TranslateVector;
            p.SetRotate(RotateAngle, RotateOrigin);
            p.SetMirror(MirrorType, MirrorOrigin);
            p.IsAntiAliased = IsAntiAliased;
            p.SharedBrushName = SharedBrushName;
            p.SharedPenName = SharedPenName;
            // Copied last: the setters shown here check Freezed before assigning, so freezing the
            // copy earlier could stop the assignments above.
            p.Freezed = Freezed;
            return p;
        }

        ImageSource fImageSource;
        /// <summary>
        /// Image drawn in the rectangle; like the other setters, it checks Freezed before storing
        /// the new value.
        /// </summary>
        public ImageSource ImageSource
        {
            get { return fImageSource; }
            set
            {
                if (Freezed) ThrowPropertiesFreezedException("PropertiesOfImageSource.ImageSource");
                fImageSource = value;
            }
        }
        #endregion
    }

}
