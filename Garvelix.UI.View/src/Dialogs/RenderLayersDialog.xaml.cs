/*
 * Builds the dialog from markup and supplies a list-panel filter that passes only Actor items. It
 * passes all of them when the filter is empty, and otherwise those whose upper-cased label
 * contains the filter text.
 */
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.View.Controls.Widgets;

namespace Garvelix.UI.View.Dialogs
{
    public partial class RenderLayersDialog : BaseDialog
    {
        public RenderLayersDialog()
        {
            this.InitializeComponent();
        }

        private bool ListPanel_Filter(object obj, string filter)
        {
            var actor = obj as Actor;
            if (actor != null)
            {
                if (string.IsNullOrEmpty(filter) == true)
                {
                    return true;
                }
                else if (actor.Label.ToUpper().Contains(filter) == true)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
