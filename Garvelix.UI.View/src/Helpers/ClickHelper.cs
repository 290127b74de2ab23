/*
 * Turns a left-button press and release on the wrapped element into a Click event. It listens to
 * the tunnelling preview events, so it sees them before inner elements can handle them. A left
 * press while enabled records the sender. A release with the left button up, a click count of one
 * and the control still enabled raises Click, and every release clears the record.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Garvelix.UI.View.Helpers
{
    internal class ClickHelper
    {
        private UIElement m_Control;
        private object m_Sender;

        public event EventHandler Click = delegate { };

        public ClickHelper(UIElement control)
        {
            m_Control = control;
            m_Control.PreviewMouseDown += Control_PreviewMouseDown;
            m_Control.PreviewMouseUp += Control_PreviewMouseUp;
        }

        private void Control_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && m_Control.IsEnabled == true)
            {
                m_Sender = sender;
            }
        }

        private void Control_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released && e.ClickCount == 1 && m_Control.IsEnabled && m_Sender == sender)
            {
                Click(m_Sender, EventArgs.Empty);
            }

            m_Sender = null;
        }
    }
}
