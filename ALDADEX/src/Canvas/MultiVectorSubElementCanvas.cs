using System.Collections.Generic;
using System.Windows.Media;
using WELLERO.VectorSubElements;

namespace ALDADEX.Canvas
{
    /// <summary>
    /// Canvas that shows the visuals of several vector sub-elements, in list order (the last is
    /// drawn on top), below its own children.
    /// </summary>
    public class MultiVectorSubElementCanvas : System.Windows.Controls.Canvas
    {
        readonly List<IVectorSubElement> iVSEs = new List<IVectorSubElement>();

        /// <summary>
        /// The sub-elements shown; call InvalidateVisual after changing the list.
        /// </summary>
        public List<IVectorSubElement> VectorSubElements
        {
            get { return iVSEs; }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                int count = base.VisualChildrenCount;
                foreach (IVectorSubElement vse in iVSEs)
                    count += vse.Count;
                return count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            foreach (IVectorSubElement vse in iVSEs)
            {
                if (index < vse.Count)
                    return vse.VisualAtIndex(index);
                index -= vse.Count;
            }
            return base.GetVisualChild(index);
        }
    }
}
