/*
 * Carries a mobile display's description text, row and column counts, and per-cell data.
 * CellDescriptions maps a cell index to its text. AttachedVeObjectIds maps a key to an attached
 * element's object id. MobileDisplayPropertiesMapper fills and reads these fields.
 */
using System.Collections.Generic;

namespace VelviBex.IL
{
    public class HomerMobileDisplayDTO : HomerRomElementDTOBase
    {
        #region properties

        public string DescriptionText
        {
            get;
            set;
        }

        public int RowCount
        {
            get;
            set;
        }

        public int ColumnCount
        {
            get;
            set;
        }

        public Dictionary<int, string> CellDescriptions
        {
            get;
            set;
        }

        public Dictionary<int, int> AttachedVeObjectIds
        {
            get;
            set;
        }

        #endregion
    }
}
