/*
 * Defines a display-only polyline or polygon built from an array of points. The constructor builds
 * the properties, turns the points into a path geometry of straight segments, passes that geometry
 * to the properties and then freezes them. Draw applies the transform group to the cached geometry
 * and draws it with the brush and the actual pen. Snapping guidelines come from the actual
 * bounding rectangle widened by half the pen thickness.
 */
using System;
using System.Windows;
using System.Windows.Media;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.Transformable;
using WELLERO.Helpers;

namespace WELLERO.Visuals.DisplayOnly
{
    public class DisplayOnlyPolyline : DisplayOnlyVisual
    {
        #region Attributes
        PropertiesOfPolyline fProperties;
        /// <summary>
        /// Geometry built in MakeGeometryFromPoints and reused by each Draw.
        /// </summary>
        PathGeometry iPathGeometry;
        #endregion

        #region constructors
        /// <summary>
        /// Short form: no shape or group name, and visible.
        /// </summary>
        public DisplayOnlyPolyline(Pen pen, Brush brush, Point[] points, bool isClosed)
            : this(pen, brush, points, isClosed, null, null, true)
        {

        }

        public DisplayOnlyPolyline(Pen pen, Brush brush, Point[] points, bool isClosed, string shapeName, string groupName, bool visible)
            : base()
        {
            Properties = new PropertiesOfPolyline(pen, brush, points, isClosed, shapeName, groupName, visible, this.GetHashCode());
            // Passed by ref, so a null array is replaced here; the properties were already built
            // from the value passed in.
            MakeGeometryFromPoints(ref points);
            Properties.Freeze();
        }
        #endregion

        /// <summary>
        /// The first point becomes the figure's start, and each later point adds a straight
        /// segment.
        /// </summary>
        internal void MakeGeometryFromPoints(ref Point[] points)
        {
            if (points == null)
            {
                // A null input becomes two default points, both at (0,0), so a geometry is still
                // built.
                points = new Point[2];
            }

            PathFigure figure = new PathFigure();
            // An empty array leaves the start at its default (0,0) and adds no segments.
            if (points.Length >= 1)
            {
                figure.StartPoint = points[0];
            }
            for (int i = 1; i < points.Length; ++i)
            {
                LineSegment lineSegment = new LineSegment(points[i], true);
                lineSegment.IsSmoothJoin = true;
                figure.Segments.Add(lineSegment);
                // IsClosed is set inside the loop, so it is applied only when at least one segment
                // exists (two or more points).
                figure.IsClosed = Properties.IsClosed;
            }

            PathGeometry = new PathGeometry();
            // EvenOdd decides fill for self-crossing outlines: areas covered an even number of
            // times stay unfilled.
            PathGeometry.FillRule = FillRule.EvenOdd;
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

            // Hidden polylines return before guidelines are updated or anything is drawn.
            if (!Properties.Visible) return;

            UpdateGuidelines();
            // The transform is set on the cached geometry rather than pushed on the drawing
            // context.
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
        /// Example: left 10, right 50 and pen thickness 4 give guidelines 8, 48, 12 and 52.
        /// </summary>
        public override DoubleCollection CalcXSnappingGuidelines()
        {

            Rect rect = ActualBoundingRect;
            double halfPenWidth = Properties.ActualPenThickness / 2;

            var guidelineSet =
            new DoubleCollection();

            guidelineSet.Add(rect.Left - halfPenWidth);
            guidelineSet.Add(rect.Right - halfPenWidth);
            guidelineSet.Add(rect.Left + halfPenWidth);
            guidelineSet.Add(rect.Right + halfPenWidth);

            return guidelineSet;
        }

        /// <summary>
        /// Same four-value scheme on Y, using the rectangle's top and bottom.
        /// </summary>
        public override DoubleCollection CalcYSnappingGuidelines()
        {
            Rect rect = ActualBoundingRect;
            double halfPenWidth = Properties.ActualPenThickness / 2;

            var guidelineSet =
            new DoubleCollection();

            guidelineSet.Add(rect.Top - halfPenWidth);
            guidelineSet.Add(rect.Bottom - halfPenWidth);
            guidelineSet.Add(rect.Top + halfPenWidth);
            guidelineSet.Add(rect.Bottom + halfPenWidth);

            return guidelineSet;
        }
        #region properties
        public PropertiesOfPolyline Properties
        {
            get
            {
                return fProperties;
            }
            set
            {
                fProperties = value;
                // Keeps the base-class Properties pointing at the same object as the typed field.
                base.Properties = fProperties;
            }
        }

        public PathGeometry PathGeometry { get => iPathGeometry; private set => iPathGeometry = value; }
        #endregion
    }
}
