using System;
using System.Collections.Generic;
using Garvelix.Services.Api;
using Garvelix.UI.Library;

namespace Garvelix.UI.ViewModel.State
{
  /// <summary>
  /// SetFile holds the common Movie Details, shared between all modes.
  /// </summary>
  public class SetFile : BaseNotify
  {
    /// <summary>
    /// Gets or Sets the Current File Path.
    /// </summary>
    public string FileName
    {
      get { return m_FileName.Value;  }
      set
      {
        m_FileName.Value = value;
        // Only a non-blank name updates LastFileName, so clearing FileName on close keeps the last
        // real path remembered.
        if (!String.IsNullOrWhiteSpace(value))
        {
          LastFileName = value;
        }
      }
    }

    /// <summary>
    /// Gets the Friendly FileName to display in the UI.
    /// This is the Localised "Untitled" if FileName is blank.
    /// </summary>
    public string FriendlyFileName { get { return m_FriendlyFileName.Value; } private set { m_FriendlyFileName.Value = value; } }

    /// <summary>
    /// Gets the Last recorded FileName.  This is remembered even after file is closed.
    /// </summary>
    public string LastFileName { get { return m_LastFileName.Value; } private set { m_LastFileName.Value = value; } }

    /// <summary>
    /// Gets or Sets whether the movie setup has changed since it was last saved.
    /// </summary>
    public bool HasChanges { get { return m_HasChanges.Value; } set { m_HasChanges.Value = value; } }

    public List<string> History { get; set; }


    /// <summary>
    /// Constructor
    /// </summary>
    public SetFile()
    {
      m_FileName = new NotifyMember<string>(this, "FileName", null);
      m_FriendlyFileName = new NotifyMember<string>(this, "FriendlyFileName", null);
      m_HasChanges = new NotifyMember<bool>(this, "HasChanges", false);
      m_LastFileName = new NotifyMember<string>(this, "LastFileName", null);
      History = new List<string>();
      // The handler is attached after the members exist, so every later FileName change keeps
      // FriendlyFileName in step.
      m_FileName.Changed += FileName_Changed;
      // If the Api is not yet initialised, the localised "Untitled" cannot be read now; this
      // handler fills it in once initialisation happens.
      ApiManager.OnInitialise += ApiManager_OnInitialise;
      // Runs once at construction; with a null FileName and no initialised Api, FriendlyFileName
      // stays null until OnInitialise fires.
      SyncFriendlyName();
    }

    private void SyncFriendlyName()
    {
      // Blank or whitespace names show the localised "Untitled" label rather than the raw value.
      if (String.IsNullOrWhiteSpace(FileName))
      {
        if (ApiManager.IsInitialised)
        {
          this.FriendlyFileName = ApiManager.Localise("UserInterface", "LABEL_WINDOW_UNTITLED");
        }
      }
      else
      {
        this.FriendlyFileName = FileName;
      }
    }

    #region Event Handlers

    private void FileName_Changed(object sender, ChangedEventArgs<string> e)
    {
      SyncFriendlyName();
    }

    void ApiManager_OnInitialise()
    {
      SyncFriendlyName();
    }
    #endregion

    #region Members
    private NotifyMember<string> m_FileName;
    private NotifyMember<string> m_FriendlyFileName;
    private NotifyMember<string> m_LastFileName;
    private NotifyMember<bool> m_HasChanges;
    #endregion
  }
}
