namespace Utils.Localisation
{
    /// <summary>
    /// Extension methods for the XmlLocalString
    /// </summary>
    public static class XmlLocalStringExtensions
    {
        /// <summary>
        /// Determines whether this instance of XmlLocalString is null or empty
        /// </summary>
        /// <param name="xmlLocalString">this XmlLocalString</param>
        /// <returns>true if null or empty, falsle otherwise</returns>
        public static bool IsNullOrEmpty(this XmlLocalString xmlLocalString)
        {
            // Counts as empty when either Id or Phrase is missing, not only when both are.
            return null == xmlLocalString || string.IsNullOrEmpty(xmlLocalString.Id) || string.IsNullOrEmpty(xmlLocalString.Phrase);
        }
    }
}
