/*
 * Dialog data for the welcome dialog. HideWelcome is read from the settings when the object is
 * constructed, and each later change is written back to the settings through the member's Changed
 * handler. IsPlayPlusBranding reads the licence each time it is asked for and raises no change
 * notification.
 */
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.View;
namespace Garvelix.UI.ViewModel.Dialogs
{
    public class WelcomeDialogData : BaseDialogData
    {
        #region Constructor

        public WelcomeDialogData()
        {
            // GetVM() is called here in the constructor, so the view model and its settings must
            // already exist when this object is created.
            m_HideWelcome = new NotifyMember<bool>(this, "HideWelcome", GetVM().Settings.HideWelcome);
            m_HideWelcome.Changed += HideWelcome_Changed;
        }

        #endregion

        #region Properties

        public bool HideWelcome
        {
            get
            {
                return m_HideWelcome.Value;
            }
            set
            {
                m_HideWelcome.Value = value;
            }
        }

        public bool IsPlayPlusBranding
        {
            get
            {
                return GetVM().Licence.IsPlayPlus;
            }
        }

        #endregion

        #region Event hanlders

        private void HideWelcome_Changed(object sender, System.EventArgs e)
        {
            // Runs only on a change of value, so the settings are not touched when the dialog just
            // opens.
            GetVM().Settings.HideWelcome = HideWelcome;
        }

        #endregion

        #region Base methods

        protected override Garvelix.UI.ViewModel.View.IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateWelcomeDialog(this);
        }

        #endregion

        #region Internal members

        private NotifyMember<bool> m_HideWelcome;



        #endregion

    }
}
