using System.Collections.Generic;
using System.Windows;
using WELLERO.Helpers;
using WELLERO.Visuals.DisplayOnly;

namespace WELLERO.Model
{
    /// <summary>
    /// Shows the value of one ROM or RAM cell of a vector element on the drawing: the Graphics
    /// element at PosX/PosY, followed by TextBeforeValue, the value and TextAfterValue.
    /// </summary>
    public class MemCellInVEProperties : SpecialVEProperties
    {
        /// <summary>
        /// Text sizes are chosen in points (8 to 24); the drawing works in design units.
        /// </summary>
        private const double FontSizeToDesignUnits = 10;

        private string fMemCellName;

        public MemCellInVEProperties(int textFontSize, int minTextFontSize, int maxTextFontSize)
        {
            MinTextFontSize = minTextFontSize;
            MaxTextFontSize = maxTextFontSize;
            TextFontSize = textFontSize;
        }

        public MemCellInVEProperties(VEInVDProperties parent, MEMCellData memCell, MemCellType memCellType,
            int textFontSize, int minTextFontSize, int maxTextFontSize)
            : this(textFontSize, minTextFontSize, maxTextFontSize)
        {
            Parent = parent;
            MemCell = memCell;
            MemCellType = memCellType;
        }

        public MEMCellData MemCell { get; set; }

        public MemCellType MemCellType { get; set; }

        /// <summary>
        /// Name of the shown cell. A loaded project sets it; FinishCreation finds the cell by it.
        /// </summary>
        public string MemCellName
        {
            get { return MemCell != null ? MemCell.Name.DefaultPhrase : fMemCellName; }
            set { fMemCellName = value; }
        }

        public int MinTextFontSize { get; private set; }

        public int MaxTextFontSize { get; private set; }

        public int TextFontSize { get; set; }

        public string TextBeforeValue { get; set; }

        public string TextAfterValue { get; set; }

        /// <summary>
        /// The cell value as shown: typed values through MemValueFormatter, a one-byte cell as its
        /// number.
        /// </summary>
        public string ValueText
        {
            get
            {
                if (MemCell == null || MemCell.Value == null)
                    return "";
                if (MemCell.Value.Length >= 2)
                    return MemValueFormatter.MemCellValueToString(MemCell.Value);
                return MemCellHelper.MemCellValueToString(MemCell);
            }
        }

        /// <summary>
        /// Attaches this display to its element (the parent) and looks its cell up by name.
        /// </summary>
        public override IRomObject FinishCreation(IRomObject parent)
        {
            VEInVDProperties ve = (VEInVDProperties)parent;
            Parent = ve;
            MemCell = MemCellType == MemCellType.RAM ? ve.VE.GetRAMCell(fMemCellName) : ve.VE.GetROMCell(fMemCellName);
            ve.AddMemCellInVEProperties(this);
            return parent;
        }

        public override IList<DisplayOnlyVisual> CreateVisuals(double scale)
        {
            return CreateVisualsWithText(scale, TextBeforeValue + ValueText + TextAfterValue, TextFontSize * FontSizeToDesignUnits);
        }

        /// <summary>
        /// The picture and the text line to its right.
        /// </summary>
        public override Rect BoundingRect
        {
            get { return GraphicsAndTextRect(TextBeforeValue + ValueText + TextAfterValue, TextFontSize * FontSizeToDesignUnits); }
        }

        public override void Clear()
        {
            base.Clear();
            MemCell = null;
        }
    }
}
