/*
 * Attached properties that give a TextBox text flowing in from one binding and out through
 * another. A value bound to InitialText is copied into Text, and the first time that happens a
 * reverse binding on the same path is put on Text so user edits flow back. HasBound records that
 * this set-up has already been done for an element.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Garvelix.UI.View.Helpers
{
    public static class TextBoxHelper
    {
        #region InitialText attached property

        public static readonly DependencyProperty InitialTextProperty = DependencyProperty.RegisterAttached("InitialText", typeof(string), typeof(TextBoxHelper), new PropertyMetadata(null, OnInitialTextChanged));

        public static void SetInitialText(DependencyObject obj, string value)
        {
            obj.SetValue(InitialTextProperty, value);
        }

        public static string GetInitialText(DependencyObject obj)
        {
            return (string)obj.GetValue(InitialTextProperty);
        }

        #endregion

        #region HasBound attached property

        public static readonly DependencyProperty HasBoundProperty = DependencyProperty.RegisterAttached("HasBound", typeof(Boolean), typeof(TextBoxHelper), new PropertyMetadata(false));

        public static void SetHasBound(DependencyObject obj, bool value)
        {
            obj.SetValue(HasBoundProperty, value);
        }

        public static bool GetHasBound(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasBoundProperty);
        }

        #endregion

        #region OnInitialTextChanged method

        /// <summary>
        /// HasBound is read before the type check, and any target that is not a TextBox is ignored.
        /// After the first change, new values are only copied while the box is unfocused, so a
        /// source update does not overwrite what the user is typing.
        /// </summary>
        private static void OnInitialTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool hasBound = GetHasBound(d);

            if (d is TextBox textbox)
            {
                if (!hasBound || !textbox.IsFocused)
                {
                    if (!hasBound)
                    {
                        SetHasBound(textbox, true);

                        BindingExpression bindingExpr = textbox.GetBindingExpression(InitialTextProperty);
                        if (bindingExpr != null)
                        {
                            Binding parentBinding = bindingExpr.ParentBinding;
                            // The new binding copies only the path, not Source or any other
                            // setting, so it resolves against the TextBox's DataContext; with
                            // OneWayToSource and PropertyChanged, every keystroke writes back to
                            // that path.
                            textbox.SetBinding(TextBox.TextProperty, new Binding(parentBinding.Path.Path)
                            {
                                Mode = BindingMode.OneWayToSource,
                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                            });
                        }
                    }

                    textbox.Text = (string)e.NewValue;
                }
            }
        }
        #endregion
    }
}
