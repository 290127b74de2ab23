/*
 * Splits ButtonCommand items between two collection-view filters: non-primary commands pass the
 * left filter and primary ones pass the right, so each command is accepted by exactly one of them.
 * Items that are not ButtonCommand are rejected by both filters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Garvelix.UI.Library.Commands;

namespace Garvelix.UI.View.Dialogs.Editor
{
    /// <summary>
    /// Interaction logic for EditActorDialog.xaml
    /// </summary>
    public partial class EditActorDialog : BaseEditorDialog
    {
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public EditActorDialog()
        {
            InitializeComponent();
        }

        private void LeftCommands_Filter(object sender, FilterEventArgs e)
        {
            ButtonCommand buttonCommand = e.Item as ButtonCommand;

            if (buttonCommand != null && buttonCommand.IsPrimary == false)
            {
                e.Accepted = true;
                return;
            }

            // Reached for non-ButtonCommand items and for primary commands.
            e.Accepted = false;
        }

        private void RightCommands_Filter(object sender, FilterEventArgs e)
        {
            ButtonCommand buttonCommand = e.Item as ButtonCommand;

            if (buttonCommand != null && buttonCommand.IsPrimary)
            {
                e.Accepted = true;
                return;
            }

            e.Accepted = false;
        }
    }
}
