/*
 * Keeps most-recent-first lists of texture IDs, prop IDs and scene file names, each capped at ten
 * entries. Props and scenes are loaded from Settings at construction and written back after every
 * add. Textures start empty and are kept only in memory. Each add moves an existing entry to the
 * front instead of duplicating it, trims the oldest entries beyond the cap, then raises the
 * matching event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Data;

namespace Garvelix.UI.ViewModel.State
{
    public class RecentlyUsed : BaseNotify
    {
        public RecentlyUsed(Settings settings)
        {
            m_Settings = settings;

            Textures = new ObservableCollection<string>();

            Props = new ObservableCollection<int>(m_Settings.RecentProps);
            Scenes = new ObservableCollection<string>(m_Settings.RecentScenes);
        }

        #region Textures

        public ObservableCollection<string> Textures { get; private set; }

        public void AddTexture(string textureID)
        {
            // Removing first means re-adding an existing ID moves it to the front instead of
            // duplicating it; when the ID is absent nothing is removed.
            Textures.Remove(textureID);

            Textures.Insert(0, textureID);

            // Trimming from the end drops the least recent entries; with ten entries, adding a new
            // one discards the previous tenth.
            while (Textures.Count > MaxTextures)
            {
                Textures.RemoveAt(Textures.Count - 1);
            }

            OnTexturesChanged(EventArgs.Empty);
        }

        #endregion

        #region Props

        public ObservableCollection<int> Props { get; private set; }

        public void AddProp(int itemID)
        {
            Props.Remove(itemID);

            Props.Insert(0, itemID);

            while (Props.Count > MaxProps)
            {
                Props.RemoveAt(Props.Count - 1);
            }

            // Settings are written after trimming, so they receive at most MaxProps entries.
            m_Settings.RecentProps = Props;

            OnPropsChanged(EventArgs.Empty);
        }

        #endregion

        #region Scenes

        public ObservableCollection<string> Scenes { get; private set; }

        public void AddScene(string fileName)
        {
            Scenes.Remove(fileName);

            Scenes.Insert(0, fileName);

            while (Scenes.Count > MaxScenes)
            {
                Scenes.RemoveAt(Scenes.Count - 1);
            }

            // Written back on each add, matching AddProp, so the stored scene list follows every
            // change.
            m_Settings.RecentScenes = Scenes;

            OnScenesChanged(EventArgs.Empty);
        }

        #endregion

        #region Events

        public event EventHandler TexturesChanged;
        public event EventHandler PropsChanged;
        public event EventHandler ScenesChanged;

        private void OnTexturesChanged(EventArgs e)
        {
            (TexturesChanged ?? delegate { })(this, e);
        }
        private void OnPropsChanged(EventArgs e)
        {
            (PropsChanged ?? delegate { })(this, e);
        }
        private void OnScenesChanged(EventArgs e)
        {
            (ScenesChanged ?? delegate { })(this, e);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Caps applied by the add methods after each insertion.
        /// </summary>
        private const int MaxTextures = 10;
        private const int MaxProps = 10;
        private const int MaxScenes = 10;

        private Settings m_Settings;

        #endregion
    }
}
