using System;
using System.Text;
using System.Windows.Data;

namespace VelviBex.ViewModel.Converters
{
    public class NumericConverter
    {
        /// <summary>
        /// Reads a memory cell as a signed int. Value must be null or hold 1, 2 or at least 4
        /// bytes, since other lengths make ToInt32 throw, and bytes past the fourth are ignored.
        /// </summary>
        public static int Convert(byte[] value)
        {
            int result = 0;
            if (value != null)
                switch (value.Length)
                {
                    case 1:
                        // One byte is read unsigned, so {0xFF} gives 255.
                        result = value[0];
                        break;
                    case 2:
                        // Two bytes are sign-extended, so {0xFF, 0xFF} gives -1.
                        result = BitConverter.ToInt16(value, 0);
                        break;
                    default:
                        result = BitConverter.ToInt32(value, 0);
                        break;
                }

            return result;
        }
    }

    [ValueConversion(typeof(Byte[]), typeof(String))]
    public class IntegerMemCellValueConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value,
            Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            int intVal = NumericConverter.Convert((byte[])value);
            return intVal.ToString();
        }

        public object ConvertBack(object value, Type targetType, 
            object parameter, System.Globalization.CultureInfo culture)
        {
            String stringValue = (String)value;
            if (String.IsNullOrEmpty(stringValue))
                return System.Windows.Data.Binding.DoNothing;

            try
            {
                int intValue = int.Parse((String)value);
                // Always four bytes, whatever length the cell was read from.
                byte[] result = BitConverter.GetBytes(intValue);
                return result;
            }
            catch (Exception)
            {
                // Unparsable text leaves the bound cell unchanged.
                return System.Windows.Data.Binding.DoNothing;
            }
        }
    }

    [ValueConversion(typeof(Byte[]), typeof(double))]
    public class SliderMemCellValueConverter: System.Windows.Data.IValueConverter
    {
        public object Convert(object value,
            Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            int intVal = NumericConverter.Convert((byte[])value);
            return (double)intVal;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            double doubleValue = (double)value;
            // Truncates toward zero (3.7 gives 3), and values outside the int range throw
            // OverflowException.
            int intValue = checked((int)doubleValue);
            byte[] result = BitConverter.GetBytes(intValue);
            return result;
        }
    }
}
