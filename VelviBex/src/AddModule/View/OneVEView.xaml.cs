/*
 * Draws a miniature preview of a device's element inside a canvas. When the canvas loads, it wraps
 * the VE of the Device in its DataContext in a new VEInVDProperties, attaches it to the canvas
 * with the default preset and the VisualProducer callback, and then draws.
 */
using System.Windows;
using System.Windows.Controls;
using WELLERO.Model;
using WELLERO.Visuals.DisplayOnly;
using VelviBex.Canvas;
using VelviBex.AddModule.DataObjects;
using System.Collections.Generic;
using WELLERO.Helpers;

namespace VelviBex.AddModule.View
{
    /// <summary>
    /// Interaction logic for OneVEView.xaml
    /// </summary>
    public partial class OneVEView : UserControl
    {
        public OneVEView()
        {
            InitializeComponent();
        }

        private void VEMiniatureCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            VEMiniatureCanvas background = (VEMiniatureCanvas)sender;
            // The cast throws if the DataContext is not a Device. The device's own
            // VEInVDProperties is not attached, only a fresh wrapper around its VE.
            VEProperties vE = ((Device)background.DataContext).veInVDProperties.VE;
            VEInVDProperties v = new VEInVDProperties();
            v.AttachVEProperties(vE);
            background.AttachVe(v, ComposePreset.Default, VisualProducer, false);
            background.Draw();
        }

        private IList<DisplayOnlyVisual> VisualProducer(VEInVDProperties ve, ComposePreset preset)
        {
            return ve.CreateVisualsWithoutVETranslation(0.125, preset);
        }
    }
}
