/*
 * Backs the dialogue directing dialog: the numpad switches whether the directed character is
 * talking, and the audio-track lists offer the non-effects sound tracks for binding. AudioTracks
 * is a lazily built filtered view over all tracks, and NullableAudioTracks puts the null sound
 * track in front of it so a list can also offer no track.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
  #region DirectDialogueDialogData

  public class DirectDialogueDialogData : BaseDirectDialogData
  {
    #region Constructor

    public DirectDialogueDialogData()
      : base(UIModes.PrepareDialogue, UIModes.DirectDialogue)
    {
    }
    #endregion

    #region Properties

    public override DirectedActorTypeID DirectedActorType
    {
      get { return DirectedActorTypeID.Character; }
    }

    public object NullableAudioTracks
    {
      get
      {
        // A new composite collection is built on each read, with the null entry always first and
        // the filtered track list after it.
        CompositeCollection c = new CompositeCollection();
        c.Add(SoundTrack.NullSoundTrack);
        CollectionContainer container = new CollectionContainer();
        container.Collection = AudioTracks;
        c.Add(container);
        return c;
      }
    }

    private FilteredObservableCollection<Track> m_AudioTracks;
    public FilteredObservableCollection<Track> AudioTracks
    {
      get
      {
        // Created once, on first read, over the view model's full track list; AudioTracks_Filter
        // decides which tracks appear.
        if (m_AudioTracks == null)
          m_AudioTracks = new FilteredObservableCollection<Track>(GetVM().Tracks.AllTracks)
            {
              Filter = AudioTracks_Filter
            };
        return m_AudioTracks;
      }
    }

    public ICommand PrepareCommand
    {
      get { return GlobalCommands.PrepareDialogue; }
    }

    public ICommand DirectCommand
    {
      get { return GlobalCommands.DirectDialogue; }
    }
    #endregion

    protected override void OnNumpadInput(string input, int index)
    {
      base.OnNumpadInput(input, index);
      Character character = DirectedActor as Character;
      if (character != null)
      {
        switch (input)
        {
          // Key 4 starts talking and 6 stops it; other keys, and directed actors that are not
          // characters, change nothing here.
          case "4":
            character.IsTalking = true;
            break;
          case "6":
            character.IsTalking = false;
            break;
        }
      }
    }

    #region Methods

    /// <summary>
    /// Only sound tracks with IsEffects false pass; effects sound tracks and every other track type
    /// are excluded.
    /// </summary>
    private bool AudioTracks_Filter(Track track)
    {
      SoundTrack soundTrack = track as SoundTrack;
      if (soundTrack != null)
      {
        if (soundTrack.IsEffects == false)
          return true;
      }
      return false;
    }
    #endregion

    #region BaseDirectDialogData Methods

    protected override IDialog CreateDialog()
    {
      return GetVM().Dialogs.CreateDirectDialogueDialog(this);
    }
    #endregion
  }

  #endregion
}
