/*
 * Adds a non-negativity check on top of the memory-cell integer rule. An invalid base result is
 * returned unchanged; otherwise the text is parsed again the same way and any value below zero is
 * rejected, so '-5' fails.
 */
using System.Linq;
using System.Windows.Controls;
using WELLERO.Model;
using System.Globalization;
using VelviBex.ViewModel.ValidationRules;

namespace VelviBex.ViewModel.ValidationRules
{
    public class NonNegativeIntegerMemCellValueValidationRule : IntegerMemCellValueValueRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult vr = base.Validate(value, cultureInfo);
            if (!vr.IsValid)
            {
                return vr;
            }

            long n;

            string strValue = (string)value;

            n = long.Parse(strValue, NumberStyles.Any, cultureInfo);

            if (n < 0)
                return new ValidationResult(false, NonNegativeMemCellValueValidationRule_Res.NegativeValue);

            return new ValidationResult(true, null);
        }
    }
}
