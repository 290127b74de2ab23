using System;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;

using Garvelix.UI.ViewModel.View;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Animation;
using Garvelix.UI.ViewModel.Dialogs.File;
using System.IO;

namespace Garvelix.UI.ViewModel.Dialogs.Picker
{
    /// <summary>
    /// Dialog view-data for the Imported Action Picker dialog
    /// </summary>
    public class ImportedActionPickerDialogData : BaseDialogData
    {
        /// <summary>
        /// Triggered when an action has been picked
        /// </summary>
        public event EventHandler<EventArgs<AnimButton>> Picked = delegate { };

        /// <summary>
        /// Gets the character
        /// </summary>
        public Character Character { get; private set; }        

        /// <summary>
        /// This is a one-shot debounce: each selection restarts it, and it stops itself on firing,
        /// so rapid changes of selection preview only the last action after 200 ms of quiet.
        /// </summary>
        private System.Timers.Timer m_Timer;

        /// <summary>
        /// Gets or sets the action
        /// </summary>
        private NotifyMember<AnimButton> m_Action;

        /// <summary>
        /// Initialises a new instance of the class
        /// </summary>
        /// <param name="character">The character</param>
        /// <param name="action">The action</param>
        public ImportedActionPickerDialogData(Character character, AnimButton action)
            : base()
        {
            this.Character = character;            
            m_Action = new NotifyMember<AnimButton>(this, "Action", action);

            this.ImportCommand = new DelegateCommand(ShowImportDialog);
            this.PreviewCommand = new DelegateCommand(Preview, CanPreview);
            this.ItemDoubleClickCommand = new DelegateCommand<AnimButton>(OnItemDoubleClick);
            this.OKCommand = new DelegateCommand<AnimButton>(Choose, CanChoose);

            m_Timer = new System.Timers.Timer();
            m_Timer.Interval = 200; // 200ms
            m_Timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
           
        }

        /// <summary>
        /// Gets or sets the action
        /// </summary>
        public AnimButton Action
        {
            get { return m_Action.Value; }
            set { m_Action.Value = value; }
        }

        /// <summary>
        /// Gets the Import command
        /// </summary>
        public ICommand ImportCommand { get; private set; }

        /// <summary>
        /// Gets the Preview command
        /// </summary>
        public ICommand PreviewCommand { get; private set; }

         /// <summary>
        /// Gets the ItemDoubleClick command
        /// </summary>
        public ICommand ItemDoubleClickCommand { get; private set; }

        /// <summary>
        /// Gets the OK command
        /// </summary>
        public ICommand OKCommand { get; private set; }

          void Timer_Elapsed(object sender, EventArgs e)
        {
          
            m_Timer.Stop();
            // This runs on a thread-pool thread, not the UI thread. It reads the current Action
            // rather than the item that started the timer.
            AnimButton action = this.Action;
            if (action != null && Services.Api.ApiManager.IsInitialised)
            {
                // This previews the bound Action at the moment the timer fires. The action found
                // in Preview is used only to decide whether to start the timer.
                Services.Api.ApiManager.PreviewCharacterAction(this.Character.ID, action.ID,true);
            }
        }

        /// <summary>
        /// Shows the import dialog
        /// </summary>
        private void ShowImportDialog()
        {
            /*
             * 1.  Display an Open File dialog
             * 2.  Load the actions from the selected FBX file
             */
            OpenFileDialogData data = new OpenFileDialogData()
            {
                Filters = new FileDialogData.FileFilter[] { FileDialogData.GetLocalisedFilter("UIImportedActionPickerDialog", "FILEFILTER_ANIMATION", "*.fbx"), FileDialogData.GetLocalisedFilter("UIImportedActionPickerDialog", "FILEFILTER_ALL", "*.*") }
            };
            data.IsMultiSelect = true;
            data.OpenCommand = new DelegateCommand<string[]>(Import);
            data.ShowDialog();
        }

        private void Import(string[] fileNames)
        {
            if (fileNames != null)
            {
                foreach (string fileName in fileNames)
                {
                    Import(fileName);
                }
            }
        }
        private void Import(string fileName)
        {
            // Missing files and imports made before the Api is initialised are skipped without any
            // error.
            if (System.IO.File.Exists(fileName) && Services.Api.ApiManager.IsInitialised)
            {
                Services.Api.ApiManager.ImportCharacterAnimation(this.Character.ID, fileName);
            }
        }

        /// <summary>
        /// Determines whether the button can respond to the parameter
        /// </summary>
        /// <param name="parameter">The parameter</param>
        /// <returns>Whether the button can be clicked</returns>
        private bool CanPreview(object parameter)
        {
            // This accepts either a direct action or the selection event args from the list, so
            // one command serves both the button and the SelectionChanged trigger.
            return (parameter is AnimButton || parameter is System.Windows.Controls.SelectionChangedEventArgs);
        }

        /// <summary>
        /// Previews the character's action
        /// </summary>
        /// <param name="parameter">The parameter</param>
        private void Preview(object parameter)
        {
            System.Windows.Controls.SelectionChangedEventArgs args = parameter as System.Windows.Controls.SelectionChangedEventArgs;
            AnimButton action = parameter as AnimButton;

            if (args != null && args.AddedItems.Count > 0)
            {
                // Only the first newly selected item is considered.
                action = args.AddedItems[0] as AnimButton;
            }

            if (action != null)
            {
                // The timer is stopped before it is started so that the countdown restarts from
                // zero.
                m_Timer.Stop();
                m_Timer.Start();
            }
        }                

        /// <summary>
        /// Triggered when an action has been double-clicked
        /// </summary>
        /// <param name="action">The action</param>
        private void OnItemDoubleClick(AnimButton action)
        {
            if (action != null)
            {
                Picked(this, new EventArgs<AnimButton>(action));
                // Unlike Choose, a double click on an empty spot neither picks nor closes.
                this.CloseDialog();
            }
        }

        /// <summary>
        /// Determines whether the button can respond to the parameter
        /// </summary>
        /// <param name="action">The action</param>
        /// <returns>Whether the button can be clicked</returns>
        private bool CanChoose(AnimButton action)
        {
            return (action != null);
        }

        /// <summary>
        /// Chooses the selected action
        /// </summary>
        /// <param name="action">The action</param>
        private void Choose(AnimButton action)
        {
            if (action != null)
            {
                Picked(this, new EventArgs<AnimButton>(action));
            }
            // The dialog always closes, even when nothing was picked.
            this.CloseDialog();
        }

        /// <summary>
        /// Creates an IDialog
        /// </summary>
        /// <returns>The dialog</returns>
        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateImportedActionPickerDialog(this);
        }

    }
}
