/*
 * Loads a vector sub-element from a resource descriptor and shows its display-only visuals at
 * one-eighth scale, clipped to a 100 by 100 square. Load empties the element, deserializes into
 * it, then rescales and redraws each visual before reapplying the clip. RemoveClip and RefreshClip
 * turn that clip off and on afterwards.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Automation.Peers;
using Utils.IO;
using WELLERO.VectorSubElements;
using WELLERO.Visuals.DisplayOnly;

namespace ALDADEX.Canvas
{
    public class HED_HVGCanvas : SingleVectorSubElementCanvas
    {
        public HED_HVGCanvas()
        {
            VectorSubElement = new DisplayOnlyVectorSubElement(this);
        }

        public void Load(ResourceDescriptor fdo)
        {
            VectorSubElement.Clear();
            VectorSubElement.XmlDeserialize(fdo);
            foreach (DisplayOnlyVisual d in VectorSubElement)
            {
                // At 0.125, a drawing 800 units wide spans 100, which is the width of the clip.
                d.Properties.Scale = 0.125;
                d.RefreshDrawing(false);
            }
            RefreshClip();
        }

        public DisplayOnlyVectorSubElement VectorSubElement
        {
            // Reads the base-class field through as, so it yields null if that field holds another
            // sub-element type.
            get { return iVSE as DisplayOnlyVectorSubElement; }
            set { iVSE = value; }
        }

        public void RefreshClip()
        {
            foreach (DisplayOnlyVisual d in VectorSubElement)
            {
                d.SetClipping(new RectangleGeometry(new Rect(0, 0, 100, 100)));
            }
        }

        public void RemoveClip()
        {
            foreach (DisplayOnlyVisual d in VectorSubElement)
            {
                d.SetClipping(null);
            }
        }
    }

}
