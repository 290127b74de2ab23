namespace Garvelix.UI.ViewModel.Data
{
  using Garvelix.Services.Api;
  using Garvelix.UI.Library;
  using Garvelix.UI.ViewModel.Actors;
  using Garvelix.UI.ViewModel.Props;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;

  /// <summary>
  /// A character style
  /// </summary>
  public class CharacterStyle : BaseDatabaseItem
  {
    /// <summary>
    /// Initialises a new instance of the <see cref="Garvelix.UI.ViewModel.Data.CharacterStyle"/> class.
    /// </summary>
    public CharacterStyle()
    {
      // All four collections exist from construction, so readers never see null.
      AnimationStates = new ObservableCollection<AnimationState>();
      AnimationMoods = new ObservableCollection<AnimationMood>();
      AnimationCategories = new ObservableCollection<AnimationCategory>();
      AnimationItems = new ObservableCollection<AnimationItem>();
    }

    /// <summary>
    /// Gets the animation states.
    /// Save them in here as they're duplicated across categories.
    /// </summary>
    /// <value>
    /// The animation states.
    /// </value>
    public ObservableCollection<AnimationState> AnimationStates
    {
      // The setters are private, so each style keeps one set of collection instances and callers
      // fill them in place.
      get;
      private set;
    }

    /// <summary>
    /// Gets the animation moods.
    /// Save them in here as they're duplicated across animations.
    /// </summary>
    /// <value>
    /// The animation moods.
    /// </value>
    public ObservableCollection<AnimationMood> AnimationMoods
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the animation categories.
    /// </summary>
    /// <value>
    /// The animation categories.
    /// </value>
    public ObservableCollection<AnimationCategory> AnimationCategories
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the animation items.
    /// </summary>
    /// <value>
    /// The animation items.
    /// </value>
    public ObservableCollection<AnimationItem> AnimationItems
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the animation details.
    /// </summary>
    /// <value>
    /// The possible animation details.
    /// </value>
    public IEnumerable<AnimationItemDetail> AnimationDetails
    {
      // Flattens the details of every animation item in order; this is lazy and re-enumerated on
      // each read, so it reflects the current items.
      get
      {
        foreach (var anim in AnimationItems)
        {
          foreach (var detail in anim.Details)
          {
            // A detail shared by several items is yielded once for each of them.
            yield return detail;
          }
        }
      }
    }
  }
}
