/*
 * Creates an image overlay for a visual element and adds it to that element's display-only
 * visuals.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WELLERO;
using WELLERO.Model;
using WELLERO.PropertiesOfVisuals;
using WELLERO.Visuals;
using WELLERO.Visuals.DisplayOnly;

namespace VelviBex.Utils
{

    public static class OverlayIcons
    {
        public static void AddProblemIcon(Rect iconRect, string bitmapPath, 
            VEInVDProperties ve, ICollection<DisplayOnlyVisual> currentVisualsOfVE,
            bool useParentTranslation, double scale, VisualRole visualRole)
        {
            var imageSource = new BitmapImage();
            imageSource.BeginInit();
            // UriKind.Absolute makes a relative path fail here with UriFormatException.
            imageSource.UriSource = new Uri(bitmapPath, UriKind.Absolute);
            imageSource.EndInit();

            // Aliased edges and nearest-neighbor scaling keep the icon's pixels sharp instead of
            // smoothed when it is scaled.
            RenderOptions.SetEdgeMode(imageSource, EdgeMode.Aliased);
            RenderOptions.SetBitmapScalingMode(imageSource, BitmapScalingMode.NearestNeighbor);

            var x1 = iconRect.Left;
            var y1 = iconRect.Top;

            // When the parent translation is not used, the element's TranslateX and TranslateY are
            // subtracted, so the position becomes relative to the element.
            if (!useParentTranslation)
            {
                // Ajust positions for current object using its translation properties
                x1 -= ve.TranslateX;
                y1 -= ve.TranslateY;
            }

            // Only the rectangle's top-left corner is used; the image always spans 128 by 128
            // units before scaling.
            PropertiesOfVisual backFdPOV = new PropertiesOfImageSource(new Pen(Brushes.Black, 1),
                imageSource, x1, y1, x1 + 128, y1 + 128, 0) { Scale = scale };

            DisplayOnlyVisual backFd = backFdPOV.CreateVisual<DisplayOnlyVisual>();
            backFd.DisplayZOrderPriority = ve.DisplayZOrderPriority;
            backFd.VisualRole = visualRole;
            backFd.RefreshDrawing(false);

            currentVisualsOfVE.Add(backFd);
        }
    }
}
