/*
 * Looks up localized display text in the EnumResStrings resource for the current
 * LocalizeDictionary culture. When no text is found, or the lookup throws ArgumentException, it
 * returns the key or the raw value instead.
 */
using LEL.Localization;

using VelviBex.Resources.Strings;

namespace VelviBex.Utils
{

    public static class EnumLocalization
    {
        public static string GetLocalizedString(string key)
        {
            try
            {
                string str = LocalizeDictionary.Instance.GetLocizedObject<string>
                    (LocalizeDictionary.Instance.GetAssemblyName
                    (typeof(EnumResStrings).Assembly), "EnumResStrings", key,
                    true, LocalizeDictionary.Instance.Culture);

                return (str != null ? str : key.ToString());
            }
            catch (System.ArgumentException)
            {
                return (key.ToString());
            }
        }

        public static string GetLocalizedString<TValue>(TValue val)
        {
            var enumType = typeof(TValue);

            if (!enumType.IsEnum)
            {
                throw new System.ArgumentException("Type '" + enumType.Name + "' is not an enum");
            }


            // Type.ToString gives the full name, so only the part after the last dot is kept. An
            // enum Colors in namespace A.B with value Red yields the key Colors_Red; for a nested
            // enum, the kept part includes the outer class and a plus sign.
            var key = enumType.ToString();

            // Strip the namespace part.
            key = key.Substring(key.LastIndexOf('.') + 1);

            try
            {
                string str = LocalizeDictionary.Instance.GetLocizedObject<string>
                    (LocalizeDictionary.Instance.GetAssemblyName
                    (typeof(EnumResStrings).Assembly), "EnumResStrings", key + "_" + val,
                    true, LocalizeDictionary.Instance.Culture);

                return (str != null ? str : val.ToString());
            }
            catch (System.ArgumentException)
            {
                return (val.ToString());
            }
        }
    }
}
