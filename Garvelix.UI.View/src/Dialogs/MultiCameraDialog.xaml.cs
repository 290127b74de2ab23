/*
 * Code-behind for a dialog showing several cameras. The Cameras property stores its camera
 * sequence as the DataContext, which is how the XAML bindings see it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garvelix.UI.Library;
using System.Windows.Threading;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Media;
using Garvelix.Services.File;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.View;

namespace Garvelix.UI.View.Dialogs
{
    /// <summary>
    /// Interaction logic for MultiCameraDialog.xaml
    /// </summary>
    public partial class MultiCameraDialog : BaseDialog
    {
        /// <summary>
        /// Reads and writes the DataContext directly. The getter returns null whenever the
        /// DataContext is not a sequence of Camera.
        /// </summary>
        public IEnumerable<Camera> Cameras { get { return this.DataContext as IEnumerable<Camera>; } set { this.DataContext = value; } }

        public MultiCameraDialog()
        {
            this.InitializeComponent();
        }

        private void SetCameraMenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Viewport_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
