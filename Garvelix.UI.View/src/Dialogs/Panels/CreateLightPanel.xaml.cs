/*
 * A panel exposing a bindable CreateCommand together with two list handlers. One is a filter that
 * keeps LightItem entries whose upper-cased label contains the filter text. The other clicks
 * CreateButton when a LightItem is double-clicked, so a double-click takes the same path as
 * pressing the button.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Garvelix.UI.Library.Extensions;
using Garvelix.UI.View.Controls.Widgets;
using Garvelix.UI.ViewModel.Data;

namespace Garvelix.UI.View.Dialogs.Panels
{
    /// <summary>
    /// Interaction logic for CreateLightPanel.xaml
    /// </summary>
    public partial class CreateLightPanel : UserControl
    {
        public CreateLightPanel()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty CreateCommandProperty =
            DependencyProperty.Register("CreateCommand", typeof(ICommand), typeof(CreateLightPanel),
                new PropertyMetadata(null));

        public ICommand CreateCommand
        {
            get { return (ICommand)GetValue(CreateCommandProperty); }
            set { SetValue(CreateCommandProperty, value); }
        }

        private bool ListPanel_Filter(object obj, string filter)
        {
            LightItem item = obj as LightItem;

            if (item != null)
            {
                if (string.IsNullOrEmpty(filter))
                    return true;

                // Only the label is upper-cased here, and the filter text is compared exactly as
                // it is passed in.
                if (item.Label.ToUpper().Contains(filter))
                    return true;
            }

            // Objects that are not LightItem are always filtered out, even when the filter is
            // empty.
            return false;
        }

        private void ListPanel_ItemDoubleClick(object sender, ItemMouseEventArgs e)
        {
            if (e.Item is LightItem)
                ControlExtensions.PerformClick(this.CreateButton);
        }
    }
}
