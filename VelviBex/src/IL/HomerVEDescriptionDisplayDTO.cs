/*
 * Data holders for vector-element display settings: a description text and a flag for whether the
 * user sees it.
 */
namespace VelviBex.IL
{
    /// <summary>
    /// Adds no members to HomerRomElementDTOBase. HomerVEDescriptionDisplayDTO below derives from
    /// it.
    /// </summary>
    public class HomerSpecialVEPropertiesDTO : HomerRomElementDTOBase
    {

    }

    public class HomerVEDescriptionDisplayDTO : HomerSpecialVEPropertiesDTO
    {
        #region properties

        public string DescriptionText
        {
            get;
            set;
        }

        public bool VisibleForUser
        {
            get;
            set;
        }
        #endregion
    }
}
