namespace WELLERO.VectorSubElements
{
    /// <summary>
    /// How a sub-element is placed in its element: at a fixed place, or at a place that depends
    /// on the value of a memory cell (such sub-elements share a name with the fixed one).
    /// </summary>
    public enum VectorSubElementAlignment
    {
        Fixed,
        AlignmentDependentOnMemCell
    }
}
