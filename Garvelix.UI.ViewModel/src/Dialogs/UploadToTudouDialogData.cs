/*
 * Backs the video upload dialog, holding the category, title, description and keywords the user
 * enters. The upload command is enabled only when a video file with an .avi extension is set and
 * the text fields are not blank. Uploading starts through ApiManager once the service reports
 * authorisation; otherwise IsAuthorising is set, and its change handler requests authorisation and
 * starts a one-second polling timer that clears the flag on success. The completion handler is
 * attached when the dialog is created and detached when it closes. Leaving upload mode hides the
 * dialog, and hiding it resets the mode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq.Expressions;

using Garvelix.Services.Api;
using Garvelix.Services.VideoUpload;

using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;

using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
    public class UploadToTudouDialogData : BaseDialogData
    {
        public UploadToTudouDialogData()
        {
            // The name string given to each NotifyMember matches the property that reads it, so
            // keep the two in step if a property is renamed.
            m_IsAuthorising = new NotifyMember<bool>(this, "IsAuthorising", false);

            m_Category = new NotifyMember<string>(this, "Category", null);
            m_Title = new NotifyMember<string>(this, "Title", null);
            m_Description = new NotifyMember<string>(this, "Description", null);
            m_Keywords = new NotifyMember<string>(this, "Keywords", null);

            // Polls authorisation while IsAuthorising is true; only IsAuthorising_Changed starts
            // and stops it.
            m_Timer = new System.Windows.Threading.DispatcherTimer();
            m_Timer.Interval = TimeSpan.FromSeconds(1.0);
            m_Timer.Tick += new EventHandler(Timer_Tick);

            CancelCommand = new DelegateCommand(Cancel);
            // The command consults CanUpload to decide whether it can run, so the upload button is
            // disabled until the fields and file pass those checks.
            UploadCommand = new DelegateCommand(Upload, () => CanUpload);

            CancelAuthorisationCommand = new DelegateCommand(CancelAuthorisation);

            // Subscribed after the timer is created, because the handler starts or stops it.
            m_IsAuthorising.Changed += new EventHandler<ChangedEventArgs<bool>>(IsAuthorising_Changed);
        }

        /// <summary>
        /// Any switch to a mode other than Upload hides the dialog.
        /// </summary>
        protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
        {
            if (newMode != UIModes.Upload)
            {
                HideDialog();
            }
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateUploadVideoDialog(this);
        }

        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();

            // Pairs with the unsubscribe in OnDialogClosed; the event is reached through the
            // ApiManager type, so the handler stays attached, and keeps this object reachable,
            // until the dialog closes.
            ApiManager.OnVideoUploadCompleted += new ApiManager.OnVideoUploadCompletedDelegate(ApiManager_OnVideoUploadCompleted);
        }

        protected override void OnDialogHidden()
        {
            base.OnDialogHidden();

            // Resets only while still in Upload mode, so a hide triggered by a switch to another
            // mode in OnUIModeChanged leaves that new mode in place.
            if (GetVM().Mode.Mode == UIModes.Upload)
            {
                GetVM().Mode.Mode = UIModes.None;
            }
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();

            // Removal with a new delegate instance works because delegate removal matches on
            // target and method.
            ApiManager.OnVideoUploadCompleted -= new ApiManager.OnVideoUploadCompletedDelegate(ApiManager_OnVideoUploadCompleted);
        }


        public bool IsAuthorising
        {
            get
            {
                return m_IsAuthorising.Value;
            }
        }
        private NotifyMember<bool> m_IsAuthorising;


        /// <summary>
        /// Has no backing member and asks the service on each read, so bindings see a new value
        /// only when IsAuthorising_Changed raises a notification for it.
        /// </summary>
        public bool IsAuthorised
        {
            get
            {
                return UploadService.IsAuthorised();
            }
        }


        public IEnumerable<string> Categories
        {
            get
            {
                return UploadService.GetCategories();
            }
        }

        public string Category
        {
            get
            {
                return m_Category.Value;
            }
            set
            {
                m_Category.Value = value;
            }
        }
        private NotifyMember<string> m_Category;

        public string Title
        {
            get
            {
                return m_Title.Value;
            }
            set
            {
                m_Title.Value = value;
            }
        }
        private NotifyMember<string> m_Title;
        
        public string Description
        {
            get
            {
                return m_Description.Value;
            }
            set
            {
                m_Description.Value = value;
            }
        }
        private NotifyMember<string> m_Description;

        public string Keywords
        {
            get
            {
                return m_Keywords.Value;
            }
            set
            {
                m_Keywords.Value = value;
            }
        }
        private NotifyMember<string> m_Keywords;


        public string RequestUrl { get; private set; }

        public string CompleteUrl { get; private set; }


        public ICommand LoginCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand TermsCommand { get; private set; }

        public ICommand UploadCommand { get; private set; }

        public ICommand CancelAuthorisationCommand { get; private set; }


        /// <summary>
        /// Example: "clip.AVI" passes because the extension is lower-cased before comparison, while
        /// "clip.mp4", a path with no extension, or a blank Title fails.
        /// </summary>
        private bool CanUpload
        {
            get
            {
                string videoPath = GetVM().VideoFileName;

                if (string.IsNullOrWhiteSpace(videoPath) || string.IsNullOrWhiteSpace(Title) || string.IsNullOrWhiteSpace(Description) || string.IsNullOrWhiteSpace(Keywords))
                {
                    return false;
                }

                if (System.IO.Path.GetExtension(videoPath).ToLower() != ".avi")
                {
                    return false;
                }

                return true;
            }
        }

        private void Upload()
        {
            // When not authorised, nothing is queued; the user must press Upload again after
            // authorisation completes.
            if (UploadService.IsAuthorised())
            {
                ApiManager.StartUploadVideo(Category, Title, Description, Keywords, GetVM().VideoFileName, false);
            }
            else
            {
                m_IsAuthorising.Value = true;
            }
        }

        private void CancelAuthorisation()
        {
            m_IsAuthorising.Value = false;
        }

        private void Cancel()
        {
            CloseDialog();
        }

        private IVideoUploadService UploadService
        {
            get
            {
                return ServiceManager.Service;
            }
        }

        private void IsAuthorising_Changed(object sender, ChangedEventArgs<bool> e)
        {
            // Entering authorisation requests it and starts both the service monitor and the
            // timer; leaving it, by success or cancel, stops them in the reverse order.
            if (IsAuthorising)
            {
                UploadService.RequestAuthorisation();
                UploadService.StartAuthorisationMonitor();

                m_Timer.Start();
            }
            else
            {
                m_Timer.Stop();

                UploadService.StopAuthorisationMonitor();
            }

            // IsAuthorised has no member of its own, so its change is announced here each time the
            // authorising state flips.
            NotifyChanged(() => IsAuthorised);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Clearing the flag routes through IsAuthorising_Changed, which stops this timer.
            if (UploadService.IsAuthorised())
            {
                m_IsAuthorising.Value = false;
            }
        }

        private void ApiManager_OnVideoUploadCompleted(bool success)
        {
            // A failed upload shows no dialog here.
            if (success)
            {
                var data = new ConfirmationDialogData()
                {
                    Title = "[UIUploadCompleteDialog]TITLE",
                    Text = new string[]
                    {
                        "[UIUploadCompleteDialog]LABEL_UPLOAD_SUCCESSFUL"
                    },
                    Commands = new ICommand[]
                    {
                        new ButtonCommand()
                        {
                            Label = "[UIUploadToTudouDialog]BUTTON_OK",
                            IsDefault = true,
                            IsCancel = true
                        }
                    }
                };

                data.ShowDialog(true);
            }
        }

        private System.Windows.Threading.DispatcherTimer m_Timer;
    }
}
