namespace Garvelix.UI.ViewModel.Dialogs
{
  using Garvelix.Services.Api;
  using Garvelix.Services.Website;
  using Garvelix.UI.Library;
  using Garvelix.UI.Library.Commands;
  using Garvelix.UI.ViewModel.View;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Windows.Input;

  /// <summary>
  /// The concrete class of an easter egg dialog data.
  /// </summary>
  public class EasterEggsDialogData : BaseDialogData
  {
    private NotifyMember<string> m_Code;
    private IEnumerable<Egg> m_Eggs;

    /// <summary>
    /// Initialises a new instance of the <see cref="Garvelix.UI.ViewModel.Dialogs.EasterEggsDialogData"/> class.
    /// </summary>
    public EasterEggsDialogData()
    {
      // Typing a code raises Code_Changed on every change, so matching is checked as the user
      // types.
      m_Code = new NotifyMember<string>(this, "Code");
      m_Code.Changed += Code_Changed;

      // Each egg's ID is passed to the web service for its URL, and its code is the key for the
      // unlocked state in settings.
      m_Eggs = new Egg[]
        {
          new Egg(0, "LABEL_JANNI", "22AYM389"),
          new Egg(1, "LABEL_SHARK", "336MHF15"),
          new Egg(2, "LABEL_BLOB", "2AER49DB"),
          new Egg(3, "LABEL_GALLERY", "83FGH5T1")
        };

      LaunchEggCommand = new DelegateCommand<Egg>(Launch, CanLaunch);

      foreach( var egg in m_Eggs)
      {
        egg.LaunchCommand = LaunchEggCommand;
        // The unlocked state is loaded from settings when the dialog data is built.
        egg.IsUnlocked = GetVM().Settings.IsEasterEggUnlocked(egg.Code);
      }
    }

    /// <summary>
    /// Gets or sets the code to use find the easter egg.
    /// </summary>
    /// <value>
    /// The code.
    /// </value>
    public string Code
    {
      get { return m_Code.Value; }
      set { m_Code.Value = value; }
    }

    /// <summary>
    /// Gets the eggs.
    /// </summary>
    /// <value>
    /// The eggs.
    /// </value>
    public IEnumerable<Egg> Eggs
    {
      get { return m_Eggs; }
    }

    /// <summary>
    /// Gets the launch egg command.
    /// </summary>
    /// <value>
    /// The launch egg command.
    /// </value>
    public ICommand LaunchEggCommand
    {
      get;
      private set;
    }

    /// <summary>
    /// Determines whether an easter egg can be launched.
    /// </summary>
    /// <param name="egg">The egg.</param>
    /// <returns>
    /// <c>true</c> if it can be launched; otherwise <c>false</c>.
    /// </returns>
    private bool CanLaunch(Egg egg)
    {
      // The command runs for any non-null egg, locked or not.
      return (egg != null);
    }

    /// <summary>
    /// Launches the specified easter egg.
    /// </summary>
    /// <param name="egg">The egg.</param>
    private void Launch(Egg egg)
    {
      if (egg != null)
      {
        string url = ServiceManager.Service.GetEasterEggUrl(egg.ID);
        // A blank URL from the service means nothing is opened.
        if (String.IsNullOrWhiteSpace(url) == false)
        {
          // Process.Start on a URL opens it through the shell, normally the default browser.
          Process.Start(url);
        }
      }
    }

    /// <summary>
    /// Called when the code changes.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void Code_Changed(object sender, EventArgs e)
    {
      foreach (var egg in Eggs)
      {
        // The match ignores case, and an unlocked egg is skipped, so a code already found shows no
        // dialog again.
        if ((egg.IsUnlocked == false) && (egg.Code.ToUpper() == Code.ToUpper()))
        {
          var dialog = new ConfirmationDialogData()
          {
            Title = "[UIEasterEggsDialog]TITLE_DISCOVERY",
            Text = new string[] { "[UIEasterEggsDialog]LABEL_DISCOVERY", "\t\t" + ApiManager.Localise("UIEasterEggsDialog", egg.Label) + "\t\t" },
            Commands = new ICommand[] 
            {
              new ButtonCommand()
              {
                 Label = "[UIEasterEggsDialog]BUTTON_CLOSE",
                 IsDefault = true,
                 IsCancel = true,
              },
            },
          };

          // The confirmation is modal, so the egg is marked unlocked and saved only after the user
          // closes it.
          dialog.ShowDialog(true);

          egg.IsUnlocked = true;
          // Saving to settings keeps the unlock across new instances of this dialog.
          GetVM().Settings.SetEasterEggUnlocked(egg.Code, true);
        }
      }
    }

    /// <summary>
    /// Creates the dialog.
    /// </summary>
    /// <returns></returns>
    protected override IDialog CreateDialog()
    {
      return GetVM().Dialogs.CreateEasterEggsDialog(this);
    }

    /// <summary>
    /// The bare bones of an easter egg.
    /// </summary>
    public class Egg : BaseNotify
    {
      private NotifyMember<bool> m_IsUnlocked;

      /// <summary>
      /// Initialises a new instance of the <see cref="Egg"/> class.
      /// </summary>
      /// <param name="id">The ID.</param>
      /// <param name="label">The label.</param>
      /// <param name="code">The code.</param>
      public Egg(int id, string label, string code)
      {
        m_IsUnlocked = new NotifyMember<bool>(this, "IsUnlocked");

        ID = id;
        Label = label;
        Code = code;
      }

      /// <summary>
      /// Gets the ID.
      /// </summary>
      /// <value>
      /// The ID.
      /// </value>
      public int ID
      {
        get;
        private set;
      }

      /// <summary>
      /// Gets the label.
      /// </summary>
      /// <value>
      /// The label.
      /// </value>
      public string Label
      {
        get;
        private set;
      }

      /// <summary>
      /// Gets the code.
      /// </summary>
      /// <value>
      /// The code.
      /// </value>
      public string Code
      {
        get;
        private set;
      }

      /// <summary>
      /// Gets or sets the launch command.
      /// </summary>
      /// <value>
      /// The launch command.
      /// </value>
      public ICommand LaunchCommand
      {
        get;
        set;
      }

      /// <summary>
      /// Gets or sets a value indicating whether this instance is unlocked.
      /// </summary>
      /// <value>
      ///   <c>true</c> if this instance is unlocked; otherwise, <c>false</c>.
      /// </value>
      public bool IsUnlocked
      {
        get { return m_IsUnlocked.Value; }
        set { m_IsUnlocked.Value = value; }
      }
    }
  }
}
