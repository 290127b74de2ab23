/*
 * Keeps a content pack's installed and update state in step with state-change events, and derives
 * Boolean display flags from that pair. The constructor fills the inherited ID, Label and Icon,
 * creates the two state members starting at NotInstalled and UpToDate, and subscribes to
 * ApiManager.OnContentPackStateChanged. The handler applies only events whose pack ID matches this
 * pack, setting the installed state, then the update state, then Version. The flags are recomputed
 * from InstalledState and UpdateState on every read, with no stored copy.
 */
using System;
using Garvelix.UI.Library;
using Garvelix.Services.Api;
using Garvelix.UI.Library.Commands;

namespace Garvelix.UI.ViewModel.Data
{
    public class ContentPack : BaseDatabaseItem
    {
        #region Members
        private NotifyMember<ContentPackInstalledState> m_InstalledState;
        private NotifyMember<ContentPackUpdateState> m_UpdateState;
		#endregion Members
        
		#region Constructors
        public ContentPack(Int32 id, String label, String iconUrl)
        {
            // The base constructor has already created the members behind ID, Label and Icon, so
            // these setters have fields to write into.
            ID = id;
            Label = label;
            Icon = iconUrl;

            var installedState = ContentPackInstalledState.NotInstalled;
            var updateState = ContentPackUpdateState.UpToDate;
            // The names after the start value are the eight derived flags below, each of which
            // reads one or both of the two states.
            m_InstalledState = new NotifyMember<ContentPackInstalledState>(this, "InstalledState", installedState,
                "IsNotInstalled", "IsInstalling", "IsInstalled", "IsToBeUninstalled", "IsUpToDate", "IsAvailable", "IsUpdateAvailable", "RequiresNewerVersion");
            m_UpdateState = new NotifyMember<ContentPackUpdateState>(this, "UpdateState", updateState,
                "IsNotInstalled", "IsInstalling", "IsInstalled", "IsToBeUninstalled", "IsUpToDate", "IsAvailable", "IsUpdateAvailable", "RequiresNewerVersion");
            
            // The handler compares the pack ID with ID when the event fires, so changing ID later
            // changes which events this pack accepts.
            ApiManager.OnContentPackStateChanged += ApiManager_OnContentPackStateChanged;
        }
        #endregion Constructors

        #region Properties
        public String Url { get; set; }
        /// <summary>
        /// Written only by the state-change handler. Its setter raises no notification.
        /// </summary>
        public String Version { get; set; }
        public ContentPackInstalledState InstalledState
        {
            get
            {
                return m_InstalledState.Value;
            }
            set
            {
                m_InstalledState.Value = value;
            }
        }
        public Boolean IsNotInstalled
        {
            get
            {
                return InstalledState == ContentPackInstalledState.NotInstalled;
            }
        }
        public Boolean IsInstalling
        {
            get
            {
                return InstalledState == ContentPackInstalledState.Installing;
            }
        }
        public Boolean IsInstalled
        {
            get
            {
                return InstalledState == ContentPackInstalledState.Installed;
            }
        }
        public Boolean IsToBeUninstalled
        {
            get
            {
                return InstalledState == ContentPackInstalledState.ToBeUninstalled;
            }
        }
        public ContentPackUpdateState UpdateState
        {
            get
            {
                return m_UpdateState.Value;
            }
            set
            {
                m_UpdateState.Value = value;
            }
        }
        public Boolean IsUpToDate
        {
            get
            {
                // Example: Installed with UpToDate gives true. Installing with UpToDate gives
                // false, because the pack is not yet Installed.
                if (IsInstalled && UpdateState == ContentPackUpdateState.UpToDate)
                {
                    return true;
                }
                return false;
            }
        }
        public Boolean IsAvailable
        {
            get
            {
                // Available means a download is offered. It counts as a fresh install only while
                // the pack is NotInstalled; for an installed pack the same state is reported as
                // IsUpdateAvailable.
                if (IsNotInstalled && UpdateState == ContentPackUpdateState.Available)
                {
                    return true;
                }
                return false;
            }
        }
        public Boolean IsUpdateAvailable
        {
            get
            {
                if (IsInstalled && UpdateState == ContentPackUpdateState.Available)
                {
                    return true;
                }
                return false;
            }
        }
        public Boolean RequiresNewerVersion
        {
            get
            {
                // The only flag that ignores the installed state, so it can be true alongside any
                // of the installed-state flags.
                if (UpdateState == ContentPackUpdateState.RequiresNewVersion)
                {
                    return true;
                }
                return false;
            }
        }
		#endregion Properties

        #region Methods
        private void ApiManager_OnContentPackStateChanged(Int32 packID, ContentPackInstalledState installedState, ContentPackUpdateState updateState, String version)
        {
            // Other packs' events are ignored, so every instance can listen to the same event.
            if (packID == ID)
            {
                // InstalledState is assigned before UpdateState, so anything reacting to the first
                // change still sees the old update state.
                InstalledState = installedState;
                UpdateState = updateState;

                Version = version;
            }
        }
        #endregion Methods
    }
}
