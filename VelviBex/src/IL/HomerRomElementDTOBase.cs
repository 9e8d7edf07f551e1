namespace VelviBex.IL
{
    /// <summary>
    /// Base of every project element DTO: each one carries the standard ROM object properties.
    /// </summary>
    public class HomerRomElementDTOBase
    {
        private StandardRomObjectPropertiesDTO standardRomObjectPropertiesDTO = new StandardRomObjectPropertiesDTO();
        /// <summary>
        /// Starts non-null, so object initializers can set its fields in place.
        /// </summary>
        public StandardRomObjectPropertiesDTO StandardRomObjectPropertiesDTO
        {
            get { return standardRomObjectPropertiesDTO; }
            set { standardRomObjectPropertiesDTO = value; }
        }
    }
}
