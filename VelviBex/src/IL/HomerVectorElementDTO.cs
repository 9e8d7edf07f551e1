using System.Collections.Generic;

namespace VelviBex.IL
{
    /// <summary>
    /// DTO klas za vektornite elementi
    /// </summary>
    public class HomerVectorElementDTO : HomerRomElementDTOBase
    {
        private string vefileName;
        /// <summary>
        /// Ime na fajla na vektorniq element
        /// </summary>
        public string VEFileName
        {
            get
            {
                return vefileName;
            }
            set
            {
                vefileName = value;
            }
        }

        private List<MemCellDTO> memCells;
        /// <summary>
        /// Spisyk s komorite v ROM
        /// </summary>
        public List<MemCellDTO> MemCells
        {
            get
            {
                return memCells;
            }
            // The assigned list is stored by reference, so later changes the caller makes to it
            // show up here; null is accepted as is.
            set
            {
                memCells = value;
            }
        }

        private List<ConnectionDTO> connections;
        /// <summary>
        /// Spisyk s veriguite za tozi element
        /// </summary>
        public List<ConnectionDTO> Connections
        {
            get
            {
                return connections;
            }
            set
            {
                connections = value;
            }
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public HomerVectorElementDTO()
        {
            // Both lists start empty rather than null, so a new element can be filled with Add
            // calls straight away.
            MemCells = new List<MemCellDTO>();
            Connections = new List<ConnectionDTO>();
        }
    }
}
