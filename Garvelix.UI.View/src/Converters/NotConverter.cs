/*
 * Inverts a bool binding value and returns the object stored in True or False for the result; the
 * shared Instance uses the plain booleans, so it acts as a bool negation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Garvelix.UI.View.Converters
{
    public class NotConverter : IValueConverter
    {
        public static NotConverter Instance = new NotConverter()
        {
            True = true,
            False = false
        };

        public object True { get; set; }
        public object False { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays false for null or non-bool input, so such values yield False.
            bool b = false;

            if(value is bool)
            {
                b = !(bool)value;
            }

            // Example: value true gives b false and returns False; value false returns True.
            return b ? True : False;
        }

        public object ConvertBack(object values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
