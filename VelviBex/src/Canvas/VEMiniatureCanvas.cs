using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ALDADEX.Canvas;
using WELLERO.Model;
using WELLERO.VectorSubElements;
using WELLERO.Visuals.DisplayOnly;

namespace VelviBex.Canvas
{
    /// <summary>
    /// Small canvas showing one vector element in one preset, fitted and centred in the canvas
    /// (preset selector tiles, module pages).
    /// </summary>
    public class VEMiniatureCanvas : SingleVectorSubElementCanvas
    {
        private readonly DisplayOnlyVectorSubElement iDOVSE;
        private VEInVDProperties iVE;
        private ComposePreset iPreset;
        private Func<VEInVDProperties, ComposePreset, IList<DisplayOnlyVisual>> iVisualProducer;
        private bool iIsSelected;

        public VEMiniatureCanvas()
        {
            iDOVSE = new DisplayOnlyVectorSubElement(this);
            iVSE = iDOVSE;
        }

        /// <summary>
        /// Sets what Draw shows: the visuals the producer makes for the element in the preset.
        /// </summary>
        public void AttachVe(VEInVDProperties ve, ComposePreset preset, Func<VEInVDProperties, ComposePreset, IList<DisplayOnlyVisual>> visualProducer, bool isSelected)
        {
            iVE = ve;
            iPreset = preset;
            iVisualProducer = visualProducer;
            iIsSelected = isSelected;
        }

        public void Draw()
        {
            DetachVisuals();
            if (iVE == null || iVisualProducer == null)
                return;

            IList<DisplayOnlyVisual> visuals = iVisualProducer(iVE, iPreset);
            Rect bounds = Rect.Empty;
            foreach (DisplayOnlyVisual visual in visuals)
            {
                visual.RefreshDrawing(iIsSelected);
                bounds.Union(visual.ActualBoundingRect);
            }
            Transform fit = FitTransform(bounds);
            foreach (DisplayOnlyVisual visual in visuals)
            {
                visual.Transform = fit;
                iDOVSE.Add(visual);
            }
        }

        /// <summary>
        /// Gives the visuals back (they may come from a shared cache and a visual has one parent).
        /// </summary>
        public void DetachVisuals()
        {
            foreach (DisplayOnlyVisual visual in iDOVSE)
                visual.Transform = null;
            iDOVSE.Clear();
        }

        private Transform FitTransform(Rect bounds)
        {
            double width = double.IsNaN(Width) ? ActualWidth : Width;
            double height = double.IsNaN(Height) ? ActualHeight : Height;
            if (bounds.IsEmpty || bounds.Width <= 0 || bounds.Height <= 0 || width <= 0 || height <= 0)
                return Transform.Identity;

            // Shrinks only; a small element keeps its size and is centred.
            double scale = System.Math.Min(1.0, System.Math.Min(width / bounds.Width, height / bounds.Height));
            var group = new TransformGroup();
            group.Children.Add(new TranslateTransform(-bounds.X, -bounds.Y));
            group.Children.Add(new ScaleTransform(scale, scale));
            group.Children.Add(new TranslateTransform((width - bounds.Width * scale) / 2, (height - bounds.Height * scale) / 2));
            return group;
        }
    }
}
