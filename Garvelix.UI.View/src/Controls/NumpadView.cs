/*
 * Gives the view a default style key made of its runtime type and the name NumpadView, which is
 * used to find its theme style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Garvelix.UI.View.Controls
{
    public class NumpadView : View
    {
        protected override object DefaultStyleKey
        {
            get
            {
                return new ComponentResourceKey(GetType(), "NumpadView");
            }
        }
    }
}
