/*
 * Declares a content control with two dependency properties, IsBusy (false by default) and Label
 * (default "Please wait..."), so that styles and bindings can drive them. The static constructor
 * points the default style key at BusyIndicator itself, so the theme style keyed by this type
 * supplies its look.
 */
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Controls
{
    public class BusyIndicator : ContentControl
    {
        #region Dependancy Properties
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(BusyIndicator), new PropertyMetadata("Please wait..."));
        #endregion

        static BusyIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyIndicator), new FrameworkPropertyMetadata(typeof(BusyIndicator)));
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
    }
}
