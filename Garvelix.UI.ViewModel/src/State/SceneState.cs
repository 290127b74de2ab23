/*
 * Mirrors scene-wide editor settings from the static ApiManager into bindable properties and
 * collections. Each request goes out through a Set method, which does nothing until ApiManager is
 * initialised. The new value comes back only through an ApiManager event handler, which writes the
 * private setter or the palette collection. Scene palette colours edited in the UI are written
 * back to the API. Dialogs that need a posed scene are reduced to a single on/off flag sent to
 * ApiManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Garvelix.UI.Library;
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Dialogs;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.Library.Extensions;

namespace Garvelix.UI.ViewModel.State
{
    public class SceneState: BaseNotify
    {
        /// <summary>
        /// Defaults hold until the API first reports: snapping and validating start true, both
        /// driving locks start false.
        /// </summary>
        public SceneState()
        {
            // is snapping
            m_IsSnapping = new NotifyMember<Boolean>(this, "IsSnapping", true);
            // is validating
            m_IsValidating = new NotifyMember<Boolean>(this, "IsValidating", true);

            // palettes
            ScenePalette = new ObservableCollection<Colour>();
            DirectColourPalette = new ObservableCollection<Colour>();
            DirectTexturePalette = new ObservableCollection<Texture>();

            // director locked
            m_IsDrivingDirectorLocked = new NotifyMember<Boolean>(this, "IsDrivingDirectorLocked", false);
            m_IsDrivingRotationLocked = new NotifyMember<Boolean>(this, "IsDrivingRotationLocked", false);
            // The two lock members relay their changes through the public
            // IsDrivingDirectorLockedChanged and IsDrivingRotationLockedChanged events, with this
            // object as the sender.
            m_IsDrivingDirectorLocked.Changed += IsDrivingDirectorLocked_Changed;
            m_IsDrivingRotationLocked.Changed += IsDrivingRotationLocked_Changed;

            // register event handlers
            ApiManager.OnSnappingChanged += new ApiManager.OnSnappingChangedDelegate(Api_OnIsSnappingChanged);
            ApiManager.OnIsValidatingChanged += new ApiManager.OnIsValidatingChangedDelegate(Api_OnIsValidatingChanged);
            ApiManager.OnScenePaletteChanged += new ApiManager.OnScenePaletteChangedDelegate(Api_OnScenePaletteChanged);
            ApiManager.OnDirectColourPaletteChanged += new ApiManager.OnDirectColourPaletteChangedDelegate(Api_OnDirectColourPaletteChanged);
            ApiManager.OnDirectTexturePaletteChanged += new ApiManager.OnDirectTexturePaletteChangedDelegate(Api_OnDirectTexturePaletteChanged);
            ApiManager.OnDirectorDrivingChanged += new ApiManager.OnDirectorDrivingChangedDelegate(Api_OnDirectorDrivingChanged);
        }

        #region Methods

        /// <summary>
        /// IsSnapping is not changed here; it updates only when ApiManager raises
        /// OnSnappingChanged, so a request made before initialisation is dropped.
        /// </summary>
        public void SetSnapping(Boolean isSnapping)
        {
            if (ApiManager.IsInitialised)
            {
                ApiManager.SetIsSnapping(isSnapping);
            }
        }

        public void SetValidating(Boolean isValidating)
        {
            if (ApiManager.IsInitialised)
            {
                ApiManager.SetIsValidating(isValidating);
            }
        }

        /// <summary>
        /// The lock properties change only when ApiManager later raises OnDirectorDrivingChanged.
        /// </summary>
        public void SetDirectorDriving(String actorID, Boolean isDirectorLocked, Boolean isRotationLocked)
        {
            if (ApiManager.IsInitialised)
            {
                ApiManager.SetDirectorDriving(actorID, isDirectorLocked, isRotationLocked);
            }
        }

        #endregion

        #region Properties

        public bool IsSnapping
        {
            get { return m_IsSnapping.Value; }
            private set { m_IsSnapping.Value = value; }
        }
        private NotifyMember<Boolean> m_IsSnapping;

        public bool IsValidating
        {
            get { return m_IsValidating.Value; }
            private set { m_IsValidating.Value = value; }
        }
        private NotifyMember<Boolean> m_IsValidating;

        /// <summary>
        /// Entries are replaced rather than mutated by Api_OnScenePaletteChanged, and each
        /// replacement gets Colour_Changed attached so UI edits flow back to the API.
        /// </summary>
        public ObservableCollection<Colour> ScenePalette
        {
            get;
            private set;
        }

        public ObservableCollection<Colour> DirectColourPalette
        {
            get;
            private set;
        }

        public ObservableCollection<Texture> DirectTexturePalette
        {
            get;
            private set;
        }

        public bool IsDrivingDirectorLocked
        {
            get { return m_IsDrivingDirectorLocked.Value; }
            private set { m_IsDrivingDirectorLocked.Value = value; }
        }
        private NotifyMember<Boolean> m_IsDrivingDirectorLocked;

        public bool IsDrivingRotationLocked
        {
            get { return m_IsDrivingRotationLocked.Value; }
            private set { m_IsDrivingRotationLocked.Value = value; }
        }
        private NotifyMember<Boolean> m_IsDrivingRotationLocked;

        #endregion

        #region IsPosed

        /// <summary>
        /// Duplicates are ignored, so the posed flag stays true while any dialog is registered. For
        /// example, with A and B registered, unregistering A still sends true. The flag is re-sent
        /// on every call, even when it has not changed.
        /// </summary>
        public void RegisterIsPosed(BaseDialogData dialog)
        {
            if (!m_PosedRegistrations.Contains(dialog))
            {
                m_PosedRegistrations.Add(dialog);
            }

            if (ApiManager.IsInitialised)
            {
                ApiManager.SetIsPosed(!m_PosedRegistrations.IsEmpty());
            }
        }

        /// <summary>
        /// Removing a dialog that was never registered changes nothing, but the current flag is
        /// still sent.
        /// </summary>
        public void UnregisterIsPosed(BaseDialogData dialog)
        {
            m_PosedRegistrations.Remove(dialog);

            if (ApiManager.IsInitialised)
            {
                ApiManager.SetIsPosed(!m_PosedRegistrations.IsEmpty());
            }
        }

        #endregion

        #region Director Locked Event

        public event EventHandler<ChangedEventArgs<Boolean>> IsDrivingDirectorLockedChanged
        {
            add { _IsDrivingDirectorLockedChanged += value; }
            remove { _IsDrivingDirectorLockedChanged -= value; }
        }

        public event EventHandler<ChangedEventArgs<Boolean>> IsDrivingRotationLockedChanged
        {
            add { _IsDrivingRotationLockedChanged += value; }
            remove { _IsDrivingRotationLockedChanged -= value; }
        }

        /// <summary>
        /// An empty initial handler lets the relays invoke these delegates without a null check.
        /// </summary>
        private EventHandler<ChangedEventArgs<Boolean>> _IsDrivingDirectorLockedChanged = (a, b) => { };
        private EventHandler<ChangedEventArgs<Boolean>> _IsDrivingRotationLockedChanged = (a, b) => { };

        #endregion

        #region Handlers

        /// <summary>
        /// Updates are skipped while ApiManager reports it is inside a handler, so changes made
        /// during API dispatch are not sent straight back. The slot is found with IndexOf on the
        /// sender, so it yields the first position holding that instance.
        /// </summary>
        void Colour_Changed(Object sender, EventArgs e)
        {
            if (ApiManager.IsInitialised)
            {
                if (ApiManager.IsInHandler == false)
                {
                    Colour colour = sender as Colour;
                    if (colour != null)
                    {
                        var index = this.ScenePalette.IndexOf(sender);
                        ApiManager.SetScenePalette(index, colour.Argb);
                    }
                }
            }
        }
        
        void IsDrivingDirectorLocked_Changed(Object sender, ChangedEventArgs<Boolean> e)
        {
            this._IsDrivingDirectorLockedChanged(this, e);
        }

        void IsDrivingRotationLocked_Changed(Object sender, ChangedEventArgs<Boolean> e)
        {
            this._IsDrivingRotationLockedChanged(this, e);
        }

        #endregion

        #region Event handling

        void Api_OnIsSnappingChanged(Boolean isSnapping)
        {
            this.IsSnapping = isSnapping;
        }

        void Api_OnIsValidatingChanged(Boolean isValidating)
        {
            this.IsValidating = isValidating;
        }

        /// <summary>
        /// The palette is padded with Colour.Black until the index exists. For example, with Count
        /// 2 and index 4, three entries are added (2, 3, 4), then slot 4 is replaced. Only the
        /// replacing colour gets the Colour_Changed hook, not the padding.
        /// </summary>
        void Api_OnScenePaletteChanged(Int32 index, UInt32 colour)
        {
            while (index >= this.ScenePalette.Count)
            {
                this.ScenePalette.Add(Colour.Black);
            }

            this.ScenePalette[index] = new Colour(colour);
            this.ScenePalette[index].Changed += Colour_Changed;
        }

        /// <summary>
        /// Same padding as the scene palette, but no Changed hook is attached, so edits to these
        /// colours are not written back through Colour_Changed.
        /// </summary>
        void Api_OnDirectColourPaletteChanged(Int32 index, UInt32 colour)
        {
            while (index >= this.DirectColourPalette.Count)
            {
                this.DirectColourPalette.Add(Colour.Black);
            }
            
            this.DirectColourPalette[index] = new Colour(colour);
        }

        /// <summary>
        /// Gaps are filled with the texture for TextureManager.EmptyTextureID before the requested
        /// slot is set to the texture looked up by textureID.
        /// </summary>
        void Api_OnDirectTexturePaletteChanged(Int32 index, String textureID)
        {
            while (index >= this.DirectTexturePalette.Count)
            {
                this.DirectTexturePalette.Add(new Texture(TextureManager.GetTexture(TextureManager.EmptyTextureID)));
            }

            this.DirectTexturePalette[index] = new Texture(TextureManager.GetTexture(textureID));
        }

        /// <summary>
        /// Each assignment goes through its own NotifyMember, so each lock may raise its own change
        /// notification separately, director lock first.
        /// </summary>
        void Api_OnDirectorDrivingChanged(Boolean isDirectorLocked, Boolean isRotationLocked)
        {

            this.IsDrivingDirectorLocked = isDirectorLocked;
            this.IsDrivingRotationLocked = isRotationLocked;
            
        }

        #endregion

        #region Fields

        /// <summary>
        /// Holds the dialogs currently registered through RegisterIsPosed; the posed flag sent to
        /// ApiManager is true whenever this list is non-empty.
        /// </summary>
        private List<BaseDialogData> m_PosedRegistrations = new List<BaseDialogData>();

        #endregion
    }
}
