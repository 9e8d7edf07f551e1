using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using WELLERO.Helpers;

namespace HConvLib
{
    /// <summary>
    /// The value converters a setter binding may name: each turns the bytes of a RAM cell into a
    /// value for a property of a visual. The ValueConversion attribute of each converter tells
    /// which source and target types it handles.
    /// </summary>
    public static class ConvertersLibrary
    {
        private static readonly Dictionary<string, IValueConverter> iConverters = new Dictionary<string, IValueConverter>
        {
            { "BytesToBoolean", new BytesToBooleanConverter() },
            { "BytesToInt32", new BytesToInt32Converter() },
            { "BytesToDouble", new BytesToDoubleConverter() },
            { "BytesToText", new BytesToTextConverter() },
        };

        /// <summary>
        /// True when the named converter exists and converts sourceType to targetType. A null
        /// name or type gives false.
        /// </summary>
        public static bool ValidateConverter(string converterName, Type sourceType, Type targetType)
        {
            if (converterName == null || sourceType == null || targetType == null || !iConverters.ContainsKey(converterName))
                return false;

            foreach (ValueConversionAttribute attribute in iConverters[converterName].GetType().GetCustomAttributes(typeof(ValueConversionAttribute), false))
            {
                if (attribute.SourceType.IsAssignableFrom(sourceType) && targetType.IsAssignableFrom(attribute.TargetType))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name.
        /// </summary>
        public static IValueConverter GetConverter(string converterName)
        {
            return iConverters[converterName];
        }

        /// <summary>
        /// The first four bytes as a little-endian integer; shorter values are padded with zeros.
        /// </summary>
        private static int ToInt32(object value)
        {
            byte[] bytes = (byte[])value;
            byte[] four = new byte[4];
            Array.Copy(bytes, four, Math.Min(bytes.Length, 4));
            return BitConverter.ToInt32(four, 0);
        }

        /// <summary>
        /// True for a non-zero value, or, with a parameter, for a value equal to the parameter.
        /// </summary>
        [ValueConversion(typeof(byte[]), typeof(bool))]
        private class BytesToBooleanConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                int number = ToInt32(value);
                if (parameter == null)
                    return number != 0;
                return number == int.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        [ValueConversion(typeof(byte[]), typeof(int))]
        private class BytesToInt32Converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return ToInt32(value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The integer value, multiplied by the parameter when one is given (e.g. "0.1").
        /// </summary>
        [ValueConversion(typeof(byte[]), typeof(double))]
        private class BytesToDoubleConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                double factor = parameter == null ? 1.0 : double.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
                return ToInt32(value) * factor;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The bytes up to the first zero, read as code page 437 text.
        /// </summary>
        [ValueConversion(typeof(byte[]), typeof(string))]
        private class BytesToTextConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return MemCellHelper.GetAsciiCharacters((byte[])value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
