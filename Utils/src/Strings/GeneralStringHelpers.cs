/*
 * Provides small string helpers: one capitalises the first character, and one strips diacritics by
 * Unicode decomposition plus a fixed replacement table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Principal;
using System.Globalization;

namespace Utils.Strings
{
    public static class GeneralStringHelpers
    {
        public static string UppercaseFirst(string s)
        {
            // Null and empty input both return an empty string, never null; only the first
            // character changes, using the current culture's upper-casing.
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            
            char[] a = s.ToCharArray();
            a[0] = char.ToUpper(a[0]);
            
            return new string(a);
        }

        public static string RemoveDiacritics(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            // FormD splits accented letters into a base letter plus combining marks, and the marks
            // are dropped below, so "é" becomes "e".
            var normalizedString = text.Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder();

            for (int i = 0; i < normalizedString.Length; i++)
            {
                var c = normalizedString[i];
                var category = CharUnicodeInfo.GetUnicodeCategory(c);
                if (category != UnicodeCategory.NonSpacingMark)
                {
                    // A character found in the table is replaced by its string, which may be
                    // longer than one character, so 'ł' becomes "l".
                    if (Lookup.ContainsKey(normalizedString[i]))
                    {
                        stringBuilder.Append(Lookup[normalizedString[i]]);
                    }
                    else
                    {
                        stringBuilder.Append(normalizedString[i]);
                    }
                }
            }

            // Recomposes any combining marks that were kept because they are not non-spacing.
            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }

        private static Dictionary<Char, string> _lookup;
        private static Dictionary<Char, string> Lookup {
            get
            {
                // Built lazily on first use, with no locking.
                if (_lookup == null)
                {
                    _lookup = new Dictionary<Char, string>();
                    _lookup[(Char.ConvertFromUtf32(230))[0]] = "ae";
                    _lookup[(Char.ConvertFromUtf32(198))[0]] = "Ae";
                    _lookup[(Char.ConvertFromUtf32(240))[0]] = "d";
                    _lookup['Ł'] = "L";
                    _lookup['ł'] = "l";
                }
                return _lookup;
            }
        }
     }
}
