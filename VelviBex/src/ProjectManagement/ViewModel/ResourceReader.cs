/*
 * Looks up a localized string by key in one of two resource sets chosen by Type, using the shared
 * LocalizeDictionary and its current culture. The key itself is returned when the lookup gives
 * null, the type has no case, or an ArgumentException is thrown.
 */
using System;

namespace VelviBex.ProjectManagement.ViewModel
{

    class ResourceReader
    {
        public enum Type 
        {
            LoadProject,
            WorkingFolder
        }
        public static string GetLocalizedString(string key, Type type)
        {
            string resource = null;
            try
            {
                // Each case pairs the assembly of its resource class with that set's name given as
                // a literal, so a missing key such as "Title" comes back as "Title".
                switch (type)
	            {
                    case Type.WorkingFolder:
                        LEL.Localization.LocalizeDictionary dictionary = LEL.Localization.LocalizeDictionary.Instance;
                        resource = dictionary.GetLocizedObject<string>(dictionary.GetAssemblyName(typeof(VelviBex.ProjectManagement.View.WorkingFolder_Res).Assembly), "WorkingFolder_Res", key, true, dictionary.Culture);
                        return resource ?? key.ToString();
                    case Type.LoadProject:
                        dictionary = LEL.Localization.LocalizeDictionary.Instance;
                        resource = dictionary.GetLocizedObject<string>(dictionary.GetAssemblyName(typeof(VelviBex.ProjectManagement.View.LoadProject_Res).Assembly), "LoadProject_Res", key, true, dictionary.Culture);
                        return resource ?? key.ToString();
                    default:
                        return key.ToString();
 		        }
            }
            catch (ArgumentException)
            {
                // Only ArgumentException falls back to the key; any other exception from the
                // dictionary reaches the caller.
                return key.ToString();
            }
        }
    }
}
