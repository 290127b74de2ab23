using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Garvelix.UI.View.Converters
{
    /// <summary>
    /// Maps null to one Visibility and any non-null value to another. The binding is one-way only.
    /// </summary>
    public class NullToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// We use the VisibleWhenNull instance when we want the target property to be set to Visibility.Visible when the binding source value is null and Visibility.Collapsed when the value is not null.
        /// </summary>
        public static readonly NullToVisibilityConverter VisibleWhenNull = new NullToVisibilityConverter { Null = Visibility.Visible, NotNull = Visibility.Collapsed };

        /// <summary>
        /// We use the VisibleWhenNotNull instance when we want the target property to be set to Visibility.Visible when the binding source value is not null and Visibility.Collapsed when the value is null.
        /// </summary>
        public static readonly NullToVisibilityConverter VisibleWhenNotNull = new NullToVisibilityConverter { Null = Visibility.Collapsed, NotNull = Visibility.Visible };

        /// <summary>
        /// We use this to define what value we want to set the target property to when the binding source value is null.
        /// </summary>
        public Visibility Null { get; set; }

        /// <summary>
        /// We use this to define what value we want to set the target property to when the binding source value is not null.
        /// </summary>
        public Visibility NotNull { get; set; }

        /// <summary>
        /// Handles converting the binding source value for the target property value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a null reference counts as null here, so an empty string or zero still maps to
            // NotNull.
            return (value == null ? Null : NotNull);
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This binding cannot write back to its source.
            throw new NotSupportedException();
        }
    }
}
