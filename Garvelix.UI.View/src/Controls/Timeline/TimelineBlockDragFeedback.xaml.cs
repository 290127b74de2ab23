#region Namespace Imports
/**********************************************************************************************************************/

// Framework
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

// Garvelix

using System.Windows.Controls;
using System.Windows.Media.Effects;
using Garvelix.UI.View.Helpers;

/**********************************************************************************************************************/
#endregion

namespace Garvelix.UI.View.Controls.Timeline
{
    #region Class: TimelineBlockDragFeedback
    /**********************************************************************************************************************/
    /// <summary>
    /// Interaction logic for TimelineBlockDragFeedback.xaml
    /// </summary>
    public partial class TimelineBlockDragFeedback : Window
    {
        #region Methods

        /// <summary>
        /// Resources are merged after InitializeComponent, so they are in place before the window
        /// is first shown.
        /// </summary>
        public TimelineBlockDragFeedback()
        {
            InitializeComponent();
            InitialiseResources();
        }

        public void UpdatePosition()
        {
            // Cursor position comes from the shared mouse helper rather than a WPF event, so this
            // can be called while a drag is under way.
            Point p = MouseUtilities.GetCursorPos();

            // Centres the window horizontally on the cursor and keeps its bottom edge 10 above it;
            // with ActualWidth 200 and ActualHeight 40 at cursor (500,300), Left is 400 and Top is
            // 250.
            Left = p.X - this.ActualWidth / 2;
            Top = p.Y - (this.ActualHeight + 10);
        }

        private void InitialiseResources()
        {
            // Skipped in the designer, where loading these dictionaries from code is not wanted.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // add in the resources if we are not running as a designer
                // we can't do it any other way as the app.xaml prevents it from loading if we
                // aren't running in the design mode.

                ResourceDictionary rd = new ResourceDictionary();
                // The pack path names the component assembly directly, so renaming that assembly
                // breaks this lookup.
                rd.Source = new Uri("GarvelixUIView;component/Themes/Generic.xaml", UriKind.RelativeOrAbsolute);
                this.Resources.MergedDictionaries.Add(rd);

                // Added after the generic dictionary, so on any key clash the theme's entries win
                // the lookup.
                this.Resources.MergedDictionaries.Add(ThemeSelector.Instance);                  // we also need a separate theme dictionary                
            }
        }

        #endregion
    }
    /**********************************************************************************************************************/
    #endregion
}
