/*
 * Validates integer text entered for a memory cell whose size is given by MemCellSize. The text
 * must be non-empty, contain only digits and '-', and parse as a long under the supplied culture;
 * otherwise the result is invalid and carries a resource message. A parsed value is then compared
 * with the upper limit for Byte, Word or DWord, and any other size only needs to parse.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using WELLERO.Model;
using System.Globalization;

namespace VelviBex.ViewModel.ValidationRules
{
    public class IntegerMemCellValueValueRule : ValidationRule
    {
        MEMCellSize mc;
        public MEMCellSize MemCellSize
        {
            get { return mc; }
            set { mc = value; }
        }


        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            long n;
            string strValue = (string)value;
            try
            {
                // Characters are screened before parsing, so only digits and '-' ever reach
                // long.Parse even though NumberStyles.Any allows more. An empty string passes this
                // screen and is caught by the length check.
                if (strValue.Any((c) => (!Char.IsDigit(c)) && c != '-'))
                        return new ValidationResult(false, IntegerMemCellValueValidationRule_Res.IllegalCharacters);
                else if (((string)value).Length > 0)
                    n = long.Parse((string)value, NumberStyles.Any, cultureInfo);
                else
                    return new ValidationResult(false, IntegerMemCellValueValidationRule_Res.ValueCannotBeEmpty);

            }

            catch
            {
                // Parse failures such as '1-2', a lone '-', or a number outside the range of long
                // are all reported as illegal characters.
                return new ValidationResult(false, IntegerMemCellValueValidationRule_Res.IllegalCharacters);
            }

            switch (this.MemCellSize)
            {
                case MEMCellSize.Byte:
                    // The limits are unsigned maxima: for Byte, 255 passes and 256 is rejected.
                    if (n > 255)
                        return new ValidationResult(false, IntegerMemCellValueValidationRule_Res.CalueIsNotInValidRange);
                    break;

                case MEMCellSize.Word:
                    if (n > 65535)
                        return new ValidationResult(false, IntegerMemCellValueValidationRule_Res.CalueIsNotInValidRange);
                    break;

                case MEMCellSize.DWord:
                    if (n > 4294967295)
                        return new ValidationResult(false, IntegerMemCellValueValidationRule_Res.CalueIsNotInValidRange);
                    break;
            }

            return new ValidationResult(true, null);
        }
    }
}
