/*
 * Holds one project's data: a header, the elements keyed by an int, and user settings. The
 * constructor creates an empty header and an empty element dictionary, but it leaves the user
 * settings null.
 */
using Wintellect.PowerCollections;

namespace VelviBex.IL
{
    /// <summary>
    /// Hset zaprazuguschi nacheloto
    /// </summary>
    public class HomerProjectDTO
    {
        private HomerRomHeaderDTO headerDTO;
        /// <summary>
        /// Zaglavna chast
        /// </summary>
        public HomerRomHeaderDTO HeaderDTO
        {
            get
            {
                return headerDTO;
            }
            set
            {
                headerDTO = value;
            }
        }

        /// <summary>
        /// The PowerCollections OrderedDictionary keeps its entries sorted by the int key, not by
        /// the order they were added.
        /// </summary>
        private OrderedDictionary<int, HomerRomElementDTOBase> romElementDTOs;
        /// <summary>
        /// Spisyk s elementite
        /// </summary>
        public OrderedDictionary<int, HomerRomElementDTOBase> RomElementDTOs
        {
            get
            {
                return romElementDTOs;
            }
            // Assigning here replaces the dictionary created by the constructor.
            set
            {
                romElementDTOs = value;
            }
        }

        /// <summary>
        /// Tipove nastroiki
        /// </summary>
       private UserSettingsDTO userSettingsDto;
        /// <summary>
        /// The constructor never sets this, so callers must assign it before reading it.
        /// </summary>
        public UserSettingsDTO UserSettingsDto
        {
            get { return userSettingsDto; }
            set { userSettingsDto = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public HomerProjectDTO()
        {
            HeaderDTO = new HomerRomHeaderDTO();
            RomElementDTOs = new OrderedDictionary<int, HomerRomElementDTOBase>();
        }

    } //EOF HomerProjectDTO
} //EOF namespace
