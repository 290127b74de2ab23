/*
 * Holds the options for importing an FBX file and runs the import through a command bound by the
 * dialog. Three Boolean options sit in NotifyMember fields with defaults of off, on and off. Each
 * option has a two-entry choice list whose labels come from prefixed keys. ImportCommand calls
 * CanImport and Import, which both ignore their argument and use the FileName property instead.
 * Import passes the file name and the three options to ApiManager.ImportFbx and then closes the
 * dialog, while CreateDialog hands this object to the dialog factory.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Choices;
using Garvelix.UI.ViewModel.View;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Dialogs
{
    public class ImportFbxDialogData : BaseDialogData
    {
        #region Members
        private NotifyMember<bool> m_AbsoluteSpawning;
        private NotifyMember<bool> m_AutoGrouping;
        private NotifyMember<bool> m_AbortOnErrors;
        #endregion Members

        #region Constructors
        public ImportFbxDialogData()
        {
            // Defaults: absolute spawning off, auto grouping on, abort on errors off.
            m_AbsoluteSpawning = new NotifyMember<bool>(this, "AbsoluteSpawning", false);
            m_AutoGrouping = new NotifyMember<bool>(this, "AutoGrouping", true);
            m_AbortOnErrors = new NotifyMember<bool>(this, "AbortOnErrors", false);

            // The command's string parameter reaches CanImport and Import but neither uses it;
            // both read FileName.
            ImportCommand = new DelegateCommand<String>(Import, CanImport);
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// A plain property with no change notification, read by both CanImport and Import.
        /// </summary>
        public String FileName { get; set; }
        public IEnumerable<BoolChoiceItem> AbsoluteSpawningChoices
        {
            get
            {
                // A new array is built on every read. Key index [0] pairs with false and [1] with
                // true, so the second entry turns the option on.
                return new BoolChoiceItem[]
                {
                    new BoolChoiceItem(Localise("VALUE_ABSOLUTE_SPAWNING[0]"), false),
                    new BoolChoiceItem(Localise("VALUE_ABSOLUTE_SPAWNING[1]"), true)
                };
            }
        }
        public Boolean AbsoluteSpawning
        {
            get
            {
                return m_AbsoluteSpawning.Value;
            }
            set
            {
                m_AbsoluteSpawning.Value = value;
            }
        }
        public IEnumerable<BoolChoiceItem> AutoGroupingChoices
        {
            get
            {
                return new BoolChoiceItem[]
                {
                    new BoolChoiceItem(Localise("VALUE_AUTO_GROUPING[0]"), false),
                    new BoolChoiceItem(Localise("VALUE_AUTO_GROUPING[1]"), true)
                };
            }
        }
        public Boolean AutoGrouping
        {
            get
            {
                return m_AutoGrouping.Value;
            }
            set
            {
                m_AutoGrouping.Value = value;
            }
        }
        public IEnumerable<BoolChoiceItem> AbortOnErrorsChoices
        {
            get
            {
                return new BoolChoiceItem[]
                {
                    new BoolChoiceItem(Localise("VALUE_ABORT_ON_ERRORS[0]"), false),
                    new BoolChoiceItem(Localise("VALUE_ABORT_ON_ERRORS[1]"), true)
                };
            }
        }
        public Boolean AbortOnErrors
        {
            get
            {
                return m_AbortOnErrors.Value;
            }
            set
            {
                m_AbortOnErrors.Value = value;
            }
        }
        public ICommand ImportCommand { get; private set; }
        #endregion Properties

        #region Methods
        private Boolean CanImport(String fileName)
        {
            return !String.IsNullOrWhiteSpace(FileName);
        }
        private void Import(String fileName)
        {
            // The CanImport test is repeated here, so a blank or whitespace name does nothing and
            // leaves the dialog open, even if Import is reached without CanImport being checked
            // first.
            if (!String.IsNullOrWhiteSpace(FileName))
            {
                // If the API is not initialised the import is skipped, but the dialog still
                // closes.
                if (ApiManager.IsInitialised)
                {
                    ApiManager.ImportFbx(FileName, AbsoluteSpawning, AutoGrouping, AbortOnErrors);
                }

                CloseDialog();
            }
        }

        private String Localise(String text)
        {
            // Only adds a prefix and translates nothing itself; "VALUE_AUTO_GROUPING[1]" becomes
            // "[UIImportFbxDialog]VALUE_AUTO_GROUPING[1]".
            return "[UIImportFbxDialog]" + text;
        }
        protected override IDialog CreateDialog()
        {
            // Passes this object to the factory, so the created dialog is given these options and
            // this command.
            return GetVM().Dialogs.CreateImportFbxDialog(this);
        }
        #endregion Methods
    }
}
