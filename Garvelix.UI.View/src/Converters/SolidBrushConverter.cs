/*
 * Converts a Colour wrapper or a WPF Color to a SolidColorBrush, and a brush back to either type.
 * Inputs or target types it does not support give null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using Garvelix.UI.ViewModel.Media;
namespace Garvelix.UI.View.Converters
{
    public class SolidBrushConverter : IValueConverter
    {
        /// <summary>
        /// A shared instance, so bindings need not create their own.
        /// </summary>
        public static SolidBrushConverter Instance = new SolidBrushConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (value is Colour)
                {
                    var colour = (Colour)value;
                    // Each call creates a new brush, so no converted brush is shared between
                    // targets.
                    return new SolidColorBrush(colour.Color);
                }
                else if (value is Color)
                {
                    var colour = (Color)value;
                    return new SolidColorBrush(colour);
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
        {
            var brush = value as SolidColorBrush;

            if (brush != null)
            {
                // The return type is chosen by the binding's target type, not by the value.
                // Example: a brush bound back to a Color property returns brush.Color, and for any
                // other type the result is null.
                if (targetType == typeof(Colour))
                {
                    return new Colour(brush.Color);
                }
                else if (targetType == typeof(Color))
                {
                    return brush.Color;
                }
            }

            return null;
        }
    }
}
