namespace WELLERO.Model
{
    /// <summary>
    /// One byte of the ROM or RAM vector sent to the controller, with a text telling where it
    /// comes from. FirstCell marks the first byte of an element; MaskValue is its entry in the
    /// RAM quick query mask.
    /// </summary>
    public class MemoryVectorCellDescriptor
    {
        public byte Value { get; set; }

        public string Description { get; set; }

        public bool FirstCell { get; set; }

        public byte MaskValue { get; set; }

        public override string ToString()
        {
            return Value + " (" + Description + ")";
        }
    }
}
