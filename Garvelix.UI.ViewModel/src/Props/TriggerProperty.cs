/*
 * Represents a valueless property shown with its own TriggerLabel; clicking it asks ApiManager to
 * set the void property that has this property's ID.
 */
using System;
using System.Windows.Input;
using Garvelix.Services.Api;
using Garvelix.UI.Library.Commands;

namespace Garvelix.UI.ViewModel.Props
{
  /// <summary>
  ///  TriggerProperty represents a Void Property in the UI.
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("Label = {Label}")]
  public class TriggerProperty : BaseProperty
  {
    public TriggerProperty(IProperties owner, string propertyID, PropertyTypeID typeID, string label, PropertyGroup group, int sortOrder, string triggerLabel)
      : base(owner, propertyID, typeID, label, group, sortOrder, true, true)
    {
      this.TriggerLabel = triggerLabel;
    }

    public string TriggerLabel
    {
      get;
      private set;
    }

    /// <summary>
    /// Each read builds a new DelegateCommand wrapping Click.
    /// </summary>
    public ICommand ClickCommand { get { return new DelegateCommand(Click); } }

    private void Click()
    {
      // Clicks before ApiManager is initialised do nothing.
      if (ApiManager.IsInitialised)
      {
        ApiManager.SetVoidProperty(this.ID);
      }
    }
  }
}
