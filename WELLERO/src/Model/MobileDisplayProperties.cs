/*
 * Lays out and draws a grid display of RowCount by ColumnCount square cells under a title header,
 * and tracks which cell holds which attached VE-In-VD and which text describes each cell. Cell
 * indices are row-major, so index = row * ColumnCount + column; BoundingRect, CellRectangles, the
 * re-keying methods and AttachVeToCell all use this numbering. CreateVisuals draws the background,
 * then every cell (normal, drop-allowed or drop-forbidden), then the title. When the grid size
 * changes, callers pass the old counts to ReindexDescriptions and
 * CompactAttachedVesAndReturnThoseOutsideCellCount so the keys follow each cell to its new index.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Media;
using HConvLib;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using Utils;
using WELLERO.Visuals.DisplayOnly;
using WELLERO.PropertiesOfVisuals;

#endregion

namespace WELLERO.Model
{
    public class MobileDisplayProperties : SpecialVEProperties
    {

        #region Constants

        /// <summary>
        /// Side of every cell in drawing units; the same figure sets each cell's width and height
        /// in CellRectangles.
        /// </summary>
        private const int VE_MAX_SIZE = 800;
        private const int DESCRIPTION_HEADER_SIZE = 400;
        /// <summary>
        /// Margin between the outer edge and the cells on the left, right and bottom, and between
        /// the header and the first row.
        /// </summary>
        private const int BORDER_SIZE = 100;
        private const int GAP_WIDTH = 150;

        private const double HeaderDescriptionFontSize = 212;
        private const double CellDescriptionFontSize   = 128;

        #endregion
        #region ctor

        /// <summary>
        /// IndexOfCellMarkedForDrop starts at -1 because cell indices start at 0, so no cell is
        /// marked yet. The background is near-white, normal cells light grey, a drop-allowed cell
        /// green and a drop-forbidden cell red.
        /// </summary>
        public MobileDisplayProperties()
        {
            IndexOfCellMarkedForDrop = -1;
            CellDescriptions = new Dictionary<int, string>();
            AttachedVeProperties = new Dictionary<int, VEInVDProperties>();

            BackgroundPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 250, 250, 250)), 1);
            BackgroundBrush = new SolidColorBrush(Color.FromArgb(255, 250, 250, 250));
      
            CellNormalPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 228, 228, 228)), 1);
            CellNormalBrush = new SolidColorBrush(Color.FromArgb(255, 228, 228, 228));

            CellMarkedPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 0, 255, 0)), 1);
            CellMarkedBrush = new SolidColorBrush(Color.FromArgb(255, 0, 255, 0));

            // The 80-unit thickness gives the crossed circle drawn on a forbidden cell a bold
            // stroke.
            CellForbiddenPen = new Pen(new SolidColorBrush(Color.FromArgb(255, 255, 0, 0)), 80);
            CellForbiddenBrush = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
        }

        #endregion

        #region Implementation of abstract functions

        /// <summary>
        /// Needs no further setup and returns parent unchanged.
        /// </summary>
        public override IRomObject FinishCreation(IRomObject parent)
        {
            return parent;
        }

        /// <summary>
        /// Visuals are appended in the order background, cells, title; 64 is only the list's
        /// starting capacity.
        /// </summary>
        public override IList<DisplayOnlyVisual> CreateVisuals(double scale)
        {
            var ret = new List<DisplayOnlyVisual>(64);
            CreateAndAddBackgroundCanvas(scale, ret);
            CreateAndAddCells(scale, ret);
            CreateAndAddDescriptionHeader(scale, ret);
            return ret;
        }

        #endregion

        #region Helpers

        private void CreateAndAddBackgroundCanvas(double scale, List<DisplayOnlyVisual> ret)
        {
            // Covers the whole BoundingRect with corner radii of 50.
            var pr = new PropertiesOfRectangle(BackgroundPen, BackgroundBrush,
                                               BoundingRect.Left, BoundingRect.Top,
                                               BoundingRect.Left + BoundingRect.Width,
                                               BoundingRect.Top + BoundingRect.Height, 50, 50, 0);
            pr.Scale = scale;
            var backgroundVisual = pr.CreateVisual<DisplayOnlyVisual>();
            backgroundVisual.DisplayZOrderPriority = DisplayZOrderPriority;
            backgroundVisual.VisualRole = VisualRole.VectorElementPartVSE;
            ret.Add(backgroundVisual);
        }

        /// <summary>
        /// Walks CellRectangles in row-major order, so the counter i equals each cell's index.
        /// </summary>
        private void CreateAndAddCells(double scale, List<DisplayOnlyVisual> ret)
        {
            int i = 0;
            IEnumerable<DisplayOnlyVisual> visualsForCell;
            foreach (var rect in CellRectangles)
            {
                visualsForCell = null;

                var p = CellNormalPen;
                var b = CellNormalBrush;
                // Only the marked cell gets special drawing. If it already holds a VE, AllowDrop
                // is set to false here and stays false on the object after drawing.
                if (i == IndexOfCellMarkedForDrop)
                {
                    if (!IsCellEmpty(i))  // the cell is occupied
                    {
                        AllowDrop = false;
                    }

                    if (AllowDrop)
                    {
                        p = CellMarkedPen;
                        b = CellMarkedBrush;
                    }
                    else
                    {
                        // A forbidden cell gets no rectangle. It gets a circle inset by 50 and a
                        // diagonal from upper right to lower left; in an 800 cell starting at x =
                        // 0, the line runs from x = 680 to x = 120.
                        p = CellForbiddenPen;
                        b = CellForbiddenBrush;
                        var al = new List<DisplayOnlyVisual>();
                        visualsForCell = al;
                        var pellipse = new PropertiesOfEllipse(p, null, rect.Left + 50, rect.Top + 50, rect.Right - 50, rect.Bottom - 50, 0);
                        var pline = new PropertiesOfLine(p, new Point(rect.Right - 120, rect.Top + 150), new Point(rect.Left + 120, rect.Bottom - 150), 0);
                        pellipse.Scale = scale;
                        pline.Scale = scale;
                        var v1 = pellipse.CreateVisual<DisplayOnlyVisual>();
                        v1.DisplayZOrderPriority = DisplayZOrderPriority;
                        v1.VisualRole = VisualRole.VectorElementPartVSE;
                        al.Add(v1);

                        var v2 = pline.CreateVisual<DisplayOnlyVisual>();
                        v2.DisplayZOrderPriority = DisplayZOrderPriority;
                        v2.VisualRole = VisualRole.VectorElementPartVSE;
                        al.Add(v2);
                    }
                }

                // Normal and drop-allowed cells are drawn as rectangles with corner radii of 25,
                // using the pen and brush picked above.
                if (visualsForCell == null)
                {
                    var pr = new PropertiesOfRectangle(p, b, rect.Left, rect.Top, rect.Left + rect.Width, rect.Top + rect.Height, 25, 25, 0);
                    pr.Scale = scale;
                    var cellVisual = pr.CreateVisual<DisplayOnlyVisual>();
                    cellVisual.DisplayZOrderPriority = DisplayZOrderPriority;
                    cellVisual.VisualRole = VisualRole.VectorElementPartVSE;
                    ret.Add(cellVisual);
                }
 
                if (visualsForCell != null)
                {
                    foreach (var v in visualsForCell) ret.Add(v);
                }

                // Cells without a description, including cells whose description is null, get no
                // text visual.
                if (!string.IsNullOrEmpty(GetCellDescription(i)))
                {
                    AddCellDescription(rect, i, scale, ret);
                }
                i++;
            }

        }

        /// <summary>
        /// Draws the description in a strip along the cell's bottom edge, 128 + 20 = 148 units
        /// high. The text is centred by shifting it right by half the width it leaves free: an
        /// 800-wide cell with 300-wide text moves it by 250. Wider text gives a negative shift. It
        /// is drawn one z-level above the cell so it stays over the cell's fill.
        /// </summary>
        private void AddCellDescription(Rect cellRect, int cellIndex, double scale, List<DisplayOnlyVisual> ret)
        {
            string text = GetCellDescription(cellIndex);
            var ptext = new PropertiesOfText(new Pen(Brushes.Yellow, 5), cellRect.Left,
                                             cellRect.Top + cellRect.Height - CellDescriptionFontSize - 20,
                                             cellRect.Left + cellRect.Width,
                                             cellRect.Top + cellRect.Height, text, CellDescriptionFontSize, "Arial", FontStyles.Normal,
                                             FontWeights.Normal, FontStretches.Normal, 0) { Scale = scale };

            var textWidth = cellRect.Width - ptext.FormattedTextWidth;
            double dx = textWidth / 2;

            var pos = dx;
            ptext.TranslateVector = new Vector(pos, 0);
            var dv = ptext.CreateVisual<DisplayOnlyVisual>();
            dv.DisplayZOrderPriority = DisplayZOrderPriority + 1;
            dv.VisualRole = VisualRole.VectorElementPartVSE;
            ret.Add(dv);
        }

        /// <summary>
        /// The text box starts at the origin, and the translation moves it to PosX plus half the
        /// free width and 150 below PosY. With a 1950-wide grid and 950-wide text, it starts at
        /// PosX + 500.
        /// </summary>
        private void CreateAndAddDescriptionHeader(double scale, List<DisplayOnlyVisual> ret)
        {
            // Maps a null Description to an empty string before it goes to PropertiesOfText.
            string text = string.IsNullOrEmpty(Description) ? "" : Description;
            var ptext = new PropertiesOfText(new Pen(Brushes.Yellow, 5), 0, 0,
                                             BoundingRect.Left + BoundingRect.Width, BoundingRect.Top + DESCRIPTION_HEADER_SIZE,
                                             text, HeaderDescriptionFontSize, "Arial", FontStyles.Normal, FontWeights.Normal,
                                             FontStretches.Normal, 0) { Scale = scale };
            var textWidth = BoundingRect.Width - ptext.FormattedTextWidth;
            double dx = textWidth / 2;

            var pos = StandardROMObjectProperties.PosX + dx;
            var y = StandardROMObjectProperties.PosY + 150.0;
            ptext.TranslateVector = new Vector(pos, y);
            var dv = ptext.CreateVisual<DisplayOnlyVisual>();
            dv.DisplayZOrderPriority = DisplayZOrderPriority;
            dv.VisualRole = VisualRole.VectorElementPartVSE;
            ret.Add(dv);
        }

        #endregion
        #region Properties

        /// <summary>
        /// How many rows of cells this SE has.
        /// </summary>
        public int RowCount
        {
            get { return _rowCount; }
            set
            {
                if (_rowCount != value)
                {
                    _rowCount = value;
                }
            }
        }
        /// <summary>
        /// Changing RowCount or ColumnCount raises no notification and does not re-key the
        /// dictionaries; callers use the reindexing methods with the old counts.
        /// </summary>
        private int _rowCount;
        
        /// <summary>
        /// How many columns of cells this SE has.
        /// </summary>
        public int ColumnCount
        {
            get { return _columnCount; }
            set
            {
                if (_columnCount != value)
                {
                    _columnCount = value;
                }
            }
        }
        private int _columnCount;
        
        /// <summary>
        /// The description (title) of this SE.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// A dictionary that matches a cell index to its attached VE-In-VD, if any.
        /// </summary>
        public Dictionary<int, VEInVDProperties> AttachedVeProperties { get; private set; }
                   
        /// <summary>
        /// How many cells this SE has.
        /// </summary>
        public int CellCount { get { return RowCount*ColumnCount; } }

        /// <summary>
        /// 200 is two borders and 600 is the header plus two borders, matching CellRectangles. Two
        /// columns and one row give width 200 + 1600 + 150 = 1950 and height 600 + 800 + 0 = 1400.
        /// </summary>
        public override Rect BoundingRect
        {
            get
            {
                double width = 200 + VE_MAX_SIZE*ColumnCount + (ColumnCount - 1)*GAP_WIDTH;
                double height = 600 + VE_MAX_SIZE*RowCount + (RowCount - 1)*GAP_WIDTH;
                var left = StandardROMObjectProperties.PosX;
                var top = StandardROMObjectProperties.PosY;

                return new Rect(left, top, width, height);
            }
        }

        /// <summary>
        /// Builds a new list on every read, row by row and left to right. With two columns, cell 1
        /// sits at Left + 100 + 800 + 150 = Left + 1050 and Top + 400 + 100 = Top + 500.
        /// </summary>
        public List<Rect> CellRectangles
        {
            get
            {
                Rect boundingRect = BoundingRect;
                var ret = new List<Rect>();
                for (int row = 0; row < RowCount; row++)
                {
                    double top = boundingRect.Top + DESCRIPTION_HEADER_SIZE + BORDER_SIZE + VE_MAX_SIZE*row +
                                 row*GAP_WIDTH;
                    for (int column = 0; column < ColumnCount; column++)
                    {
                        double left = boundingRect.Left + BORDER_SIZE + VE_MAX_SIZE*column + column*GAP_WIDTH;
                        ret.Add(new Rect(left, top, VE_MAX_SIZE, VE_MAX_SIZE));
                    }
                }
                return ret;
            }
        }

        private Pen BackgroundPen { get; set; }
        private Brush BackgroundBrush { get; set; }
        private Pen CellNormalPen { get; set; }
        private Brush CellNormalBrush { get; set; }
        private Pen CellMarkedPen { get; set; }
        private Brush CellMarkedBrush { get; set; }
        private Pen CellForbiddenPen { get; set; }
        private Brush CellForbiddenBrush { get; set; }

        public int IndexOfCellMarkedForDrop { get; set; }

        /// <summary>
        /// An indication of whether the VE-In-VD that is currently dragged from the navigation window, may be dropped
        /// at the cell that is marked (IndexOfCellMarkedForDrop)
        /// </summary>
        public bool AllowDrop { get; set; }

        #endregion

        #region Public stuff

        /// <summary>
        /// A dictionary that matches a cell index to its description.
        /// </summary>
        private Dictionary<int, string> CellDescriptions { get; set; }

        /// <summary>
        /// Set the description of a given cell.
        /// You should not use this function on a currently attached VE-In-VD, but we do NOT check for this.
        /// </summary>
        public void UpdateCellDescription(int cellIndex, string cellDescription)
        {
            // Stores the text even with no VE attached. If a VE is attached, its ROM cell 15 is
            // also rewritten with the text as UTF-16 bytes.
            CellDescriptions[cellIndex] = cellDescription;
            if (AttachedVeProperties.ContainsKey(cellIndex))
            {
                AttachedVeProperties[cellIndex].VE.ROMCells[15].Value = Encoding.Unicode.GetBytes(GetCellDescription(cellIndex));
            }
        }

        /// <summary>
        /// Get the description of the given cell. 
        /// If the cell does not have one, returns an empty string.
        /// </summary>
        public string GetCellDescription(int cellIndex)
        {
            return CellDescriptions.ContainsKey(cellIndex) ? CellDescriptions[cellIndex] : "";
        }

        /// <summary>
        /// Changes the way that the cell descriptions are keyed. Should be used when the number of rows/columns has changed.
        /// </summary>
        public void ReindexDescriptions(int oldRowCount, int oldColumnCount)
        {
            // Each kept key moves by oldRow * (new columns - old columns), which equals oldRow *
            // ColumnCount + oldColumn. From three columns to two, index 4 (row 1, column 1)
            // becomes 4 - 1 = 3. Index 5 (column 2) no longer fits and its description is dropped.
            // oldColumnCount must be nonzero whenever descriptions exist, because it is the
            // divisor; oldRowCount is not used.
            var columnDiff = ColumnCount - oldColumnCount;

            var newCellDescriptions = new Dictionary<int, string>();
            int oldRowOfIndex, oldColumnOfIndex;
            foreach (int index in CellDescriptions.Keys)
            {
                oldRowOfIndex = unchecked(index / oldColumnCount);
                oldColumnOfIndex = unchecked(index - oldRowOfIndex * oldColumnCount);

                if ((oldRowOfIndex < RowCount) && (oldColumnOfIndex < ColumnCount))  // Check to see if we don't exceed the new rect of cells
                {
                    newCellDescriptions.Add(index + (oldRowOfIndex*columnDiff), CellDescriptions[index]);
                }
            }
            CellDescriptions = newCellDescriptions;
        }

        /// <summary>
        /// Changes the way that the attached VEs are keyed. Should be used when the number of rows/columns has changed.
        /// Returns a list of VEs that reside outside the new borders of the cell count (in the normal case - that will be an empty list).
        /// </summary>
        public List<VEInVDProperties> CompactAttachedVesAndReturnThoseOutsideCellCount(int oldRowCount, int oldColumnCount)
        {
            // Uses the same key mapping as ReindexDescriptions. Entries that still fit are copied
            // to their new keys, and their old keys are collected in outsideVes and removed from
            // the old dictionary. The old dictionary then holds only entries that no longer fit,
            // and these are returned. The new dictionary then replaces the old one.
            var columnDiff = ColumnCount - oldColumnCount;

            var newAttachedVEs = new Dictionary<int, VEInVDProperties>();
            int oldRowOfIndex, oldColumnOfIndex;
            var outsideVes = new List<int>();
            foreach (var index in AttachedVeProperties.Keys)
            {
                oldRowOfIndex = unchecked(index / oldColumnCount);
                oldColumnOfIndex = unchecked(index - oldRowOfIndex * oldColumnCount);


                if ((oldRowOfIndex < RowCount) && (oldColumnOfIndex < ColumnCount))
                {
                    newAttachedVEs[index + (oldRowOfIndex * columnDiff)] = AttachedVeProperties[index];
                    outsideVes.Add(index);
                }
            }

            foreach (int index in outsideVes)
            {
                AttachedVeProperties.Remove(index);
            }

            var ret = AttachedVeProperties.Values.ToList();

            AttachedVeProperties = newAttachedVEs;
            return ret;

        }

        public bool IsCellEmpty(int cellIndex)
        {
            // A cell counts as empty when its key is missing or when it maps to null.
            return !AttachedVeProperties.ContainsKey(cellIndex) || AttachedVeProperties[cellIndex] == null;
        }

        /// <summary>
        /// Writes the cell's description into ROM cell 15 as UTF-16 bytes. The row goes in cell 14,
        /// the column in cell 13 (each as a 16-bit value), and this display's ObjectId in cell 5.
        /// It then stores the VE under cellIndex, replacing any VE already there, and makes it
        /// immovable.
        /// </summary>
        public void AttachVeToCell(int cellIndex, VEInVDProperties ve)
        {
            // A description stored as null is written as an empty byte array.
            ve.VE.ROMCells[15].Value =
                    Encoding.Unicode.GetBytes(!string.IsNullOrEmpty(GetCellDescription(cellIndex))
                                                  ? GetCellDescription(cellIndex)
                                                  : string.Empty);

            int oldRow = unchecked(cellIndex/ColumnCount);
            int oldColumn = unchecked(cellIndex - oldRow*ColumnCount);
            MEMCellData data = ve.VE.ROMCells[14];
            // Convert.ToByte throws OverflowException for a row or column above 255;
            // Convert.ToInt16 does the same for an ObjectId outside the 16-bit range.
            data.Value = BitConverter.GetBytes(Convert.ToInt16(Convert.ToByte(oldRow)));
            data = ve.VE.ROMCells[13];
            data.Value = BitConverter.GetBytes(Convert.ToInt16(Convert.ToByte(oldColumn)));

            ve.VE.ROMCells[5].Value = BitConverter.GetBytes(Convert.ToInt16(StandardROMObjectProperties.ObjectId));

            AttachedVeProperties[cellIndex] = ve;
            ve.IsMovable = false;
        }

        /// <summary>
        /// Finds the VE by ObjectId rather than by reference. Only the first matching cell is freed
        /// and made movable again; if there is no match, nothing changes.
        /// </summary>
        public void DetachVeFromCell(VEInVDProperties ve)
        {
            List<int> res = AttachedVeProperties.Where(a => a.Value.StandardROMObjectProperties.ObjectId == ve.StandardROMObjectProperties.ObjectId).Select(a => a.Key).ToList();
            if (res.Count > 0)
            {
                AttachedVeProperties[res[0]].IsMovable = true;
                AttachedVeProperties.Remove(res[0]);
            }
        }

        #endregion

    
    }
}
