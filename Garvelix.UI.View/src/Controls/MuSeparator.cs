using System.Windows;

namespace Garvelix.UI.View.Controls
{
    /// <summary>
    /// Implements "Separator" ui element that is themeable for Garvelix
    /// </summary>
    public class MuSeparator : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Gets or sets text label
        /// </summary>
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(MuSeparator), new PropertyMetadata(null));
    }
}
