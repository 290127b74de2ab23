using Garvelix.UI.View.WindowPanes;
using Garvelix.UI.ViewModel.View;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Garvelix.UI.View.Controls;
using Garvelix.UI.ViewModel;
using Garvelix.UI.Library.Extensions;
using System.Windows.Media.Animation;

namespace Garvelix.UI.View.Dialogs
{
    /// <summary>
    /// The base dialog class
    /// </summary>
    public class BaseDialog : ChildWindow, IDialog
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BaseDialog()
        {
            // Add event handlers
            IsVisibleChanged += Dialog_IsVisibleChanged;
            // Handlers are removed again in Dialog_Closed.
            Closed += Dialog_Closed;
        }

        /// <summary>
        /// HideOnClose property
        /// </summary>
        public static readonly DependencyProperty HideOnCloseProperty = DependencyProperty.Register("HideOnClose", typeof(bool), typeof(BaseDialog), new PropertyMetadata(false));
        public bool HideOnClose
        {
            get { return (bool)GetValue(HideOnCloseProperty); }
            set { SetValue(HideOnCloseProperty, value); }
        }

        /// <summary>
        /// IsUserClosed property
        /// </summary>
        public static readonly DependencyProperty IsUserClosedProperty = DependencyProperty.Register("IsUserClosed", typeof(bool), typeof(BaseDialog), new PropertyMetadata(false));
        public bool IsUserClosed
        {
            get { return (bool)GetValue(IsUserClosedProperty); }
            set { SetValue(IsUserClosedProperty, value); }
        }

        /// <summary>
        /// GetPassword() method
        /// </summary>
        public virtual string GetPassword()
        {
            // The default is no password. Subclasses that hold one override this.
            return null;
        }

        /// <summary>
        /// Shown event
        /// </summary>
        public event EventHandler Shown = (d, e) => { };
        public event EventHandler Hidden = (d, e) => { };

        /// <summary>
        /// PasswordChanged event
        /// </summary>
        public event EventHandler PasswordChanged = (d, e) => { };

        /// <summary>
        /// OnCloseButtonClick() override
        /// </summary>
        protected override void OnCloseButtonClick(CancelEventArgs e)
        {
            base.OnCloseButtonClick(e);

            // With HideOnClose set, the close is cancelled and the window is only hidden, so the
            // same instance can be shown again. IsUserClosed records that the user dismissed it.
            if (HideOnClose)
            {
                // Close the window quietly
                e.Cancel = true;
                IsUserClosed = true;
                Hide();
            }
        }

        /// <summary>
        /// Dialog_IsVisibleChanged() event handler
        /// </summary>
        void Dialog_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Showing the dialog again clears IsUserClosed, so the flag only describes the most
            // recent hide.
            if ((bool)e.NewValue)
            {
                // Reset popped from user close
                IsUserClosed = false;

                // Show event
                Shown(this, EventArgs.Empty);
            }
            else
            {
                // Hidden event
                Hidden(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Dialog_Closed() event handler
        /// </summary>
        void Dialog_Closed(object sender, EventArgs e)
        {
            // Remove event handlers
            IsVisibleChanged -= Dialog_IsVisibleChanged;
            Closed -= Dialog_Closed;
        }

        /// <summary>
        /// OnPasswordChanged() method
        /// </summary>
        protected void OnPasswordChanged()
        {
            PasswordChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hide() interface method
        /// </summary>
        void IDialog.Hide()
        {
            Hide();
        }

        /// <summary>
        /// Close() interface method
        /// </summary>
        void IDialog.Close()
        {
            Close();
        }

        /// <summary>
        /// DataContext interface property
        /// </summary>
        object IDialog.DataContext
        {
            get { return this.DataContext; }
        }

        /// <summary>
        /// IsVisible interface property
        /// </summary>
        bool IDialog.IsVisible
        {
            get { return this.IsVisible; }
        }

        /// <summary>
        /// Closed interface event
        /// </summary>
        event EventHandler IDialog.Closed
        {
            add { Closed += value; }
            remove { Closed -= value; }
        }
    }
}
