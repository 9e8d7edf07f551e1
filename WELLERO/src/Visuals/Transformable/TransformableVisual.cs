/*
 * Forms the middle layer of the visual wrapper chain: it holds the display-only visual that it
 * wraps. Bounds, actual bounds, snapping guidelines and properties are all read from that wrapped
 * visual. Clipping is applied to both layers. Assigning the wrapped visual copies its properties
 * into this layer's base Properties, so each layer refers to the same properties object.
 * Subclasses must implement Translate and Scale.
 */
using System.Windows;
using System.Windows.Media;
using WELLERO.Visuals.DisplayOnly;
using WELLERO.Visuals.Editable;
using WELLERO.PropertiesOfVisuals;

namespace WELLERO.Visuals.Transformable
{
    public abstract class TransformableVisual : DisplayOnlyVisual
    {
        #region Attributes
        DisplayOnlyVisual fDisplayOnlyVisual;
        #endregion
        /// <summary>
        /// The setter reads value.Properties, so assigning null throws a NullReferenceException.
        /// </summary>
        protected DisplayOnlyVisual DisplayOnlyVisual
        {
            get
            {
                return fDisplayOnlyVisual;
            }
            set
            {
                fDisplayOnlyVisual = value;
                base.Properties = fDisplayOnlyVisual.Properties;
            }
        }

        #region public methods
        public abstract void Translate(double dx, double dy);
        public abstract void Scale(double sx, double sy, double originX, double originY);
        #endregion

        #region properties
        /// <summary>
        /// Sets the clip on this layer, then on the wrapped visual if one is set.
        /// </summary>
        public override void SetClipping(Geometry clipGeometry)
        {
            base.SetClipping(clipGeometry);
            if (DisplayOnlyVisual != null)
                DisplayOnlyVisual.SetClipping(clipGeometry);
        }
        #region overridden properties
        /// <summary>
        /// Reading this before DisplayOnlyVisual is set throws, since it dereferences the field
        /// without a check.
        /// </summary>
        public override Rect BoundingRect
        {
            get { return DisplayOnlyVisual.BoundingRect; }
        }

        public override Rect ActualBoundingRect
        {
            get { return DisplayOnlyVisual.ActualBoundingRect; }
        }
        #endregion

        /// <summary>
        /// Snapping guidelines come straight from the wrapped shape; for a Bezier this returns
        /// null.
        /// </summary>
        public override DoubleCollection CalcXSnappingGuidelines()
        {
            return DisplayOnlyVisual.CalcXSnappingGuidelines();
        }

        public override DoubleCollection CalcYSnappingGuidelines()
        {
            return DisplayOnlyVisual.CalcYSnappingGuidelines();
        }

        /// <summary>
        /// Hides the base Properties member. It returns the wrapped visual's properties, which the
        /// setter above also copied into base.Properties.
        /// </summary>
        public PropertiesOfVisual Properties
        {
            get
            {
                return DisplayOnlyVisual.Properties;
            }
        }
        #endregion
    }
}
