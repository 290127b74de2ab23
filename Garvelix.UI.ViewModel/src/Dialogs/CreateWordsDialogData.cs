/*
 * Keeps the text and grouping choice for a dialog that sends text to ApiManager.SpawnText, and
 * exposes both to the view as change-notifying properties. CreateCommand runs Create only when
 * Text holds a non-whitespace character. After a send the box is cleared, ready for the next
 * entry. When the UI mode returns to None the dialog is shown again, unless the user closed it; in
 * every other mode it is hidden.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;

using Garvelix.Services.Api;

using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Choices;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
    [DebuggerDisplay("Text = {Text}, IsGrouped = {IsGrouped}")]
    public class CreateWordsDialogData : BaseDialogData
    {
        public CreateWordsDialogData()
        {
            // Text starts as null, so CanCreate is false until the user types something. IsGrouped
            // defaults to true, which matches the first entry of GroupingOptions.
            m_Text = new NotifyMember<string>(this, "Text", (string)null);
            m_IsGrouped = new NotifyMember<bool>(this, "IsGrouped", true);

            CreateCommand = new DelegateCommand(Create, () => CanCreate);
        }

        public string Text
        {
            get { return m_Text.Value; }
            set { m_Text.Value = value; }
        }
        private NotifyMember<string> m_Text;

        public bool IsGrouped
        {
            get { return m_IsGrouped.Value; }
            set { m_IsGrouped.Value = value; }
        }
        private NotifyMember<bool> m_IsGrouped;

        public IEnumerable<BoolChoiceItem> GroupingOptions
        {
            get
            {
                // Each read builds a new array with new BoolChoiceItem instances. The first item
                // maps to true and the second to false, the two values IsGrouped can take.
                return new[]
                {
                    new BoolChoiceItem("[UICreateWordsDialog]OPTION_GROUP", true),
                    new BoolChoiceItem("[UICreateWordsDialog]OPTION_DONT_GROUP", false)
                };
            }
        }


        public ICommand CreateCommand
        {
            get;
            private set;
        }
        private bool CanCreate
        {
            get { return (!string.IsNullOrWhiteSpace(Text)); }
        }

        private void Create()
        {
            // Applies the same test as CanCreate, so a direct call with blank or whitespace text
            // does nothing.
            if (!string.IsNullOrWhiteSpace(Text))
            {
                if (ApiManager.IsInitialised)
                {
                    ApiManager.SpawnText(Text, IsGrouped);
                }

                // Text is cleared even when ApiManager is not initialised, so in that case the
                // typed text is dropped without being sent. Clearing it also makes CanCreate false
                // again.
                Text = string.Empty;
            }
        }

        protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, Garvelix.UI.ViewModel.State.UIMode mode)
        {
            if (newMode == UIModes.None)
            {
                // A null Dialog means it has never been created. IsDialogUserClosed stops a dialog
                // the user shut from coming back on every mode change.
                if ((Dialog != null) && (!IsDialogUserClosed))
                {
                    ShowDialog(true);
                }
            }
            else
            {
                HideDialog();
            }
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateCreateWordsDialog(this);
        }
    }
}
