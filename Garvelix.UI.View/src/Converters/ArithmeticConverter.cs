/*
 * Applies one fixed arithmetic operator to a bound value and the converter parameter, returning a
 * double. The four static instances each carry one operator, and no conversion back is performed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Garvelix.UI.ViewModel;
using Garvelix.UI.Library;
using System.Globalization;

namespace Garvelix.UI.View.Converters
{
    public class ArithmeticConverter : IValueConverter
    {
        #region Singletons
        public enum Operators { Add, Subtract, Multiply, Divide }

        public static ArithmeticConverter Add = new ArithmeticConverter { Operator = Operators.Add };
        public static ArithmeticConverter Subtract = new ArithmeticConverter { Operator = Operators.Subtract };
        public static ArithmeticConverter Multiply = new ArithmeticConverter { Operator = Operators.Multiply };
        public static ArithmeticConverter Divide = new ArithmeticConverter { Operator = Operators.Divide };
        #endregion

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double n1 = global::System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            double n2 = global::System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            switch (this.Operator)
            {
                case Operators.Add:
                    return n1 + n2;
                case Operators.Subtract:
                    return n1 - n2;
                case Operators.Multiply:
                    return n1 * n2;
                case Operators.Divide:
                    // Double division, so a parameter of 0 yields infinity or NaN instead of
                    // throwing.
                    return n1 / n2;
                default:
                    // Reached only if Operator holds a value outside the four named members.
                    return 0.0;
            }
        }
        public object ConvertBack(object values, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        public Operators Operator { get; set; }
    }
}
