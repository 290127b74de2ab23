/*
 * Holds the actor and label that a save-favourite dialog edits, and exposes Save and Cancel
 * commands for binding. SaveCommand is enabled through CanSave only when an actor is chosen and
 * the label is not blank. Save repeats that check, also requires the API to be initialised, and
 * then asks ApiManager to store the favourite under the actor's ID. Both commands close the
 * dialog, and CreateDialog builds the matching dialog through the view model's dialog factory.
 */
namespace Garvelix.UI.ViewModel.Dialogs
{
    using Garvelix.Services.Api;
    using Garvelix.UI.Library;
    using Garvelix.UI.Library.Commands;
    using Garvelix.UI.ViewModel.Actors;
    using Garvelix.UI.ViewModel.View;
    using System.Diagnostics;
    using System.Windows.Input;

    [DebuggerDisplay("Actor = {Actor}, Label = {Label}")]
    public class SaveFavouriteDialogData : BaseDialogData
    {
        public SaveFavouriteDialogData()
        {
            m_Actor = new NotifyMember<Actor>(this, "Actor", null);
            m_Label = new NotifyMember<string>(this, "Label", null);

            SaveCommand = new DelegateCommand(Save, CanSave);
            CancelCommand = new DelegateCommand(Cancel);
        }

        //Actor
        private NotifyMember<Actor> m_Actor;

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { m_Actor.Value = value; }
        }

        //Label
        private NotifyMember<string> m_Label;

        public string Label
        {
            get { return m_Label.Value; }
            set { m_Label.Value = value; }
        }

        //SaveCommand
        public ICommand SaveCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// An empty or whitespace-only label keeps the command disabled, even when an actor is
        /// selected.
        /// </summary>
        private bool CanSave()
        {
            Actor actor = Actor;
            return (actor != null && !string.IsNullOrWhiteSpace(Label));
        }

        /// <summary>
        /// The checks are repeated here because the command can run without CanSave being
        /// consulted, and here ApiManager.IsInitialised must also hold.
        /// </summary>
        private void Save()
        {
            Actor actor = Actor;

            if (actor != null && !string.IsNullOrWhiteSpace(Label) && ApiManager.IsInitialised)
            {
                ApiManager.SaveFavourite(actor.ID, Label);
            }

            // The dialog closes even when nothing was saved, for example when the API is not yet
            // initialised.
            CloseDialog();
        }

        private void Cancel()
        {
            CloseDialog();
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateSaveFavouriteDialog(this);
        }
    }
}
