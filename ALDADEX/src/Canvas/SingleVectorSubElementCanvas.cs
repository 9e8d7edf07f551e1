using System.Windows.Media;
using WELLERO.VectorSubElements;

namespace ALDADEX.Canvas
{
    /// <summary>
    /// Canvas that shows the visuals of one vector sub-element (iVSE, set by the subclass) below
    /// its own children.
    /// </summary>
    public class SingleVectorSubElementCanvas : System.Windows.Controls.Canvas
    {
        protected IVectorSubElement iVSE;

        protected override int VisualChildrenCount
        {
            get { return (iVSE == null ? 0 : iVSE.Count) + base.VisualChildrenCount; }
        }

        protected override Visual GetVisualChild(int index)
        {
            int vseCount = iVSE == null ? 0 : iVSE.Count;
            return index < vseCount ? iVSE.VisualAtIndex(index) : base.GetVisualChild(index - vseCount);
        }
    }
}
