using System;
using System.Globalization;
using System.Windows.Data;

namespace VelviBex.ViewModel.Converters
{
    /// <summary>
    /// Converts a zoom factor to a zoom step and back. Steps run from 1 to 19; every three steps
    /// double the zoom, so step 10 is 1:1, step 7 is 1:2 and step 13 is 2:1.
    /// </summary>
    public class ZoomConverter : IValueConverter
    {
        private const double StepOfOneToOne = 10;
        private const double StepsPerDoubling = 3;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double zoom = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return StepOfOneToOne + StepsPerDoubling * System.Math.Log(zoom, 2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double step = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return System.Math.Pow(2, (step - StepOfOneToOne) / StepsPerDoubling);
        }
    }
}
