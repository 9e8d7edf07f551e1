/*
 * Defines a display-only cubic Bezier curve. The constructor first builds the properties object
 * from the four points. It then builds a path geometry with one figure and one cubic segment,
 * hands that geometry to the properties through UpdatePoints, and finally freezes the properties.
 * At draw time the cached geometry gets the properties' current transform group and is drawn with
 * the brush and the actual pen. The curve offers no snapping guidelines.
 */
using System;
using System.Windows;
using System.Windows.Media;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.Transformable;
using WELLERO.Helpers;

namespace WELLERO.Visuals.DisplayOnly
{
    public class DisplayOnlyBezier : DisplayOnlyVisual
    {
        #region Attributes
        /// <summary>
        /// Typed reference to the same object that the base class holds as Properties; the
        /// Properties setter keeps the two in step.
        /// </summary>
        PropertiesOfBezier fProperties;
        /// <summary>
        /// Geometry built once by MakeGeometryFromPoints and reused by every Draw; only its
        /// Transform changes between draws.
        /// </summary>
        PathGeometry iPathGeometry;
        #endregion

        #region constructors
        /// <summary>
        /// Short form: no shape or group name, and visible.
        /// </summary>
        public DisplayOnlyBezier(Pen pen, Brush brush,
            Point startPoint, Point endPoint,
            Point startControlPoint, Point endControlPoint)
            : this(pen, brush, startPoint, endPoint, startControlPoint, endControlPoint, null, null, true)
        {

        }

        public DisplayOnlyBezier(Pen pen, Brush brush,
            Point startPoint, Point endPoint,
            Point startControlPoint, Point endControlPoint, string shapeName, string groupName, bool visible)
            : base()
        {
            Properties = new PropertiesOfBezier(pen, brush, startPoint, endPoint, startControlPoint, endControlPoint, shapeName, groupName, visible, this.GetHashCode());
            // The geometry is built after Properties is assigned because MakeGeometryFromPoints
            // calls Properties.UpdatePoints; Freeze comes only after that call.
            MakeGeometryFromPoints(startPoint, endPoint, startControlPoint, endControlPoint);
            Properties.Freeze();
        }
        #endregion

        /// <summary>
        /// Builds a single open figure from startPoint to endPoint, bent by the two control points,
        /// stores it as PathGeometry and passes it to the properties.
        /// </summary>
        internal void MakeGeometryFromPoints(Point startPoint, Point endPoint, Point startControlPoint, Point endControlPoint)
        {
            PathFigure figure = new PathFigure();
            figure.StartPoint = startPoint;
            BezierSegment bezierSegment =
                new BezierSegment(startControlPoint, endControlPoint,
                endPoint, true);
            // Smooth join only affects joins with neighbouring segments; this figure holds a
            // single segment.
            bezierSegment.IsSmoothJoin = true;
            figure.Segments.Add(bezierSegment);

            PathGeometry = new PathGeometry();
            PathGeometry.Figures.Add(figure);

            Properties.UpdatePoints(PathGeometry);
        }

        #region overridden methods
        public override void Draw(DrawingContext dc)
        {
            if (null == dc)
            {
                throw new ArgumentNullException("dc");
            }

            // Hidden curves return before UpdateGuidelines, so nothing at all is done for them.
            if (!Properties.Visible) return;

            UpdateGuidelines();
            // The transform is set on the cached geometry instead of being pushed on the drawing
            // context, so no Pop is needed afterwards.
            PathGeometry.Transform = Properties.TransformGroup;
            dc.DrawGeometry(Properties.Brush, Properties.ActualPen, PathGeometry);
        }
        #endregion
        #region overridden properties
        public override Rect BoundingRect
        {
            get { return Properties.BoundingRect; }
        }
        #endregion

        /// <summary>
        /// Null means the curve offers no vertical snapping guidelines, unlike the line, polyline
        /// and triangle.
        /// </summary>
        public override DoubleCollection CalcXSnappingGuidelines()
        {
            return null;
        }

        public override DoubleCollection CalcYSnappingGuidelines()
        {
            return null;
        }
        #region properties
        public PropertiesOfBezier Properties
        {
            get
            {
                return fProperties;
            }
            set
            {
                // Also assigning base.Properties lets base-class code and the outer transformable
                // or editable wrappers see the same properties object.
                fProperties = value;
                base.Properties = fProperties;
            }
        }

        public PathGeometry PathGeometry { get => iPathGeometry; private set => iPathGeometry = value; }
        #endregion
    }
}
