/*
 * Backs the dialog for preparing and directing a character's properties. It lists the directed
 * character's property tracks, filtered by mode: animatable ones while preparing, already animated
 * ones while directing. It also holds the selected track and its animate setting. Colour and
 * texture palette clicks, from the mouse or the numpad, either set the selected track's value
 * while directing or open a picker that rewrites that palette slot. The track list is built lazily
 * and dropped whenever the mode, the directed actor or its attachment changes. While a view
 * exists, transport state decides whether track choice is enabled.
 */
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Choices;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Dialogs.Direct;
using Garvelix.UI.ViewModel.Dialogs.Picker;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.Props;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using System.Windows.Input;

namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
    /// <summary>
    /// Data representing the direct character dialog
    /// </summary>
    public class DirectCharacterPropertiesDialogData : BaseDirectDialogData
    {
        #region Members

        /// <summary>
        /// Lazily built track list; null means the next read of Tracks rebuilds it.
        /// </summary>
        private FilteredObservableCollection<BaseProperty> m_Tracks = null;
        private NotifyMember<BaseProperty> m_Track;
        private NotifyMember<bool> m_IsTrackEnabled;
        private NotifyMember<bool> m_IsAttachmentEnabled;
        private BoolChoiceItem[] m_Animation = null;
        /// <summary>
        /// Fallback animate value, used by IsAnimated only while no track is selected.
        /// </summary>
        private NotifyMember<bool> m_IsAnimated;

        #endregion Members
        #region Nested

        private class TextureWrapper : BaseNotify
        {
            private NotifyMember<Texture> m_Texture;

            public TextureWrapper() {
                m_Texture = new NotifyMember<Texture>( this, "Texture", null );
            }

            public Texture Texture { get { return m_Texture.Value; } set { m_Texture.Value = value; } }
        }

        #endregion Nested
        #region Properties

        /// <summary>
        /// Get the type of the directed actor
        /// </summary>
        public override DirectedActorTypeID DirectedActorType => DirectedActorTypeID.Character;

        /// <summary>
        /// If true the attachment control is enabled
        /// </summary>
        public bool IsAttachmentEnabled {
            get { return m_IsAttachmentEnabled.Value; }
            set { m_IsAttachmentEnabled.Value = value; }
        }

        /// <summary>
        /// Get the available property tracks
        /// </summary>
        public FilteredObservableCollection<BaseProperty> Tracks {
            // The list is built only when the directed actor is a Character whose
            // GetFudgedActualDirectable result implements IProperties; otherwise this returns null
            // and tries again on the next read.
            get {
                if ( m_Tracks == null ) {
                    var character = DirectedActor as Character;
                    IDirectable directable = character == null ? null : character.GetFudgedActualDirectable();
                    var properties = directable as IProperties;
                    if ( properties != null ) {
                        m_Tracks = new FilteredObservableCollection<BaseProperty>( properties.Properties, null );
                        m_Tracks.Filter = Tracks_Filter;
                        // Keeps the current selection if it passes the filter; otherwise selects
                        // the first visible track. If the filtered list is empty, the old
                        // selection is left as it is.
                        if ( ( Track == null ) || ( !m_Tracks.Contains( Track ) ) ) {
                            if ( !m_Tracks.IsEmpty() ) {
                                Track = m_Tracks.ElementAt( 0 );
                            }
                        }
                    }
                }
                return m_Tracks;
            }
        }

        /// <summary>
        /// Get the selected property track
        /// </summary>
        public BaseProperty Track {
            get { return m_Track.Value; }
            set { m_Track.Value = value; }
        }

        /// <summary>
        /// Get whether the track choice is enabled
        /// </summary>
        public bool IsTrackEnabled {
            get { return m_IsTrackEnabled.Value; }
            set { m_IsTrackEnabled.Value = value; }
        }

        /// <summary>
        /// Get the available settings used by the IsAnimated control
        /// </summary>
        public IEnumerable<BoolChoiceItem> IsAnimatedChoices {
            get {
                if ( m_Animation == null ) {
                    // Built once and reused. It holds two fixed entries, false then true.
                    m_Animation = new BoolChoiceItem[] {
                        new BoolChoiceItem( "[UIDirectCharacterPropertiesDialog]LABEL_DONT_ANIMATE", false ),
                        new BoolChoiceItem( "[UIDirectCharacterPropertiesDialog]LABEL_ANIMATE", true ),
                    };
                }
                return m_Animation;
            }
        }

        /// <summary>
        /// Get or set whether animation is enabled
        /// </summary>
        public bool IsAnimated {
            // With a track selected, the value lives on the track itself; m_IsAnimated only
            // matters when Track is null.
            get { return Track != null ? Track.IsAnimated : m_IsAnimated.Value; }
            set {
                if ( Track != null ) { Track.IsAnimated = value; }
                // The local copy is stored even when a track exists, so deselecting the track
                // keeps the last value shown.
                m_IsAnimated.Value = value;
                NotifyChanged( "IsAnimated" );
            }
        }

        /// <summary>
        /// Get the colour palette
        /// </summary>
        public ObservableCollection<Colour> ColourPalette { get { return GetVM().SceneState.DirectColourPalette; } }

        /// <summary>
        /// Get the texture palette
        /// </summary>
        public ObservableCollection<Texture> TexturePalette { get { return GetVM().SceneState.DirectTexturePalette; } }

        /// <summary>
        /// Get the Colour Click command
        /// </summary>
        public ICommand ColourClickCommand { get; private set; }

        /// <summary>
        /// Get the Texture Click command
        /// </summary>
        public ICommand TextureClickCommand { get; private set; }

        /// <summary>
        /// Get the Prepare command
        /// </summary>
        public ICommand PrepareCommand { get; private set; }

        /// <summary>
        /// Get the Direct command
        /// </summary>
        public ICommand DirectCommand { get; private set; }

        #endregion Properties
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public DirectCharacterPropertiesDialogData()
            : base( UIModes.PrepareCharacterProperties, UIModes.DirectCharacterProperties ) {
            m_IsAttachmentEnabled = new NotifyMember<bool>( this, "IsAttachmentEnabled", false );
            // Also names IsAnimated, because the IsAnimated getter reads from Track.
            m_Track = new NotifyMember<BaseProperty>( this, "Track", null, "IsAnimated" );
            m_IsTrackEnabled = new NotifyMember<bool>( this, "IsTrackEnabled", false );
            m_IsAnimated = new NotifyMember<bool>( this, "IsAnimated", false );
            ColourClickCommand = new DelegateCommand<Colour>( OnColourClicked );
            TextureClickCommand = new DelegateCommand<Texture>( OnTextureClicked );
            PrepareCommand = GlobalCommands.PrepareCharacterProperties;
            DirectCommand = GlobalCommands.DirectCharacterProperties;
        }

        #endregion Constructors
        #region Methods

        /// <summary>
        /// Called when the user has clicked a number on the numpad
        /// </summary>
        /// <param name="input">The input string</param>
        /// <param name="index">The associated index. Will be -1 for the ok/revert buttons</param>
        protected override void OnNumpadInput( string input, int index ) {
            // The numpad index is a palette position. A colour track uses ColourPalette and a
            // texture track uses TexturePalette. For example, index 2 on a colour track with eight
            // palette colours clicks ColourPalette[2]. Index -1 (ok/revert), an out-of-range index
            // or no selected track does nothing.
            base.OnNumpadInput( input, index );
            BaseProperty track = Track;
            if ( track != null ) {
                if ( index >= 0 ) {
                    if ( ( track.IsColourProperty ) && ( index < ColourPalette.Count ) ) {
                        OnColourClicked( ColourPalette[index] );
                    } else if ( ( track.IsTextureProperty ) && ( index < TexturePalette.Count ) ) {
                        OnTextureClicked( TexturePalette[index] );
                    }
                }
            }
        }

        private void OnColourClicked( Colour colour ) {
            var colourProperty = Track as ColourProperty;
            if ( ( colourProperty != null ) && ( colour != null ) ) {
                // While directing, the track gets a new Colour built from the clicked colour's
                // ARGB. Otherwise, a modal picker starts on that colour, and picking writes into
                // the palette slot found by IndexOf at click time.
                if ( IsDirecting ) {
                    colourProperty.Colour = new Colour( colour.Argb );
                } else {
                    int index = ColourPalette.IndexOf( colour );
                    ColourPickerDialogData dialog = new ColourPickerDialogData() { OldColour = colour, Colour = colour };
                    dialog.Picked += ( s, e ) => ApiManager.SetDirectColourPalette( index, e.Value.Argb );
                    dialog.ShowDialog( true );
                }
            }
        }

        private void OnTextureClicked( Texture texture ) {
            var textureProperty = Track as TextureProperty;
            if ( ( textureProperty != null ) && ( texture != null ) ) {
                if ( IsDirecting ) {
                    // While directing, only the texture ID is copied to the track. Otherwise, the
                    // picker is seeded with the texture ID and, for colour textures, its ARGB
                    // value (0 if not). A texture pick writes the slot with the colour flag false
                    // and colour 0, and a colour pick writes it with a null texture and the picked
                    // ARGB.
                    textureProperty.TextureID = texture.TextureID;
                } else {
                    int index = TexturePalette.IndexOf( texture );
                    var dialog = new TexturePickerDialogData( texture.TextureID, texture.IsColour, texture.IsColour ? texture.Colour.Argb : 0U );
                    dialog.TexturePicked += ( s, e ) => ApiManager.SetDirectTexturePalette( index, false, e.Value, 0U );
                    dialog.ColourPicked += ( s, e ) => ApiManager.SetDirectTexturePalette( index, true, null, e.Value.Argb );
                    dialog.ShowDialog( true );
                }
            }
        }

        /// <summary>
        /// Called when the UI mode changes
        /// </summary>
        /// <param name="oldMode">The old mode</param>
        /// <param name="newMode">The new mode</param>
        /// <param name="mode">The UI companion object that caused the mode change</param>
        protected override void OnUIModeChanged( UIModes oldMode, UIModes newMode, UIMode mode ) {
            base.OnUIModeChanged( oldMode, newMode, mode );
            // The filter depends on IsPreparing and IsDirecting, so the cached list is discarded.
            // Track is kept, and the next Tracks read reselects only if it is no longer visible.
            m_Tracks = null;
            NotifyChanged( "Tracks", "Track" );
        }

        private void Transport_StateChanged( object sender, EventArgs e ) {
            // Track choice is enabled only while the transport is recording.
            IsTrackEnabled = GetVM().Transport.IsRecording;
        }

        /// <summary>
        /// Called when the directed actor changes
        /// </summary>
        /// <param name="directable">The new directable</param>
        /// <param name="oldDirectable">The old directable</param>
        protected override void OnDirectedActorChanged( Interfaces.IDirectable directable, Interfaces.IDirectable oldDirectable ) {
            base.OnDirectedActorChanged( directable, oldDirectable );
            var oldCharacter = oldDirectable as Character;
            var newCharacter = directable as Character;
            // Moves the attachment subscription from the old character to the new one, so only the
            // current actor can trigger a rebuild.
            if ( oldCharacter != null ) { oldCharacter.DirectedAttachmentChanged -= DirectedActor_DirectedAttachmentChanged; }
            if ( newCharacter != null ) { newCharacter.DirectedAttachmentChanged += DirectedActor_DirectedAttachmentChanged; }
            m_Tracks = null;
            // Unlike a mode change, the selection is cleared here, so the next Tracks read selects
            // the first visible track of the new actor.
            m_Track.Value = null;
            NotifyChanged( "Tracks", "Track" );
        }

        /// <summary>
        /// Tracks are read from GetFudgedActualDirectable, so an attachment change drops both the
        /// list and the selection, and the next read rebuilds them.
        /// </summary>
        private void DirectedActor_DirectedAttachmentChanged( object sender, EventArgs e ) {
            var character = DirectedActor as Character;
            if ( character != null ) {
                m_Tracks = null;
                m_Track.Value = null;
                NotifyChanged( "Tracks", "Track" );
            }
        }

        private bool Tracks_Filter( Garvelix.UI.ViewModel.Props.BaseProperty property ) {
            // Null is excluded. Preparing shows animatable properties, directing shows animated
            // ones, and in any other mode nothing passes.
            return ( property != null ) && ( IsPreparing ? property.IsAnimatable : ( IsDirecting && property.IsAnimated ) );
        }

        /// <summary>
        /// Request that a view should be created for this data
        /// </summary>
        /// <returns>The dialog for this data</returns>
        protected override IDialog CreateDialog() {
            return GetVM().Dialogs.CreateDirectCharacterPropertiesDialog( this );
        }

        /// <summary>
        /// Invoked after a view has been created
        /// </summary>
        protected override void OnDialogCreated() {
            base.OnDialogCreated();
            // The transport subscription lasts only while a view exists; IsTrackEnabled is not
            // refreshed until the first state change.
            GetVM().Transport.StateChanged += Transport_StateChanged;
        }

        /// <summary>
        /// Invoked after a view has been destroyed
        /// </summary>
        protected override void OnDialogClosed() {
            base.OnDialogClosed();
            // Removes the handler added in OnDialogCreated, so a later view does not end up with a
            // duplicate handler.
            GetVM().Transport.StateChanged -= Transport_StateChanged;
        }

        #endregion Methods
    }
}
