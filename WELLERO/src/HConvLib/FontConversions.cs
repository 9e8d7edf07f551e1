/*
 * Each From method returns Normal for a null or empty name, otherwise parses it with a new
 * framework converter under the invariant culture, so a stored name reads the same under any UI
 * culture; each To method writes the invariant name its From partner reads back.
 */
using System.Windows;

namespace HConvLib
{
    /// <summary>
    /// Font style, weight and stretch to and from their invariant names ("Italic", "Bold",
    /// "Condensed"). A null or empty name reads as Normal.
    /// </summary>
    public static class FontConversions
    {
        public static FontStyle FontStyleFromString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return FontStyles.Normal;
            // A name the converter does not know throws instead of falling back to Normal.
            return (FontStyle)new FontStyleConverter().ConvertFromInvariantString(value);
        }

        public static string FontStyleToString(FontStyle value)
        {
            // For example, FontStyles.Italic gives "Italic", which FontStyleFromString turns back
            // into Italic.
            return new FontStyleConverter().ConvertToInvariantString(value);
        }

        public static FontWeight FontWeightFromString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return FontWeights.Normal;
            return (FontWeight)new FontWeightConverter().ConvertFromInvariantString(value);
        }

        public static string FontWeightToString(FontWeight value)
        {
            return new FontWeightConverter().ConvertToInvariantString(value);
        }

        public static FontStretch FontStretchFromString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return FontStretches.Normal;
            return (FontStretch)new FontStretchConverter().ConvertFromInvariantString(value);
        }

        public static string FontStretchToString(FontStretch value)
        {
            return new FontStretchConverter().ConvertToInvariantString(value);
        }
    }
}
