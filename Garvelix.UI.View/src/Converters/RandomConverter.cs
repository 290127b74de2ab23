/*
 * Value converter that adds a random offset between Min and Max to the bound number and converts
 * the result to the target type. ZeroToOne is a shared instance for the 0 to 1 range.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Garvelix.UI.View.Converters
{
    /// <summary>
    /// Adds a random amount to a value
    /// </summary>
    public class RandomConverter : IValueConverter
    {
        public double Min { get; set; }
        public double Max { get; set; }

        public static RandomConverter ZeroToOne = new RandomConverter() { Min = 0, Max = 1 };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double src_value = System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);

            Random r = new Random();
            // NextDouble gives a value in [0, 1), so with value 10, Min 0 and Max 1 the result
            // lies from 10 up to but not including 11.
            double random_value = src_value + Min + (r.NextDouble() * (Max - Min));

            return System.Convert.ChangeType(random_value, targetType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back gives null.
            return null;
        }
    }
}
