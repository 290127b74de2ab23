namespace Garvelix.UI.ViewModel.Dialogs.Editor
{
  using Garvelix.UI.Library;
  using Garvelix.UI.Library.Commands;
  using Garvelix.UI.ViewModel.Actors;
  using Garvelix.UI.ViewModel.Props;
  using Garvelix.UI.ViewModel.View;
  using System;
  using System.ComponentModel;
  using System.Windows.Data;
  using System.Windows.Input;

  /// <summary>
  /// The concrete class of an edit character item dialog data.
  /// </summary>
  public class EditCharacterItemDialogData : BaseDialogData
  {
    private NotifyMember<CharacterItem> m_Item;

    /// <summary>
    /// Initialises a new instance of the <see cref="Garvelix.UI.ViewModel.Dialogs.Editor.EditCharacterItemDialogData"/> class.
    /// </summary>
    public EditCharacterItemDialogData()
    {
      // Changing Item also notifies Properties, ResetCommand and DeleteCommand, which are all
      // derived from it.
      m_Item = new NotifyMember<CharacterItem>(this, "Item", null, new string[] { "Properties", "ResetCommand", "DeleteCommand" });
    }

    /// <summary>
    /// Gets or sets the item.
    /// </summary>
    /// <value>
    /// The item.
    /// </value>
    public CharacterItem Item
    {
      get { return m_Item.Value; }
      set { m_Item.Value = value; }
    }

    /// <summary>
    /// Gets the properties.
    /// </summary>
    /// <value>
    /// The properties.
    /// </value>
    public ICollectionView Properties
    {
      get 
      {
        // A new filtered and grouped view is built on every read, so each change notification
        // gives the binding a fresh view.
        var item = Item;
        if (item != null)
        {
          var view = new CollectionViewSource()
          {
            Source = item.Properties,
          };

          view.Filter += Properties_Filter;
          view.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
          // Only visible properties are shown, grouped by their Group value.
          return view.View;
        }

        return null;
      }
    }

    private void Properties_Filter(object sender, FilterEventArgs e)
    {
      // Anything that is not a BaseProperty is hidden.
      e.Accepted = false;

      var prop = e.Item as BaseProperty;
      if (prop != null)
      {
        e.Accepted = prop.IsVisible;
      }
    }

    /// <summary>
    /// Gets the reset command.
    /// </summary>
    /// <value>
    /// The reset command.
    /// </value>
    public ICommand ResetCommand
    {
      get 
      {
        var item = Item;
        if (item != null)
        {
          return item.ResetToDefaultsCommand;
        }

        // With no item, bindings get NullCommand rather than null.
        return DelegateCommand.NullCommand;
      }
    }

    /// <summary>
    /// Gets the delete command.
    /// </summary>
    /// <value>
    /// The delete command.
    /// </value>
    public ICommand DeleteCommand
    {
      get
      {
        var item = Item;
        if (item != null)
        {
          return item.DeleteCommand;
        }

        return DelegateCommand.NullCommand;
      }
    }

    private void Actors_ActorDeleted(object sender, EventArgs<Actor> e)
    {
      // If the edited actor is deleted, the item is cleared so the dialog shows nothing.
      if (e.Value == Item)
      {
        Item = null;
      }
    }

    /// <summary>
    /// Creates the dialog.
    /// </summary>
    /// <returns></returns>
    protected override IDialog CreateDialog()
    {
      return GetVM().Dialogs.CreateEditCharacterItemDialog(this);
    }

    /// <summary>
    /// Called when the dialog is created.
    /// </summary>
    protected override void OnDialogCreated()
    {
      base.OnDialogCreated();
      // The subscription lasts only while the dialog exists and is removed in OnDialogClosed, so a
      // closed dialog does not react to deletions.
      GetVM().Actors.ActorDeleted += Actors_ActorDeleted;
    }

    /// <summary>
    /// Called when the dialog is closed.
    /// </summary>
    protected override void OnDialogClosed()
    {
      base.OnDialogClosed();
      GetVM().Actors.ActorDeleted -= Actors_ActorDeleted;
    }
  }
}
