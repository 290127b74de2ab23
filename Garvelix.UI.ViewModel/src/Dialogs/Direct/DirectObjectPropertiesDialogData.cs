/*
 * Backs the object-properties directing dialog, where one property of the directed actor is chosen
 * as the track and then set from colour or texture palettes. Tracks is a lazily built filtered
 * view of the actor's properties: animatable ones while preparing, animated ones while directing.
 * It is dropped and re-announced whenever the UI mode or directed actor changes, so the next read
 * rebuilds it. Palette clicks, from the mouse or numpad, write straight to the selected property
 * while directing, and otherwise open a picker that edits the palette slot through the services
 * API. Transport state is watched only between dialog creation and close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Choices;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Dialogs.Picker;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;
using Garvelix.UI.ViewModel.Props;

namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
  #region DirectObjectPropertiesDialogData

  public class DirectObjectPropertiesDialogData : BaseDirectDialogData
  {
    #region Local Classes

    class TextureWrapper : BaseNotify
    {
      private NotifyMember<Texture> m_Texture;
      public Texture Texture
      {
        get { return m_Texture.Value; }
        set { m_Texture.Value = value; }
      }

      public TextureWrapper()
      {
        m_Texture = new NotifyMember<Texture>(this, "Texture", null);
      }
    }
    #endregion

    #region Constructor

    public DirectObjectPropertiesDialogData()
      : base(UIModes.PrepareObjectProperties, UIModes.DirectObjectProperties)
    {
      m_Track = new NotifyMember<BaseProperty>(this, "Track");
      m_IsTrackEnabled = new NotifyMember<bool>(this, "IsTrackEnabled");
      m_IsAnimated = new NotifyMember<bool>(this, "IsAnimated");

      // The colour and texture commands route to the same click handlers the numpad uses.
      ColourClickCommand = new DelegateCommand<Colour>(OnColourClicked);
      TextureClickCommand = new DelegateCommand<Texture>(OnTextureClicked);
      PrepareCommand = GlobalCommands.PrepareObjectProperties;
      DirectCommand = GlobalCommands.DirectObjectProperties;
    }
    #endregion

    #region Properties

    public override DirectedActorTypeID DirectedActorType
    {
      get { return DirectedActorTypeID.ObjectProperties; }
    }

    private FilteredObservableCollection<BaseProperty> m_Tracks;
    public FilteredObservableCollection<BaseProperty> Tracks
    {
      get
      {
        // Built only when the cache is null and the directed actor is an Actor; otherwise it stays
        // null and the next read tries again.
        if (m_Tracks == null)
        {
          Actor directedActor = DirectedActor as Actor;
          if (directedActor != null)
          {
            m_Tracks = new FilteredObservableCollection<BaseProperty>(directedActor.Properties)
            {
              Filter = Tracks_Filter
            };

            // The current selection is kept if it is still in the filtered list; otherwise the
            // first entry is selected, and an empty list leaves the old selection unchanged.
            if (Track == null || !m_Tracks.Contains(Track))
            {
              if (!m_Tracks.IsEmpty())
                Track = m_Tracks.ElementAt(0);
            }
          }
        }
        return m_Tracks;
      }
    }

    private NotifyMember<BaseProperty> m_Track;
    public BaseProperty Track
    {
      get { return m_Track.Value; }
      set { m_Track.Value = value; }
    }

    private NotifyMember<bool> m_IsTrackEnabled;
    public bool IsTrackEnabled
    {
      get { return m_IsTrackEnabled.Value; }
      set { m_IsTrackEnabled.Value = value; }
    }

    private BoolChoiceItem[] m_Animation;
    public IEnumerable<BoolChoiceItem> IsAnimatedChoices
    {
      get
      {
        if (m_Animation == null)
        {
          // The two choices map false and true to their labels and are built once, on first read.
          m_Animation = new BoolChoiceItem[]
          {
            new BoolChoiceItem("[UIDirectObjectPropertiesDialog]LABEL_DONT_ANIMATE", false),
            new BoolChoiceItem("[UIDirectObjectPropertiesDialog]LABEL_ANIMATE", true),
          };
        }
        return m_Animation;
      }
    }
    private NotifyMember<bool> m_IsAnimated;

    public ObservableCollection<Colour> ColourPalette
    {
      get
      {
        return GetVM().SceneState.DirectColourPalette;
      }
    }

    public ObservableCollection<Texture> TexturePalette
    {
      get
      {
        return GetVM().SceneState.DirectTexturePalette;
      }
    }

    public ICommand ColourClickCommand { get; private set; }
    public ICommand TextureClickCommand { get; private set; }
    public ICommand PrepareCommand { get; private set; }
    public ICommand DirectCommand { get; private set; }

    #endregion

    #region BaseDirectDialogData Methods

    protected override void OnNumpadInput(string input, int index)
    {
      base.OnNumpadInput(input, index);

      BaseProperty track = Track;
      // index picks a palette slot; a negative index or one past the palette's end does nothing,
      // and a colour property is checked before a texture property. For example, index 2 on a
      // colour property with five palette colours applies ColourPalette[2].
      if (track != null && index >= 0)
      {
        if (track.IsColourProperty && index < ColourPalette.Count)
        {
          OnColourClicked(ColourPalette[index]);
        }
        else if (track.IsTextureProperty && index < TexturePalette.Count)
        {
          OnTextureClicked(TexturePalette[index]);
        }
      }
    }

    private void OnColourClicked(Colour colour)
    {
      ColourProperty colourProperty = Track as ColourProperty;
      if (colourProperty != null && colour != null)
      {
        // While directing, the property gets a new Colour built from the clicked entry's ARGB
        // value rather than the palette object itself.
        if (IsDirecting)
        {
          colourProperty.Colour = new Colour(colour.Argb);
        }
        else
        {
          // show the dialog
          int index = ColourPalette.IndexOf(colour);
          ColourPickerDialogData dialogData = new ColourPickerDialogData()
          {
            OldColour = colour,
            Colour = colour
          };
          dialogData.Picked += new EventHandler<EventArgs<Colour>>((sender, e) =>
          {
            ApiManager.SetDirectColourPalette(index, e.Value.Argb);
          });
          dialogData.ShowDialog(true);
        }
      }
    }

    /// <summary>
    /// Handles the event raised when a Texture thumbnail is clicked. 
    /// This will display the dialog unless directing.
    /// </summary>
    private void OnTextureClicked(Texture texture)
    {
      TextureProperty textureTrack = Track as TextureProperty;
      if (textureTrack != null && texture != null)
      {
        if (IsDirecting)
        {
          textureTrack.TextureID = texture.TextureID;
        }
        else
        {
          // show the dialog
          int index = TexturePalette.IndexOf(texture);
          // The picker starts from the clicked entry; the colour argument is 0 when the entry is
          // not a colour.
          TexturePickerDialogData dialogData = new TexturePickerDialogData(
            texture.TextureID,
            texture.IsColour,
            texture.IsColour ? texture.Colour.Argb : 0
            );
          // Picking a texture stores its ID in the slot as a non-colour entry; picking a colour
          // stores its ARGB value with no texture ID.
          dialogData.TexturePicked += new EventHandler<EventArgs<string>>((sender, e) =>
          {
            ApiManager.SetDirectTexturePalette(index, false, e.Value, 0);
          });
          dialogData.ColourPicked += new EventHandler<EventArgs<Colour>>((sender, e) =>
          {
            ApiManager.SetDirectTexturePalette(index, true, null, e.Value.Argb);
          });
          dialogData.ShowDialog(true);
        }
      }
    }

    protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
    {
      base.OnUIModeChanged(oldMode, newMode, mode);
      // Dropping the cached list and announcing both names makes bindings re-read Tracks, which
      // rebuilds it with the new mode's filter and reselects Track if needed.
      m_Tracks = null;
      NotifyChanged("Tracks", "Track");
    }

    void Transport_StateChanged(object sender, ChangedEventArgs<RecordingTypeID> e)
    {
      // Every transport state change re-reads IsRecording, so IsTrackEnabled follows recording as
      // it starts and stops.
      IsTrackEnabled = GetVM().Transport.IsRecording;
    }

    protected override void OnDirectedActorChanged(Interfaces.IDirectable directable, Interfaces.IDirectable oldDirectable)
    {
      base.OnDirectedActorChanged(directable, oldDirectable);
      m_Tracks = null;
      NotifyChanged("Tracks", "Track");
    }

    private bool Tracks_Filter(BaseProperty property)
    {
      if (property != null)
      {
        // Null entries pass nothing, and outside preparing and directing modes every property is
        // filtered out.
        if (IsPreparing)
          return property.IsAnimatable;
        else if (IsDirecting)
          return property.IsAnimated;
      }
      return false;
    }
    #endregion

    #region BaseDirectDialogData Methods

    protected override IDialog CreateDialog()
    {
      return GetVM().Dialogs.CreateDirectObjectPropertiesDialog(this);
    }

    protected override void OnDialogCreated()
    {
      base.OnDialogCreated();

      // Paired with the removal in OnDialogClosed so the transport stops calling this instance
      // once the dialog is closed.
      GetVM().Transport.StateChanged += Transport_StateChanged;
    }

    protected override void OnDialogClosed()
    {
      base.OnDialogClosed();

      GetVM().Transport.StateChanged -= Transport_StateChanged;
    }
    #endregion
  }
  #endregion
}
