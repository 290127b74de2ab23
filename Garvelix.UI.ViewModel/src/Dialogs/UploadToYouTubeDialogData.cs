using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;
using Garvelix.Services.Api;
using Garvelix.Services.VideoUpload;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Choices;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
  /// <summary>
  /// UploadToYouTubeDialogData extends BaseDialogData to represent a UploadToYouTube Dialog.
  /// </summary>
  public class UploadToYouTubeDialogData : BaseDialogData
  {
    public UploadToYouTubeDialogData()
    {
      m_UserName = new NotifyMember<string>(this, "UserName", null);
      m_Category = new NotifyMember<string>(this, "Category", null);
      m_Title = new NotifyMember<string>(this, "Title", null);
      m_Description = new NotifyMember<string>(this, "Description", null);
      m_Keywords = new NotifyMember<string>(this, "Keywords", null);
      m_IsPrivate = new NotifyMember<bool>(this, "IsPrivate", false);
      // Login and Upload are gated by their Can* checks; LoginCommand is refreshed when the
      // password changes so the button re-enables.
      LoginCommand = new DelegateCommand(Login, () => CanLogin);
      CancelCommand = new DelegateCommand(Cancel);
      TermsCommand = new DelegateCommand(LaunchTerms);
      YouTubeCommand = new DelegateCommand(LaunchYouTube);
      UploadCommand = new DelegateCommand(Upload, () => CanUpload);
    }

    /// <summary>
    /// Gets whether the User is logged in.
    /// </summary>
    public bool IsLoggedIn { get { return this.UploadService.IsLoggedIn(); } }

    /// <summary>
    /// Gets or sets the User Name to use.
    /// </summary>
    public string UserName { get { return m_UserName.Value; } set { m_UserName.Value = value; } }

    /// <summary>
    /// Gets the Titles of Categories that Videos can be uploaded to.
    /// </summary>
    public IEnumerable<string> Categories { get { return this.UploadService.GetCategories(); } }

    /// <summary>
    /// Gets or sets the Title of the Category that this video should be uploaded to.
    /// </summary>
    public string Category { get { return m_Category.Value; } set { m_Category.Value = value; } }

    /// <summary>
    /// Gets or sets the Title of this video.
    /// </summary>
    public string Title { get { return m_Title.Value; } set { m_Title.Value = value; } }

    /// <summary>
    /// Gets or sets the Description of this video.
    /// </summary>
    public string Description { get { return m_Description.Value; } set { m_Description.Value = value; } }

    /// <summary>
    /// Gets or sets the Keywords to associate with this video.
    /// </summary>
    public string Keywords { get { return m_Keywords.Value; } set { m_Keywords.Value = value; } }

    /// <summary>
    /// Gets the choice to use for Video Privacy.
    /// </summary>
    public IEnumerable<BoolChoiceItem> PrivacyChoices
    {
      get
      {
        return new BoolChoiceItem[]{
          new BoolChoiceItem("[UIUploadToYouTubeDialog]LABEL_PRIVATE", true),
          new BoolChoiceItem("[UIUploadToYouTubeDialog]LABEL_PUBLIC",  false),
        };
      }
    }

    /// <summary>
    /// Gets or sets whether this video should be marked as Private.
    /// </summary>
    public bool IsPrivate { get { return m_IsPrivate.Value; } set { m_IsPrivate.Value = value; } }

    /// <summary>
    /// Gets the Login Command.
    /// </summary>
    public ICommand LoginCommand { get; private set; }

    /// <summary>
    /// Gets the Cancel Command.
    /// </summary>
    public ICommand CancelCommand { get; private set; }

    /// <summary>
    /// Gets the Terms Command.
    /// </summary>
    public ICommand TermsCommand { get; private set; }

    /// <summary>
    /// Gets the YouTube Hyperlink Command.
    /// </summary>
    public ICommand YouTubeCommand { get; private set; }

    /// <summary>
    /// Gets the Upload Command.
    /// </summary>
    public ICommand UploadCommand { get; private set; }

    /// <summary>
    /// Gets whether the User can Login.
    /// </summary>
    private bool CanLogin
    {
      get
      {
        var dialog = this.Dialog;
        // The password lives on the dialog, not in this view-model, so with no dialog created
        // login is always disabled.
        if (dialog == null || this.IsLoggedIn || String.IsNullOrWhiteSpace(this.UserName) || String.IsNullOrWhiteSpace(dialog.GetPassword()))
        {
          // We are Null or already logged in.
          return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Handle the Login Command.
    /// </summary>
    private void Login()
    {
      // The progress dialog is shown before the blocking Login call and closed right after it,
      // whatever the result.
      var loginDialog = new ConfirmationDialogData()
      {
        Title = "[UIUploadToYouTubeDialog]TITLE_LOGGING_IN",
        Text = new string[] { "[UIUploadToYouTubeDialog]LABEL_LOGGING_IN" },
      };
      loginDialog.ShowDialog(true);

      // Login runs synchronously on the calling thread; the dialog stays busy until it returns.
      bool success = this.UploadService.Login(this.UserName, this.Dialog.GetPassword());

      loginDialog.CloseDialog();

      if (success)
      {
        // IsLoggedIn has no backing member, so it must be announced by hand for bindings to
        // re-read the service.
        this.NotifyChanged("IsLoggedIn");
      }
      else
      {
        var failDialog = new ConfirmationDialogData()
        {
          Title = "[UIUploadToYouTubeDialog]TITLE_LOGIN_ERROR",
          Text = new string[] { "[UIUploadToYouTubeDialog]LABEL_LOGIN_ERROR" },
          Commands = new ICommand[] { new ButtonCommand() { Label = "[UIUploadToYouTubeDialog]BUTTON_OK", IsDefault = true, IsCancel = true } }
        };
        failDialog.ShowDialog(true);
      }
    }

    /// <summary>
    /// Gets the Terms Of Use from YouTube.
    /// </summary>
    private void LaunchTerms()
    {
      Process.Start("http://www.youtube.com/t/terms");
    }

    /// <summary>
    /// Launches YouTube.
    /// </summary>
    public void LaunchYouTube()
    {
      Process.Start("http://www.youtube.com");
    }

    /// <summary>
    /// Gets whether the User can Upload.
    /// </summary>
    private bool CanUpload
    {
      get
      {
        string videoFileName = this.GetVM().VideoFileName;
        // Category is not checked here, so an upload can start with a null Category.
        if (String.IsNullOrWhiteSpace(videoFileName) || String.IsNullOrWhiteSpace(this.Title) || String.IsNullOrWhiteSpace(this.Description) || String.IsNullOrWhiteSpace(this.Keywords))
        {
          // We are missing properties.
          return false;
        }
        // Only ".avi" files are accepted; ToLower makes "Movie.AVI" pass as well.
        if (Path.GetExtension(videoFileName).ToLower() != ".avi")
        {
          // File Extension is wrong.
          return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Handle the Upload Command.
    /// </summary>
    private void Upload()
    {
      // Upload is fire-and-forget; its result arrives later through OnVideoUploadCompleted.
      if (ApiManager.IsInitialised)
      {
        ApiManager.StartUploadVideo(this.Category, this.Title, this.Description, this.Keywords, this.GetVM().VideoFileName, this.IsPrivate);
      }
    }

    /// <summary>
    /// Handle the Cancel Command.
    /// </summary>
    private void Cancel()
    {
      CloseDialog();
    }

    #region Event Handlers

    /// <summary>
    /// Handle a change to the Password of the Dialog.
    /// </summary>
    private void Dialog_PasswordChanged(object sender, EventArgs e)
    {
      // CanLogin reads the password from the dialog, so the command must be re-evaluated on each
      // password edit.
      this.LoginCommand.Refresh();
    }

    /// <summary>
    /// Handle the completion of the upload of the video.
    /// </summary>
    private void ApiManager_OnVideoUploadCompleted(bool success)
    {
      // A failed upload shows nothing here; only success opens a confirmation.
      if (success)
      {
        var successDialog = new ConfirmationDialogData()
        {
          Title = "[UIUploadCompleteDialog]TITLE",
          Text = new string[] { "[UIUploadCompleteDialog]LABEL_UPLOAD_SUCCESSFUL" },
          Commands = new ICommand[] { new ButtonCommand() { Label = "[UIUploadToYouTubeDialog]BUTTON_OK", IsDefault = true, IsCancel = true } }
        };
        successDialog.ShowDialog(true);
      }
    }
    #endregion

    protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
    {
      // Leaving Upload mode hides the dialog without closing it, so the event handlers stay
      // attached.
      if (newMode != UIModes.Upload)
      {
        HideDialog();
      }
    }

    protected override IDialog CreateDialog()
    {
      return this.GetVM().Dialogs.CreateUploadVideoDialog(this);
    }

    protected override void OnDialogCreated()
    {
      base.OnDialogCreated();
      // Subscriptions are made per created dialog and removed in OnDialogClosed; hiding does not
      // remove them.
      this.Dialog.PasswordChanged += Dialog_PasswordChanged;
      ApiManager.OnVideoUploadCompleted += ApiManager_OnVideoUploadCompleted;
    }

    protected override void OnDialogHidden()
    {
      base.OnDialogHidden();
      // The check stops hiding from overwriting a mode that has already moved on, such as when
      // OnUIModeChanged hid the dialog.
      if (this.GetVM().Mode.Mode == UIModes.Upload)
      {
        this.GetVM().Mode.Mode = UIModes.None;
      }
    }

    protected override void OnDialogClosed()
    {
      base.OnDialogClosed();

      // Must mirror the subscriptions in OnDialogCreated, or a reopened dialog would run each
      // handler twice.
      this.Dialog.PasswordChanged -= Dialog_PasswordChanged;
      ApiManager.OnVideoUploadCompleted -= ApiManager_OnVideoUploadCompleted;
    }

    /// <summary>
    /// Gets The Upload Service used for logging in and uploading.
    /// </summary>
    private IVideoUploadService UploadService { get { return ServiceManager.Service; } }

    #region Members

    private NotifyMember<string> m_UserName;
    private NotifyMember<string> m_Category;
    private NotifyMember<string> m_Title;
    private NotifyMember<string> m_Description;
    private NotifyMember<string> m_Keywords;
    private NotifyMember<bool> m_IsPrivate;
    #endregion
  }

}
