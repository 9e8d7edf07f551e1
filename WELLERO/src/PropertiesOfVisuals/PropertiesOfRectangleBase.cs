/*
 * Abstract base for visuals laid out by two corners, Left/Top and Right/Bottom, which may be
 * stored in either order. Rectangle orders the raw values into a Rect, and BoundingRect returns
 * it. The Actual* properties map the two corners through TransformGroup when IsAnyTransformSet is
 * true. ActualRectangle orders those mapped values and is used by Contains for hit testing.
 * GetObjectData and the deserialization constructor store the four values under matching key
 * names. Each corner setter checks Freezed before it assigns.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.Linq;
using
    System.Runtime.Serialization;
using System.Security.Permissions;

namespace WELLERO.PropertiesOfVisuals
{
    [Serializable]
    public abstract class PropertiesOfRectangleBase : PropertiesOfVisual
    {
        #region Object deserialization ctor
        /// <summary>
        /// Reads the four keys that GetObjectData writes; the names must match exactly, but the
        /// order does not matter because values are looked up by key.
        /// </summary>
        protected PropertiesOfRectangleBase(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Left = info.GetDouble("Left");
            Right = info.GetDouble("Right");
            Top = info.GetDouble("Top");
            Bottom = info.GetDouble("Bottom");
        }
        #endregion

        #region Default ctor
        protected PropertiesOfRectangleBase()
        {
        }
        #endregion

        #region Init ctor
        /// <summary>
        /// Short form with null shape and group names, visible by default.
        /// </summary>
        protected PropertiesOfRectangleBase(Pen pen, Brush brush,
            double left, double top, double right, double bottom, int id)
            : this(pen, brush, left, top, right, bottom, null, null, true, id)
        {
        }

        protected PropertiesOfRectangleBase(Pen pen, Brush brush,
            double left, double top, double right, double bottom, 
            string shapeName, string groupName, bool visible, int id)
            : base(pen, brush, shapeName, groupName, visible, id)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
        #endregion
        #region Serialization
        // deserialization is done in deserialization ctor

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Base state is written first, then the four raw corners; the Actual* values are
            // derived and not stored.
            base.GetObjectData(info, context);
            info.AddValue("Left", Left);
            info.AddValue("Right", Right);
            info.AddValue("Top", Top);
            info.AddValue("Bottom", Bottom);
        }
        #endregion
        #region PropertiesOfVisual Members
        public override bool Contains(Point p)
        {
            // Hit test: true when the point lies inside the rectangle or on its outline as stroked
            // by ActualPen. The rectangle is built from the transformed corners, so it stays
            // axis-aligned even under rotation.
            RectangleGeometry rg = new RectangleGeometry(ActualRectangle);
            return (rg.FillContains(p) || rg.StrokeContains(ActualPen, p));
        }

        public override Rect BoundingRect
        {
            get
            {
                // return unrotated, unmirrored, unscaled, untranlsated rect
                return Rectangle;
            }
        }
        #endregion

        #region Public functions

        double fLeft;
        public double Left
        {
            get { return fLeft; }
            set
            {
                if (Freezed) ThrowPropertiesFreezedException("PropertiesOfRectangleBase.Left");
                fLeft = value;
            }
        }

        [XmlIgnore]
        public double ActualLeft { get { return IsAnyTransformSet ? ActualTopLeft.X : Left; } }

        double fTop;
        public double Top
        {
            get { return fTop; }
            set
            {
                if (Freezed) ThrowPropertiesFreezedException("PropertiesOfRectangleBase.Top");
                fTop = value;
            }
        }

        [XmlIgnore]
        public double ActualTop { get { return IsAnyTransformSet ? ActualTopLeft.Y : Top; } }

        double fRight;
        public double Right
        {
            get { return fRight; }
            set
            {
                if (Freezed) ThrowPropertiesFreezedException("PropertiesOfRectangleBase.Right");
                fRight = value;

            }
        }

        [XmlIgnore]
        public double ActualRight { get { return IsAnyTransformSet ? ActualBottomRight.X : Right; } }

        double fBottom;
        public double Bottom
        {
            get { return fBottom; }
            set
            {
                if (Freezed) ThrowPropertiesFreezedException("PropertiesOfRectangleBase.Bottom");
                fBottom = value;
            }
        }

        [XmlIgnore]
        public double ActualBottom { get { return IsAnyTransformSet ? ActualBottomRight.Y : Bottom; } }
        #endregion

        #region Private functions
        /// <summary>
        /// Only these two corners are mapped. For example, a 90° rotation about the origin maps
        /// (0,0)-(10,5) to (0,0) and (-5,10), and ActualRectangle then spans x=-5, y=0, width 5,
        /// height 10.
        /// </summary>
        Point ActualTopLeft { get { return TransformGroup.Transform(new Point(Left, Top)); } }
        Point ActualBottomRight { get { return TransformGroup.Transform(new Point(Right, Bottom)); } }

        [XmlIgnore]
        public Rect Rectangle
        {
            get
            {
                double x, y, width, height;

                // Orders the raw values without changing them: Left=30, Right=10 gives x=10,
                // width=20, so width and height are never negative.
                if (Left <= Right)
                {
                    x = Left;
                    width = Right - Left;
                }
                else
                {
                    x = Right;
                    width = Left - Right;
                }

                if (Top <= Bottom)
                {
                    y = Top;
                    height = Bottom - Top;
                }
                else
                {
                    y = Bottom;
                    height = Top - Bottom;
                }

                return new Rect(x, y, width, height);
            }
        }

        [XmlIgnore]
        public Rect ActualRectangle
        {
            get
            {
                double x, y, width, height;

                // Same ordering, but on transformed corners, which rotation or mirroring may have
                // swapped.
                if (ActualLeft <= ActualRight)
                {
                    x = ActualLeft;
                    width = ActualRight - ActualLeft;
                }
                else
                {
                    x = ActualRight;
                    width = ActualLeft - ActualRight;
                }

                if (ActualTop <= ActualBottom)
                {
                    y = ActualTop;
                    height = ActualBottom - ActualTop;
                }
                else
                {
                    y = ActualBottom;
                    height = ActualTop - ActualBottom;
                }

                return new Rect(x, y, width, height);
            }
        }

        /// <summary>
        /// Unlike Rectangle, this rewrites the stored corners so that Left&lt;=Right and
        /// Top&lt;=Bottom. It uses the setters, so the Freezed check applies, and Rectangle returns
        /// the same Rect before and after.
        /// </summary>
        public override void Normalize()
        {
            double t;
            if (Left > Right)
            {
                t = Left;
                Left = Right;
                Right = t;
            }
            if (Top > Bottom)
            {
                t = Top;
                Top = Bottom;
                Bottom = t;
            }
        }
        #endregion
    }

}
