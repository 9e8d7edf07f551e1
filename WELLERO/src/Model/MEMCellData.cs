using System;
using System.ComponentModel;
using Utils.Localisation;
using WELLERO.Helpers;

namespace WELLERO.Model
{
    /// <summary>
    /// One ROM or RAM cell of a vector element, as written in the element's XML file. Id is the
    /// cell's position in its list; Value holds the raw bytes, which the helpers pad or cut to the
    /// byte size of CellSize.
    /// </summary>
    [Serializable]
    public class MEMCellData : ICloneable, INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private byte[] fValue;

        public MEMCellData()
            : this(MEMCellSize.Byte)
        {
        }

        /// <summary>
        /// The value starts as zeros of the cell's full byte size.
        /// </summary>
        public MEMCellData(MEMCellSize cellSize)
        {
            Name = new XmlLocalString();
            CellSize = cellSize;
            fValue = new byte[MemCellHelper.CalcMemCellSizeInBytes(cellSize)];
        }

        public int Id { get; set; }

        public XmlLocalString Name { get; set; }

        public XmlLocalString Description { get; set; }

        public MEMCellSize CellSize { get; set; }

        public byte[] Value
        {
            get { return fValue; }
            set
            {
                fValue = value;
                OnPropertyChanged("Value");
            }
        }

        public MemCellValueEditorTypes MemCellValueEditor { get; set; }

        /// <summary>
        /// Parameter of the value editor, for example "Off; On [On]" for an option list or
        /// "0;100;5[50]" for a slider (see MemCellEditorParametersHelper).
        /// </summary>
        public XmlLocalString MemCellValueEditorParameter { get; set; }

        /// <summary>
        /// A quick-updateable cell gets a size mask in the RAM quick query table.
        /// </summary>
        public bool IsQuickUpdateable { get; set; }

        /// <summary>
        /// Whether the cell may be shown on the drawing as a value display.
        /// </summary>
        public bool IsDisplayable { get; set; }

        /// <summary>
        /// Copies the value bytes, so the copy can be edited without touching this cell. Name,
        /// description and editor parameter are shared.
        /// </summary>
        public object Clone()
        {
            MEMCellData clone = (MEMCellData)MemberwiseClone();
            clone.PropertyChanged = null;
            clone.fValue = fValue == null ? null : (byte[])fValue.Clone();
            return clone;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return "MEMCellData: Id = " + Id + "; Name = " + (Name == null ? "" : Name.DefaultPhrase) + "; CellSize = " + CellSize;
        }
    }
}
