/*
 * Defines a display-only triangle given by three points. The constructor builds the properties,
 * then builds one closed path figure through the three points, passes that geometry to the
 * properties through UpdatePoints, and freezes the properties. Draw applies the properties'
 * transform group to the cached geometry and draws it with the brush and the actual pen. The
 * snapping guidelines are the three actual vertex coordinates on each axis, each shifted by half
 * the pen thickness.
 */
using System;
using System.Windows;
using System.Windows.Media;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals.Transformable;
using WELLERO.Helpers;

namespace WELLERO.Visuals.DisplayOnly
{
    public class DisplayOnlyTriangle : DisplayOnlyVisual
    {
        #region Attributes
        PropertiesOfTriangle fProperties;
        /// <summary>
        /// Geometry built once in MakeGeometryFromPoints and reused by every Draw.
        /// </summary>
        PathGeometry iPathGeometry;
        #endregion

        #region constructors
        /// <summary>
        /// Short form: no shape or group name, and visible.
        /// </summary>
        public DisplayOnlyTriangle(Pen pen, Brush brush, Point point1, Point point2, Point point3)
            : this(pen, brush, point1, point2, point3, null, null, true)
        {

        }

        public DisplayOnlyTriangle(Pen pen, Brush brush, Point point1, Point point2, Point point3, string shapeName, string groupName, bool visible)
            : base()
        {
            Properties = new PropertiesOfTriangle(pen, brush, point1, point2, point3, shapeName, groupName, visible, this.GetHashCode());
            // The geometry is built after Properties is assigned, because MakeGeometryFromPoints
            // calls Properties.UpdatePoints; freezing happens last.
            MakeGeometryFromPoints(point1, point2, point3);
            Properties.Freeze();
        }
        #endregion

        /// <summary>
        /// Only two explicit segments are added (point1 to point2, then point2 to point3); the
        /// closing edge back to point1 comes from IsClosed.
        /// </summary>
        internal void MakeGeometryFromPoints(Point point1, Point point2, Point point3)
        {
            PathFigure figure = new PathFigure();
            figure.StartPoint = point1;
            LineSegment lineSegment = new LineSegment(point2, true);
            lineSegment.IsSmoothJoin = true;
            figure.Segments.Add(lineSegment);
            lineSegment = new LineSegment(point3, true);
            lineSegment.IsSmoothJoin = true;
            figure.Segments.Add(lineSegment);
            figure.IsClosed = true;

            PathGeometry = new PathGeometry();
            // EvenOdd only matters if the three points overlap or coincide.
            PathGeometry.FillRule = FillRule.EvenOdd;
            PathGeometry.Figures.Add(figure);

            Properties.UpdatePoints(PathGeometry);
        }

        #region overridden properties
        public override Rect BoundingRect
        {
            get { return Properties.BoundingRect; }
        }
        #endregion

        #region overridden methods

        public override void Draw(DrawingContext dc)
        {
            if (null == dc)
            {
                throw new ArgumentNullException("dc");
            }

            // Hidden triangles return before UpdateGuidelines and draw nothing.
            if (!Properties.Visible) return;

            UpdateGuidelines();
            // The transform is applied to the cached geometry, so no Push or Pop is needed.
            PathGeometry.Transform = Properties.TransformGroup;
            dc.DrawGeometry(Properties.Brush, Properties.ActualPen, PathGeometry);
        }

        /// <summary>
        /// Example: pen thickness 2 and vertex X values 10, 30 and 50 give guidelines 9, 29 and 49.
        /// Every offset is subtracted, whatever the vertex's position.
        /// </summary>
        public override DoubleCollection CalcXSnappingGuidelines()
        {
            double penThickness = Properties.ActualPenThickness;
            var guidelineSet =
            new DoubleCollection();

            guidelineSet.Add(Properties.ActualPoint1.X - penThickness / 2);
            guidelineSet.Add(Properties.ActualPoint2.X - penThickness / 2);
            guidelineSet.Add(Properties.ActualPoint3.X - penThickness / 2);

            return guidelineSet;
        }

        /// <summary>
        /// Same rule on Y: each vertex Y minus half the pen thickness, one value per vertex.
        /// </summary>
        public override DoubleCollection CalcYSnappingGuidelines()
        {
            double penThickness = Properties.ActualPenThickness;
            var guidelineSet =
            new DoubleCollection();

            guidelineSet.Add(Properties.ActualPoint1.Y - penThickness / 2);
            guidelineSet.Add(Properties.ActualPoint2.Y - penThickness / 2);
            guidelineSet.Add(Properties.ActualPoint3.Y - penThickness / 2);

            return guidelineSet;
        }
        #endregion

        #region properties
        public PropertiesOfTriangle Properties
        {
            get
            {
                return fProperties;
            }
            set
            {
                fProperties = value;
                // Also assigns base.Properties so that shared code sees this same object.
                base.Properties = fProperties;
            }
        }

        public PathGeometry PathGeometry { get => iPathGeometry; private set => iPathGeometry = value; }
        #endregion
    }
}
