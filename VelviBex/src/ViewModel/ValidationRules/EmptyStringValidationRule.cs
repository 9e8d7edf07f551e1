/*
 * Rejects a bound value that is null or empty with a fixed message, while whitespace passes. The
 * value is cast to string, so any other type throws.
 */
using System.Windows.Controls;

namespace VelviBex.ViewModel.ValidationRules
{
    public class EmptyStringValidationRule : ValidationRule
    {
        #region Public methods
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string valueToCheck = (string)value;
            
            if (string.IsNullOrEmpty(valueToCheck))
                return new ValidationResult(false, "Cannot be empty.");

            return new ValidationResult(true,null);
        }
        #endregion
    }
}
