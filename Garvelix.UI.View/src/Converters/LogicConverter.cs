/*
 * Multi-binding converter that combines boolean inputs with And, Or or Xor and returns the object
 * held in True or False. The static And and Or instances return plain booleans, and non-boolean
 * inputs are skipped.
 */
using System;
using System.Globalization;
using System.Windows.Data;
namespace Garvelix.UI.View.Converters
{
    public class LogicConverter : IMultiValueConverter
    {
        public enum Operators
        {
            And,
            Or,
            Xor
        }

        public static LogicConverter And = new LogicConverter
        {
            Operator = Operators.And,
            True = true,
            False = false
        };

        public static LogicConverter Or = new LogicConverter
        {
            Operator = Operators.Or,
            True = true,
            False = false
        };

        public Operators Operator { get; set; }

        /// <summary>
        /// True and False can hold any objects, such as Visibility values, so one converter can
        /// drive targets that are not boolean.
        /// </summary>
        public object True { get; set; }

        public object False { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The starting value is the operator's identity: true for And, false for Or and Xor.
            // Example: Xor over true, true and true gives true. An empty list gives True for And
            // and False for the other operators.
            var result = Operator == Operators.And;

            foreach (var value in values)
            {
                if (value is bool)
                {
                    switch (Operator)
                    {
                        case Operators.And:
                            result = result && (bool)value;
                            break;
                        case Operators.Or:
                            result = result || (bool)value;
                            break;
                        case Operators.Xor:
                            result = result ^ (bool)value;
                            break;
                    }
                }
            }

            return result ? True : False;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
