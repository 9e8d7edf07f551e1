using System;

namespace WELLERO.Model
{
    /// <summary>
    /// Binds a RAM cell to a property of PropertiesOfVisual: when the cell changes, its bytes go
    /// through the named converter (HConvLib.ConvertersLibrary) to PropertyType and are set on the
    /// visual named TargetName, or on every visual of group TargetName, inside sub element
    /// TargetVSEName.
    /// </summary>
    [Serializable]
    public class Setter : ICloneable
    {
        public int RAMCellId { get; set; }

        public string TargetVSEName { get; set; }

        public SetterTarget SetterTarget { get; set; }

        public string TargetName { get; set; }

        public string PropertyName { get; set; }

        /// <summary>
        /// Assembly-qualified name of the property's type, as Type.GetType reads it.
        /// </summary>
        public string PropertyType { get; set; }

        public string Converter { get; set; }

        public string ConverterParameter { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
