/*
 * Builds a PCBLayout XML element for one vector element. The element holds two lists.
 * RamCellOffsets gives the element's own RAM cells with absolute byte offsets. RomCellValues gives
 * its memory cells. Each absolute offset is a base taken from a RAM index table, plus the cell's
 * byte offset inside its element. The table is computed from the CorrelationsManager when the
 * object is constructed. A memory cell named as the source of a connection gets, as its ROM value,
 * the absolute RAM offset of the connected target cell, encoded as a word string. Other cells keep
 * their stored value.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using VelviBex.Model;
using WELLERO.Model;
using WELLERO.Helpers;

namespace VelviBex.IL.Extensions
{
    public class PcbLayoutForVEExtension : IHomerProjectXmlSerializationExtension
    {
        #region c-tor
        /// <summary>
        /// A null correlations argument throws ArgumentNullException. The index table is generated
        /// once here and reused for every element this instance processes.
        /// </summary>
        public PcbLayoutForVEExtension(CorrelationsManager correlations)
        {
            if (correlations == null)
                throw new ArgumentNullException("correlations");

            Correlations = correlations;
            RamIndexTable = Correlations.GenerateRAMIndexTable();
        }
        #endregion

        #region properties

        private CorrelationsManager Correlations
        {
            get;
            set;
        }

        private int[] RamIndexTable
        {
            get;
            set;
        }
        #endregion

        #region IHomerProjectXmlSerializationExtension Members

        /// <summary>
        /// Builds the whole PCBLayout element first, then attaches it as a child of the vector
        /// element's XML element.
        /// </summary>
        public void ProcessVectorElementDto(HomerVectorElementDTO veDto, XElement veXmlElement)
        {
            XElement pcbLayoutEl = new XElement("PCBLayout");
            ProcessVectorElementProc(veDto, pcbLayoutEl);
            veXmlElement.Add(pcbLayoutEl);
        }
        #endregion

        #region private

        private void ProcessVectorElementProc(HomerVectorElementDTO veDto, XElement pcbLayoutEl)
        {
            XElement ramCellOffsetsEl = new XElement("RamCellOffsets");
            AddRamCellOffsets(veDto, ramCellOffsetsEl);

            XElement romCellOffsetsEl = new XElement("RomCellValues");
            AddRomCellValues(veDto, romCellOffsetsEl);

            // RamCellOffsets always comes before RomCellValues in the output.
            pcbLayoutEl.Add(new XElement[] { ramCellOffsetsEl, romCellOffsetsEl });
        }

        private void AddRamCellOffsets(HomerVectorElementDTO veDto, XElement ramCellOffsetsEl)
        {
            // Finds the element by its ROM object id. The cast throws InvalidCastException if the
            // stored reference is not a VEInVDProperties.
            VEInVDProperties veProperties = (VEInVDProperties)Correlations.IdsToReferences[veDto.StandardRomObjectPropertiesDTO.ObjectId];

            foreach (MEMCellData ramCell in veProperties.VE.RAMCells)
            {
                // The element's base comes from RamIndexTable, indexed by veProperties.ID, and the
                // cell's byte offset inside the element is added to it. For example, a base of 100
                // and a cell offset of 6 give 106.
                int ramValue = RamIndexTable[veProperties.ID] + veProperties.VE.CalcRAMCellOffsetInBytes(ramCell.Id);

                XElement ramCellOffset = new XElement("RamCell");
                ramCellOffset.Add(new XElement("Name", ramCell.Name.DefaultPhrase));
                ramCellOffset.Add(new XElement("Offset", ramValue));
                ramCellOffset.Add(new XElement("CellSize", ramCell.CellSize));
                ramCellOffsetsEl.Add(ramCellOffset);
            }
        }

        private void AddRomCellValues(HomerVectorElementDTO veDto, XElement romCellOffsetsEl)
        {
            foreach (MemCellDTO memCell in veDto.MemCells)
            {
                // A cell counts as an input when any connection of this element uses its name as
                // the source cell name.
                if (CellIsInput(memCell, veDto))
                {
                    // Single throws InvalidOperationException if two connections share this source
                    // cell name.
                    ConnectionDTO connection = ThenGrabItsConnection(memCell, veDto);

                    VEInVDProperties srcVeProperties = (VEInVDProperties)Correlations.IdsToReferences[connection.TargetObjectId];
                    // For the target element, the base is indexed by its
                    // StandardROMObjectProperties.ObjectId. The target cell's byte offset inside
                    // that element is then added.
                    int ramCellOffset = RamIndexTable[srcVeProperties.StandardROMObjectProperties.ObjectId];
                    ramCellOffset += srcVeProperties.VE.CalcRAMCellOffsetInBytes(srcVeProperties.VE.GetRAMCell(connection.TargetCellName).Id);
                    // The cell name written here equals memCell.CellName, because the connection
                    // was matched on that name.
                    AddRomCell(connection.SourceCellName, ConvertToString(ramCellOffset), romCellOffsetsEl);

                }
                else
                {
                    // An unconnected cell is written with its stored name and value unchanged.
                    AddRomCell(memCell.CellName, memCell.CellValue, romCellOffsetsEl);
                }
            }
        }

        private static bool CellIsInput(MemCellDTO memCell, HomerVectorElementDTO veDto)
        {
            // string.Equals here is ordinal and case-sensitive. A connection with a null
            // SourceCellName throws NullReferenceException.
            return veDto.Connections.Any(con => con.SourceCellName.Equals(memCell.CellName));
        }

        private static ConnectionDTO ThenGrabItsConnection(MemCellDTO memCell, HomerVectorElementDTO veDto)
        {
            return veDto.Connections.Where(con => con.SourceCellName.Equals(memCell.CellName)).Single();
        }

        private static string ConvertToString(int ramIndex)
        {
            // BitConverter.GetBytes produces four bytes in the machine's byte order. The helper
            // then formats those bytes as a word string.
            return MemCellHelper.MemCellValueAsWordToString(BitConverter.GetBytes(ramIndex));
        }

        private static void AddRomCell(string name, string value, XElement romCellOffsetsEl)
        {
            XElement romCellEl = new XElement("RomCell");
            romCellEl.Add(new XElement("Name", name));
            romCellEl.Add(new XElement("Value", value));
            romCellOffsetsEl.Add(romCellEl);
        }
        #endregion
    }
}
