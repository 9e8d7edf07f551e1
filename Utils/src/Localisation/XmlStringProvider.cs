using System;
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Resources;

namespace Utils.Localisation
{
    /// <summary>
    /// Class for localization of strings.
    /// </summary>
    public static class XmlStringProvider
    {

		/// <summary>
		/// Method for initializing class, which returns values taken from different resources.
		/// </summary>
		/// <param name="assemblyWithResources">Assembly containing the resources.</param>
		/// <param name="resourcesPathInAssembly">Path to the resource - ex. ALL.Properties.Resources </param>
		/// <param name="ci">Culture information specifying the culture of the resources.</param>
		public static void Initialize(Assembly assemblyWithResources, string resourcesPathInAssembly, CultureInfo ci)
        {
            // Calling this again replaces the manager and culture. The static state is not
            // synchronized between threads.
            if (assemblyWithResources == null)
            {
                throw new ArgumentNullException("assemblyWithResources");
            }

        	if (string.IsNullOrEmpty(resourcesPathInAssembly))
            {
                throw new ArgumentException("resourcesPathInAssembly cannot be empty or null.");
            }
			
            // No resource is loaded here, so a wrong base name only fails later, at the first
            // lookup.
            resourceMan = new ResourceManager(resourcesPathInAssembly, assemblyWithResources);
			resourceCulture = ci;
			isInitialized = true;
        }

        /// <summary>
        /// Once set, this flag wins over Initialize, and no method here clears it.
        /// </summary>
        public static void InitializeForDefaultPhrases()
        {
            isInitializedForDefaultPhrases = true;
        }

        /// <summary>
        /// Gets the string for the specified id.
        /// </summary>
        /// <param name="id">Id for which localized string should be returned.</param>
        /// <returns>Localized string.</returns>
        public static string GetLocalizedString(string id)
        {
            // In default-phrase mode every id returns the same text, even when it is unknown.
            if (isInitializedForDefaultPhrases)
            {
                return "Default";
            }
            if (!isInitialized)
            {
                throw new InvalidOperationException("Call Initialize before any other method.");
            }
            // Returns null for an id that is not present. Throws MissingManifestResourceException
            // if the base name does not exist.
            return resourceMan.GetString(id, resourceCulture);
        }


        /// <summary>
        /// Determines whether this phrase has defined value for the specific id.
        /// </summary>
        /// <param name="id">Id for which there could be defined phrase for</param>
        /// <returns>
        /// 	<c>true</c> if this has value for the specific id; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasPhraseForId(string id)
        {
            if (isInitializedForDefaultPhrases)
            {
                // The placeholder text does not count as a defined phrase.
                return false;
            }
            if (!isInitialized)
            {
                throw new InvalidOperationException("Call Initialize before any other method.");
            }
			string phrase = resourceMan.GetString(id, resourceCulture);
            // An empty phrase is treated as undefined, the same as a missing one.
            return !string.IsNullOrEmpty(phrase);
        }

		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;
		private static bool isInitialized;
        private static bool isInitializedForDefaultPhrases;

    }

    public enum XmlLocalStringType
    {
        ShortText,
        LongText
    }
    
}
