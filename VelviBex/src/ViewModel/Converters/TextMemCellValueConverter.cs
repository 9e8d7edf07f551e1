using System;
using System.Globalization;
using System.Windows.Data;
using WELLERO.Helpers;

namespace VelviBex.ViewModel.Converters
{
    /// <summary>
    /// Shows a text memory cell's bytes as its characters (up to the first zero) and turns edited
    /// text back into bytes.
    /// </summary>
    [ValueConversion(typeof(Byte[]), typeof(String))]
    public class TextMemCellValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? string.Empty : MemCellHelper.GetAsciiCharacters((byte[])value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            byte[] bytes = MemCellHelper.GetValueFromAsciiCharacters((string)value);
            return bytes ?? (object)Binding.DoNothing;
        }
    }
}
