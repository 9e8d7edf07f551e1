/*
 * Validates text for a memory cell: it must be pure ASCII and no longer than the character limit
 * for MemCellSize. The ASCII check runs first, so a non-ASCII value is reported as such even if it
 * is also too long.
 */
using System.Windows.Controls;
using System.Text;
using WELLERO.Model;

namespace VelviBex.ViewModel.ValidationRules
{
    public class TextMemCellValueValueRule : ValidationRule
    {
        #region Public properties
        public MEMCellSize MemCellSize { get; set; }
        #endregion

        #region Public methods
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string valueToCheck = (string)value;

            // check if string is other than ASCII
            Encoding ascii = Encoding.GetEncoding("us-ascii", new EncoderExceptionFallback(), new DecoderExceptionFallback());
            try
            {
                ascii.GetBytes(valueToCheck);
            }
            catch (EncoderFallbackException)
            {
                return new ValidationResult(false, TextMemCellValueValidationRule_Res.OnlyASCIICharactersAreAllowed);
            }

            // Since only ASCII passes, one character is one byte and Length equals the encoded
            // size. Each array size allows as many characters as its name says, and DWord allows
            // 4. With Array8, "ABCDEFGHI" is 9 characters and fails with 8 in the message.
            switch (MemCellSize)
            {
                case MEMCellSize.DWord:
                    if (valueToCheck.Length > 4)
                        return new ValidationResult(false, string.Format(TextMemCellValueValidationRule_Res.ReachedMaximumAllowedCharacters, 4));
                    break;
                case MEMCellSize.Array8:
                    if (valueToCheck.Length > 8)
                        return new ValidationResult(false, string.Format(TextMemCellValueValidationRule_Res.ReachedMaximumAllowedCharacters, 8));
                    break;
                case MEMCellSize.Array16:
                    if (valueToCheck.Length > 16)
                        return new ValidationResult(false, string.Format(TextMemCellValueValidationRule_Res.ReachedMaximumAllowedCharacters, 16));
                    break;
                case MEMCellSize.Array24:
                    if (valueToCheck.Length > 24)
                        return new ValidationResult(false, string.Format(TextMemCellValueValidationRule_Res.ReachedMaximumAllowedCharacters, 24));
                    break;
                case MEMCellSize.Array32:
                    if (valueToCheck.Length > 32)
                        return new ValidationResult(false, string.Format(TextMemCellValueValidationRule_Res.ReachedMaximumAllowedCharacters, 32));
                    break;
                case MEMCellSize.Array64:
                    if (valueToCheck.Length > 64)
                        return new ValidationResult(false, string.Format(TextMemCellValueValidationRule_Res.ReachedMaximumAllowedCharacters, 64));
                    break;
                case MEMCellSize.Array128:
                    if (valueToCheck.Length > 128)
                        return new ValidationResult(false, string.Format(TextMemCellValueValidationRule_Res.ReachedMaximumAllowedCharacters, 128));
                    break;
                case MEMCellSize.Array256:
                    if (valueToCheck.Length > 256)
                        return new ValidationResult(false, string.Format(TextMemCellValueValidationRule_Res.ReachedMaximumAllowedCharacters, 256));
                    break;
                case MEMCellSize.Array512:
                    if (valueToCheck.Length > 512)
                        return new ValidationResult(false, string.Format(TextMemCellValueValidationRule_Res.ReachedMaximumAllowedCharacters, 512));
                    break;
                case MEMCellSize.Array1024:
                    if (valueToCheck.Length > 1024)
                        return new ValidationResult(false, string.Format(TextMemCellValueValidationRule_Res.ReachedMaximumAllowedCharacters, 1024));
                    break;
                case MEMCellSize.Array2000:
                    if (valueToCheck.Length > 2000)
                        return new ValidationResult(false, string.Format(TextMemCellValueValidationRule_Res.ReachedMaximumAllowedCharacters, 2000));
                    break;
                // Sizes not listed here have no length limit.
                default:
                    break;
            }

            return new ValidationResult(true, null);
        }
        #endregion       
    }
}
