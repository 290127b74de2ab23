#region Namespace Imports
/**********************************************************************************************************************/

// Framework
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

// Garvelix

/**********************************************************************************************************************/
#endregion

namespace Garvelix.UI.View.Converters
{
    #region Class: BoolToVisibilityConverter
    /**********************************************************************************************************************/
    /// <summary>
    /// Converts a boolean value into one of two configurable Visibility values
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        #region Properties

        /// <summary>
        /// Result used when the input converts to true; an instance created without setting it
        /// gives Visibility.Visible, the enum's default value.
        /// </summary>
        public Visibility True
        {
            get;
            set;
        }

        public Visibility False
        {
            get;
            set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shared presets for use from markup; every binding that names one of these uses the same
        /// instance, so its True and False settings apply to all of them. For example
        /// VisibleWhenFalse turns true into Collapsed and false into Visible.
        /// </summary>
        public static BoolToVisibilityConverter VisibleWhenTrue = new BoolToVisibilityConverter() { True = Visibility.Visible, False = Visibility.Collapsed };
        public static BoolToVisibilityConverter VisibleWhenFalse = new BoolToVisibilityConverter() { True = Visibility.Collapsed, False = Visibility.Visible };
        public static BoolToVisibilityConverter HiddenWhenFalse = new BoolToVisibilityConverter() { True = Visibility.Visible, False = Visibility.Hidden };
        public static BoolToVisibilityConverter HiddenWhenTrue = new BoolToVisibilityConverter() { True = Visibility.Hidden, False = Visibility.Visible };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // System.Convert.ToBoolean accepts a bool, a number (nonzero is true, so 2 gives
                // True) or the strings "True" and "False" in any letter case, and a null value
                // gives false.
                bool b = System.Convert.ToBoolean(value);
                return (b ? True : False);
            }
            catch
            {
                // Input that cannot be converted, such as the string "yes", throws inside
                // ToBoolean and is shown with the False setting instead of failing the binding.
                return False;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /**********************************************************************************************************************/
    #endregion
}
