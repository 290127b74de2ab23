/*
 * Provides the view-model behind the timeline dialog. It passes the shared transport (current,
 * start and end times, play, record, stop, jumps and cue points) through from GetVM(), and builds
 * two filtered views of all tracks plus nine category filters and the dialog's context menus.
 * Track re-filtering is deferred: the mode, selection, chosen-actor and track-property handlers
 * only set a flag. Api_Tick clears that flag and refreshes the views and filters once, and only
 * while the dialog is visible. Handlers added in OnDialogCreated are removed in OnDialogClosed,
 * and shown/hidden register and unregister the dialog for scene posing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.ViewModel.Choices;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Dialogs.Filtering;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
	/// <summary>
	/// Most members read or write straight through GetVM(), so this class holds little state of its
	/// own beyond the directing flag, zoom, right-click time and the pending refresh flag.
	/// </summary>
	public class TimelineDialogData : BaseDialogData
	{
		/// <summary>
		/// Mirrors the VM mode's directing flag. It is seeded here, then resynced in
		/// OnDialogCreated and OnUIModeChanged, and its Changed event pushes the value into every
		/// category filter.
		/// </summary>
		private readonly NotifyMember<bool> m_IsDirecting;

		/// <summary>
		/// Time under the last right-click on the ruler. While it is null, the ruler actions do
		/// nothing and Create cue point is disabled.
		/// </summary>
		private readonly NotifyMember<TimeSpan?> m_RightClickTime;
		/// <summary>
		/// Starts at 2; the keyboard zoom inputs keep it within 0 to 20, but the setter itself
		/// accepts any value.
		/// </summary>
		private readonly NotifyMember<double> m_Zoom;

		/// <summary>
		/// Set by RequestRefreshTracks and consumed by Api_Tick, so any number of requests between
		/// two ticks collapse into one refresh.
		/// </summary>
		private bool m_IsRefreshTracksRequested;

		private ICommand m_ResetAllTracksCommand;

		public TimelineDialogData()
		{
			m_IsDirecting = new NotifyMember<bool>(this, "IsDirecting", GetVM().Mode.IsDirecting);

			m_RightClickTime = new NotifyMember<TimeSpan?>(this, "RightClickTime");
			m_Zoom = new NotifyMember<double>(this, "Zoom", 2);

			// True selects show-all mode; it is the value bound to AllSelected.
			SelectionModes = new List<BoolChoiceItem> { new BoolChoiceItem("[UITimelineDialog]SELECTIONMODE_SHOW_ALL", true), new BoolChoiceItem("[UITimelineDialog]SELECTIONMODE_SHOW_SELECTED", false) };

			// Both views wrap AllTracks, and their predicates read IsDirecting, AllSelected and
			// IsFilterVisible, so changing those flags has no effect until Refresh is called on
			// the next tick.
			TimelineTracks = new FilteredObservableCollection<Track>(GetVM().Tracks.AllTracks, TimelineTracks_Filter);
			ArmedTracks = new FilteredObservableCollection<Track>(GetVM().Tracks.AllTracks, ArmedTracks_Filter);

			// Passes no type list, so FilterPredicate accepts any track type here and the camera
			// test is on the owner; FilterCameraCuts instead accepts Camera-type tracks whatever
			// their owner.
			FilterCameras = new Filter(CreateFilterLocalisation("CAMERAS"), "/GarvelixUIView;component/Resources/TrackTypes/Camera.png", GetVM().Tracks.AllTracks, t => FilterPredicate(t) && t.Owner != null && t.Owner.TypeID == ActorTypeID.Camera, IsDirecting);
			FilterCameraCuts = new Filter(CreateFilterLocalisation("CAMERA_CUTS"), "/GarvelixUIView;component/Resources/TrackTypes/Camera.png", GetVM().Tracks.AllTracks, t => FilterPredicate(t, TrackTypeID.Camera), IsDirecting);
			FilterActions = new Filter(CreateFilterLocalisation("CHARACTER_ACTIONS"), "/GarvelixUIView;component/Resources/TrackTypes/CharacterAction.png", GetVM().Tracks.AllTracks, t => FilterPredicate(t, TrackTypeID.CharacterAction), IsDirecting);
			FilterMovement = new Filter(CreateFilterLocalisation("CHARACTER_MOVEMENT"), "/GarvelixUIView;component/Resources/TrackTypes/CharacterMove.png", GetVM().Tracks.AllTracks, t => FilterPredicate(t, TrackTypeID.CharacterMove), IsDirecting);
			FilterAudio = new Filter(CreateFilterLocalisation("AUDIO"), "/GarvelixUIView;component/Resources/TrackTypes/Sound.png", GetVM().Tracks.AllTracks, t => FilterPredicate(t, TrackTypeID.Sound), IsDirecting);
			// Groups three track types under one filter: eye direction and both facial animation
			// types.
			FilterHead = new Filter(CreateFilterLocalisation("HEAD"), "/GarvelixUIView;component/Resources/TrackTypes/EyeDirection.png", GetVM().Tracks.AllTracks, t => FilterPredicate(t, TrackTypeID.EyeDirection, TrackTypeID.FacialAnimation, TrackTypeID.FacialAnimation2), IsDirecting);
			FilterCharacterProperties = new Filter(CreateFilterLocalisation("CHARACTER_PROPERTIES"), "/GarvelixUIView;component/Resources/TrackTypes/CharacterProperties.png", GetVM().Tracks.AllTracks, t => FilterCharacterPropertiesPredicate(t), IsDirecting);
			FilterObjectMovement = new Filter(CreateFilterLocalisation("OBJECT_MOVEMENT"), "/GarvelixUIView;component/Resources/TrackTypes/ObjectMove.png", GetVM().Tracks.AllTracks, t => FilterObjectMovementPredicate(t), IsDirecting);
			FilterObjectProperties = new Filter(CreateFilterLocalisation("OBJECT_PROPERTIES"), "/GarvelixUIView;component/Resources/TrackTypes/Property.png", GetVM().Tracks.AllTracks, t => FilterObjectPropertiesPredicate(t), IsDirecting);

			// Built after the filters, and only once; GetSettings reaches ResetAllTracksCommand
			// and IsFilterVisible through the commands it creates.
			Settings = GetSettings();

			// Subscribed last, so the handler, which touches all nine filters, can only run once
			// they exist.
			m_IsDirecting.Changed += IsDirecting_Changed;
		}

		public bool IsDirecting
		{
			get
			{
				return m_IsDirecting.Value;
			}

			private set
			{
				m_IsDirecting.Value = value;
			}
		}

		public IEnumerable<BoolChoiceItem> SelectionModes { get; private set; }

		/// <summary>
		/// Stored in the shared VM settings rather than in a field. Every set notifies and requests
		/// a deferred refresh, even when the value is unchanged.
		/// </summary>
		public bool AllSelected
		{
			set
			{
				GetVM().Settings.IsShowAllSelected = value;

				NotifyChanged(() => AllSelected);

				AllSelected_Changed();
			}

			get
			{
				return GetVM().Settings.IsShowAllSelected;
			}
		}

		/// <summary>
		/// Null when the VM has no cue-point track; otherwise that track's blocks.
		/// </summary>
		public ObservableCollection<Block> CuePoints
		{
			get
			{
				var track = GetVM().Tracks.CuePointTrack;

				return track == null ? null : track.AllBlocks;
			}
		}

		public FilteredObservableCollection<Track> TimelineTracks { get; private set; }

		public FilteredObservableCollection<Track> ArmedTracks { get; private set; }

		public IEnumerable<IMenuItem> Settings { get; private set; }

		public Filter FilterCameras { get; private set; }

		public Filter FilterCameraCuts { get; private set; }

		public Filter FilterAudio { get; private set; }

		public Filter FilterMovement { get; private set; }

		public Filter FilterActions { get; private set; }

		public Filter FilterCharacterProperties { get; private set; }

		public Filter FilterHead { get; private set; }

		public Filter FilterObjectMovement { get; private set; }

		public Filter FilterObjectProperties { get; private set; }

		/// <summary>
		/// Same pattern as AllSelected: shared setting, a notification on every set, then a
		/// deferred track refresh.
		/// </summary>
		public bool IsFilterVisible
		{
			set
			{
				GetVM().Settings.IsFilterVisible = value;

				NotifyChanged(() => IsFilterVisible);

				IsFilterVisible_Changed();
			}

			get
			{
				return GetVM().Settings.IsFilterVisible;
			}
		}

		public bool IsRecording
		{
			get
			{
				return GetVM().Transport.IsRecording;
			}
		}

		public bool IsPlaying
		{
			get
			{
				return GetVM().Transport.IsPlaying;
			}
		}

		/// <summary>
		/// Negative values are silently dropped; for example, setting minus one second leaves the
		/// transport time where it was.
		/// </summary>
		public TimeSpan CurrentTime
		{
			set
			{
				if (value >= TimeSpan.Zero)
				{
					GetVM().Transport.CurrentTime = value;
				}
			}

			get
			{
				return GetVM().Transport.CurrentTime;
			}
		}

		public TimeSpan MinTime
		{
			get
			{
				return GetVM().Transport.MinTime;
			}
		}

		public TimeSpan StartTime
		{
			set
			{
				GetVM().Transport.StartTime = value;
			}

			get
			{
				return GetVM().Transport.StartTime;
			}
		}

		public TimeSpan EndTime
		{
			set
			{
				GetVM().Transport.EndTime = value;
			}

			get
			{
				return GetVM().Transport.EndTime;
			}
		}

		public TimeSpan MaxTime
		{
			get
			{
				return GetVM().Transport.MaxTime;
			}
		}

		public bool HasCuePoint
		{
			set
			{
			}

			get
			{
				return GetVM().Transport.HasCuePoint;
			}
		}

		public bool HasCuePoints
		{
			get
			{
				return GetVM().Transport.HasCuePoints;
			}
		}

		public double Zoom
		{
			get
			{
				return m_Zoom.Value;
			}

			set
			{
				m_Zoom.Value = value;
			}
		}

		public TimeSpan? RightClickTime
		{
			get
			{
				return m_RightClickTime.Value;
			}

			set
			{
				m_RightClickTime.Value = value;
			}
		}

		/// <summary>
		/// Builds new menu items and commands on every get. Create cue point is enabled only while
		/// RightClickTime has a value, and Reset only while HasCuePoints is true.
		/// </summary>
		public IEnumerable<IMenuItem> RulerContextMenuCommands
		{
			get
			{
				return new[]
				{
					CreateMenuItem("SET_CURRENT", "Set_current_time", new DelegateCommand(SetCurrent)),
					CreateMenuItem("SET_START", "Set_start_time", new DelegateCommand(SetStart)),
					CreateMenuItem("SET_END", "Set_end_time", new DelegateCommand(SetEnd)),

					new Separator(),

					CreateMenuItem("CREATE_CUEPOINT", "CuePoint", new DelegateCommand(CreateCuePoint, () => RightClickTime.HasValue)),
					CreateMenuItem("RESET_CUEPOINTS", "Reset", new DelegateCommand(ResetCuePoints, () => HasCuePoints))
				};
			}
		}

		/// <summary>
		/// Shares the cached reset command with the settings menu.
		/// </summary>
		public IEnumerable<IMenuItem> TracksContextMenuCommands
		{
			get
			{
				return new[]
				{
					CreateMenuItem("RESET_ALL_TRACKS", "Reset", ResetAllTracksCommand)
				};
			}
		}

		/// <summary>
		/// Resolved from GlobalCommands on first use and then cached, so both menus and the binding
		/// get the same instance.
		/// </summary>
		public ICommand ResetAllTracksCommand
		{
			get
			{
				return m_ResetAllTracksCommand ?? (m_ResetAllTracksCommand = GlobalCommands.ResetAllTracks);
			}
		}

		public DelegateCommand RecordCommand
		{
			get
			{
				return GetVM().Transport.ToggleRecordCommand;
			}
		}

		public DelegateCommand PlayCommand
		{
			get
			{
				return GetVM().Transport.TogglePlayCommand;
			}
		}

		public DelegateCommand StopCommand
		{
			get
			{
				return GetVM().Transport.StopCommand;
			}
		}

		public ICommand JumpToStartCommand
		{
			get
			{
				return GetVM().Transport.JumpToStartCommand;
			}
		}

		public ICommand JumpToPreviousCommand
		{
			get
			{
				return GetVM().Transport.JumpToPreviousCommand;
			}
		}

		public ICommand JumpToNextCommand
		{
			get
			{
				return GetVM().Transport.JumpToNextCommand;
			}
		}

		public ICommand JumpToEndCommand
		{
			get
			{
				return GetVM().Transport.JumpToEndCommand;
			}
		}

		public ICommand ToggleCuePointCommand
		{
			get
			{
				return GetVM().Transport.ToggleCuePointCommand;
			}
		}

		public ICommand EditStartCommand
		{
			get
			{
				return GetVM().Transport.ShowEditStartEndTimeDialogCommand;
			}
		}

		/// <summary>
		/// Returns the same dialog command as EditStartCommand.
		/// </summary>
		public ICommand EditEndCommand
		{
			get
			{
				return GetVM().Transport.ShowEditStartEndTimeDialogCommand;
			}
		}

		public ICommand EditCurrentCommand
		{
			get
			{
				return GetVM().Transport.ShowEditCurrentTimeDialogCommand;
			}
		}

		public ICommand EditCuePointCommand
		{
			get
			{
				return GetVM().Transport.ShowEditCuePointDialogCommand;
			}
		}

		/// <summary>
		/// Goes through CurrentTime, so a negative right-click time is still ignored.
		/// </summary>
		private void SetCurrent()
		{
			if (RightClickTime.HasValue)
			{
				CurrentTime = RightClickTime.Value;
			}
		}

		/// <summary>
		/// Keeps start at or before end: with end at 10 s, a right-click at 12 s does nothing,
		/// while one at exactly 10 s is accepted.
		/// </summary>
		private void SetStart()
		{
			if (RightClickTime.HasValue && RightClickTime.Value <= EndTime)
			{
				StartTime = RightClickTime.Value;
			}
		}

		/// <summary>
		/// Mirror of SetStart: the new end must not be earlier than the current start.
		/// </summary>
		private void SetEnd()
		{
			if (RightClickTime.HasValue && RightClickTime.Value >= StartTime)
			{
				EndTime = RightClickTime.Value;
			}
		}

		/// <summary>
		/// The cast truncates to whole milliseconds, so a right-click at 1.2345 s creates the cue
		/// point at 1234 ms. The call is skipped while the API is not initialised.
		/// </summary>
		private void CreateCuePoint()
		{
			if (ApiManager.IsInitialised)
			{
				if (RightClickTime.HasValue)
				{
					ApiManager.CreateCuePoint((int)RightClickTime.Value.TotalMilliseconds, null);
				}
			}
		}

		/// <summary>
		/// Clears the cue-point track through the API, and only while the API is initialised.
		/// </summary>
		private void ResetCuePoints()
		{
			if (ApiManager.IsInitialised)
			{
				ApiManager.ResetTrack(GetVM().Tracks.CuePointTrack.ID);
			}
		}

		/// <summary>
		/// The show and hide commands have opposite CanExecute conditions, so exactly one of the
		/// pair is enabled at any time. Their empty image names give items without images.
		/// </summary>
		private IEnumerable<IMenuItem> GetSettings()
		{
			var showCommand = new DelegateCommand(ShowFiltering, () => IsFilterVisible == false);
			var hideCommand = new DelegateCommand(HideFiltering, () => IsFilterVisible == true);

			var showOrHideMenu = new TogglableMenuItem(CreateMenuItem("SHOW_FILTERING", string.Empty, showCommand), CreateMenuItem("HIDE_FILTERING", string.Empty, hideCommand));

			var menuItems = new List<IMenuItem>
			{
				showOrHideMenu,

				new Separator(),

				CreateMenuItem("RESET_ALL_TRACKS", "Reset", ResetAllTracksCommand)
			};

			return menuItems;
		}

		/// <summary>
		/// Label keys are prefixed, so "SET_START" becomes
		/// "[UITimelineDialogContextMenu]MENU_SET_START", and an empty name gives no label. An
		/// image such as "Reset" maps to "/Resources/Dialogs/Timeline/Reset.png". The highlight
		/// image uses the "_sel" variant only when hasHighlightImage is set and otherwise repeats
		/// the normal image.
		/// </summary>
		private IMenuItem CreateMenuItem(string name, string image, ICommand command, bool hasHighlightImage = false, bool isCheckable = false, bool isChecked = false)
		{
			var imageName = string.IsNullOrEmpty(image) ? null : "/Resources/Dialogs/Timeline/" + image + ".png";

			var menuItem = new MenuItem
			{
				Label = string.IsNullOrEmpty(name) ? null : "[UITimelineDialogContextMenu]MENU_" + name,
				ImageHeight = 16,
				ImageWidth = 16,
				NormalImage = imageName,
				HighlightImage = hasHighlightImage ? "/Resources/Dialogs/Timeline/" + image + "_sel.png" : imageName,
				Command = command,
				IsCheckable = isCheckable,
				IsChecked = isChecked
			};

			return menuItem;
		}

		/// <summary>
		/// For example, "CAMERAS" becomes "FILTER_CAMERAS".
		/// </summary>
		private string CreateFilterLocalisation(string label)
		{
			return "FILTER_" + label;
		}

		private void ShowFiltering()
		{
			IsFilterVisible = true;
		}

		private void HideFiltering()
		{
			IsFilterVisible = false;
		}

		private void IsFilterVisible_Changed()
		{
			RequestRefreshTracks();
		}

		/// <summary>
		/// Raises IsFilterVisible again and copies the directing state into each filter. It
		/// requests no refresh itself; OnUIModeChanged does that right after setting IsDirecting.
		/// </summary>
		private void IsDirecting_Changed(object sender, ChangedEventArgs<bool> e)
		{
			NotifyChanged(() => IsFilterVisible);

			FilterActions.IsDirecting = IsDirecting;
			FilterAudio.IsDirecting = IsDirecting;
			FilterCameraCuts.IsDirecting = IsDirecting;
			FilterCameras.IsDirecting = IsDirecting;
			FilterCharacterProperties.IsDirecting = IsDirecting;
			FilterHead.IsDirecting = IsDirecting;
			FilterMovement.IsDirecting = IsDirecting;
			FilterObjectMovement.IsDirecting = IsDirecting;
			FilterObjectProperties.IsDirecting = IsDirecting;
		}

		/// <summary>
		/// Inputs are ignored while the dialog is hidden, and unknown strings are ignored. Disabled
		/// commands are skipped through ExecuteCommand. TogglePlayback stops the transport while
		/// recording as well as while playing. Zoom steps by 1 and is clamped, so 19.5 zooms in to
		/// 20 and 0.5 zooms out to 0.
		/// </summary>
		private void Api_OnInput(string input)
		{
			if (IsVisible)
			{
				switch (input)
				{
					case "ToggleRecord":
						{
							if (IsRecording)
							{
								ExecuteCommand(StopCommand, null);
							}
							else
							{
								ExecuteCommand(RecordCommand, null);
							}

							break;
						}

					case "TogglePlayback":
						{
							if (IsPlaying || IsRecording)
							{
								ExecuteCommand(StopCommand, null);
							}
							else
							{
								ExecuteCommand(PlayCommand, null);
							}

							break;
						}

					case "ScrubHome":
						{
							ExecuteCommand(JumpToStartCommand, null);
							break;
						}

					case "ScrubPrev":
						{
							ExecuteCommand(JumpToPreviousCommand, null);
							break;
						}

					case "ScrubNext":
						{
							ExecuteCommand(JumpToNextCommand, null);
							break;
						}

					case "ScrubEnd":
						{
							ExecuteCommand(JumpToEndCommand, null);
							break;
						}

					case "ToggleCuePoint":
						{
							ExecuteCommand(ToggleCuePointCommand, null);
							break;
						}

					case "ZoomIn":
						{
							Zoom = Math.Min(20, Zoom + 1);
							break;
						}

					case "ZoomOut":
						{
							Zoom = Math.Max(0, Zoom - 1);
							break;
						}
				}
			}
		}

		/// <summary>
		/// While the dialog is hidden, a pending request stays set rather than being lost. The flag
		/// is cleared before refreshing, and the track views are refreshed before the filters.
		/// </summary>
		private void Api_Tick()
		{
			if (IsVisible)
			{
				if (m_IsRefreshTracksRequested)
				{
					m_IsRefreshTracksRequested = false;

					RefreshTracks();
					RefreshFilters();
				}
			}
		}

		/// <summary>
		/// Record's enabled state is re-evaluated on every change, but the track refresh is
		/// requested only while the dialog is visible.
		/// </summary>
		private void DirectedActor_DirectedActorChanged(object sender, EventArgs e)
		{
			RecordCommand.RaiseCanExecuteChanged();

			if (Dialog.IsVisible)
			{
				RequestRefreshTracks();
			}
		}

		/// <summary>
		/// Completes OnDialogHidden: if the dialog was hidden while the transport was running, it
		/// stays registered as posed until the stop arrives here.
		/// </summary>
		private void Transport_StateChanged(object sender, ChangedEventArgs<RecordingTypeID> e)
		{
			if (IsVisible == false && e.Value == RecordingTypeID.Stop)
			{
				GetVM().SceneState.UnregisterIsPosed(this);
			}

			NotifyChanged("IsRecording", "IsPlaying");
		}

		/// <summary>
		/// Handles the current, start and end time events alike, notifying every property that can
		/// follow from a time change.
		/// </summary>
		private void Transport_TimeChanged(object sender, ChangedEventArgs<TimeSpan> e)
		{
			NotifyChanged("CurrentTime", "StartTime", "EndTime", "HasCuePoint", "IsRecording", "IsPlaying");
		}

		private void Transport_CuePointsChanged(object sender, EventArgs e)
		{
			NotifyChanged("HasCuePoint", "HasCuePoints");
		}

		/// <summary>
		/// Rejects null, hidden, Vertex and default tracks. An empty types array matches any type;
		/// otherwise the track type must be listed, so FilterPredicate(t, TrackTypeID.Sound) is
		/// false for a Camera-type track. Past that, show-all or directing accepts. A track whose
		/// owner is not a PhysicalActor is accepted, and the rest need a chosen owner.
		/// </summary>
		private bool FilterPredicate(Track track, params TrackTypeID[] types)
		{
			if (track == null || track.IsVisible == false || track.TypeID == TrackTypeID.Vertex || track.IsDefault)
			{
				return false;
			}

			if (types.Any() && types.Any(x => x == track.TypeID) == false)
			{
				return false;
			}

			if (AllSelected || IsDirecting)
			{
				return true;
			}

			var owner = track.Owner as PhysicalActor;

			if (owner == null)
			{
				return true;
			}

			return owner.IsChosen;
		}

		/// <summary>
		/// Property tracks belong here only when owned by a character item or a character. For a
		/// character item, the chosen state of its owning actor decides.
		/// </summary>
		private bool FilterCharacterPropertiesPredicate(Track track)
		{
			if (FilterPredicate(track, TrackTypeID.Property))
			{
				var item = track.Owner as CharacterItem;

				if (item != null)
				{
					return AllSelected || item.Owner.IsChosen;
				}

				var character = track.Owner as Character;

				if (character != null && track.IsVisible)
				{
					return AllSelected || character.IsChosen;
				}
			}

			return false;
		}

		/// <summary>
		/// ObjectMove tracks on anything that is neither a camera nor a character. This dereferences
		/// Owner, so it relies on FilterPredicate having accepted the track first.
		/// </summary>
		private bool FilterObjectMovementPredicate(Track track)
		{
			if (FilterPredicate(track, TrackTypeID.ObjectMove) && track.Owner.TypeID != ActorTypeID.Camera && track.Owner.TypeID != ActorTypeID.Character)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Property tracks that are not character items, cameras or characters, which keeps them
		/// apart from the character properties filter.
		/// </summary>
		private bool FilterObjectPropertiesPredicate(Track track)
		{
			if (FilterPredicate(track, TrackTypeID.Property) && (track.Owner is CharacterItem) == false && track.Owner.TypeID != ActorTypeID.Camera && track.Owner.TypeID != ActorTypeID.Character)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Empty outside directing. Unlike the timeline view, default tracks can appear here; only
		/// null, hidden and Vertex tracks are rejected before the armed test.
		/// </summary>
		private bool ArmedTracks_Filter(Track track)
		{
			if (IsDirecting)
			{
				if (track == null || track.IsVisible == false || track.TypeID == TrackTypeID.Vertex)
				{
					return false;
				}

				return track.IsArmed;
			}

			return false;
		}

		/// <summary>
		/// In directing, tracks show only while the filter panel is visible and the track's
		/// DirectorVisibility is set, so a hidden panel shows none. In show-all mode, a hidden
		/// panel shows every track and a visible one applies TimelineVisibility. Otherwise the test
		/// uses TimelineOwner rather than Owner. Tracks without a physical timeline owner always
		/// pass.
		/// </summary>
		private bool TimelineTracks_Filter(Track track)
		{
			if (track == null || track.IsVisible == false || track.TypeID == TrackTypeID.Vertex || track.IsDefault)
			{
				return false;
			}

			if (IsDirecting)
			{
				return IsFilterVisible && track.DirectorVisibility;
			}

			if (AllSelected)
			{
				return IsFilterVisible == false || track.TimelineVisibility;
			}

			var owner = track.TimelineOwner as PhysicalActor;

			if (owner != null)
			{
				if (IsFilterVisible)
				{
					return owner.IsChosen && track.TimelineVisibility;
				}

				return owner.IsChosen;
			}

			return true;
		}

		private void Actors_ChosenActorsChanged(object sender, EventArgs<IEnumerable<PhysicalActor>> e)
		{
			RequestRefreshTracks();
		}

		/// <summary>
		/// The listed names are track properties read by the view predicates, and only they request
		/// a refresh; other property changes are ignored.
		/// </summary>
		private void AllTracks_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (Dialog.IsVisible)
			{
				switch (e.PropertyName)
				{
					case "IsDefault":
					case "IsVisible":
					case "IsArmed":
					case "TimelineVisibility":
					case "DirectorVisibility":
						RequestRefreshTracks();
						break;
				}
			}
		}

		private void AllSelected_Changed()
		{
			RequestRefreshTracks();
		}

		/// <summary>
		/// Base handling runs first. Setting IsDirecting then updates the filters through its
		/// Changed event before the deferred refresh is requested.
		/// </summary>
		protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
		{
			base.OnUIModeChanged(oldMode, newMode, mode);

			IsDirecting = mode.IsDirecting;

			RequestRefreshTracks();
		}

		private void RequestRefreshTracks()
		{
			m_IsRefreshTracksRequested = true;
		}

		private void RefreshTracks()
		{
			TimelineTracks.Refresh();
			ArmedTracks.Refresh();
		}

		private void RefreshFilters()
		{
			FilterActions.Refresh();
			FilterAudio.Refresh();
			FilterCameras.Refresh();
			FilterCameraCuts.Refresh();
			FilterCharacterProperties.Refresh();
			FilterHead.Refresh();
			FilterMovement.Refresh();
			FilterObjectMovement.Refresh();
			FilterObjectProperties.Refresh();
		}

		/// <summary>
		/// Checks CanExecute first, so keyboard inputs never run a command that its button would
		/// show as disabled.
		/// </summary>
		private void ExecuteCommand(ICommand command, object parameter)
		{
			if (command.CanExecute(parameter))
			{
				command.Execute(parameter);
			}
		}

		protected override IDialog CreateDialog()
		{
			return GetVM().Dialogs.CreateTimelineDialog(this);
		}

		/// <summary>
		/// IsDirecting is resynced here because the mode may have changed since construction. Every
		/// subscription below has a matching removal in OnDialogClosed.
		/// </summary>
		protected override void OnDialogCreated()
		{
			base.OnDialogCreated();

			IsDirecting = GetVM().Mode.IsDirecting;

			ApiManager.OnTick += Api_Tick;
			ApiManager.OnInput += Api_OnInput;

			GetVM().DirectedActor.DirectedActorChanged += DirectedActor_DirectedActorChanged;

			GetVM().Transport.StateChanged += Transport_StateChanged;
			GetVM().Transport.CurrentTimeChanged += Transport_TimeChanged;
			GetVM().Transport.StartTimeChanged += Transport_TimeChanged;
			GetVM().Transport.EndTimeChanged += Transport_TimeChanged;
			GetVM().Transport.CuePointsChanged += Transport_CuePointsChanged;

			GetVM().Tracks.AllTracks.ItemPropertyChanged += AllTracks_ItemPropertyChanged;

			GetVM().Actors.ChosenActorsChanged += Actors_ChosenActorsChanged;
		}

		/// <summary>
		/// Requests a refresh because changes made while hidden were not applied: Api_Tick skips
		/// hidden dialogs, and some handlers only request when visible.
		/// </summary>
		protected override void OnDialogShown()
		{
			base.OnDialogShown();

			GetVM().SceneState.RegisterIsPosed(this);

			RequestRefreshTracks();
		}

		/// <summary>
		/// Stops the API when it is initialised, and a user close also leaves the current UI mode.
		/// Posing is released here only if the transport is already stopped; otherwise
		/// Transport_StateChanged releases it when the stop arrives.
		/// </summary>
		protected override void OnDialogHidden()
		{
			base.OnDialogHidden();

			if (ApiManager.IsInitialised)
			{
				ApiManager.Stop();
			}

			if (IsDialogUserClosed)
			{
				var mode = GetVM().Mode.Mode;

				if (mode != UIModes.None)
				{
					GetVM().Mode.Mode = UIModes.None;
				}
			}

			if (GetVM().Transport.State == RecordingTypeID.Stop)
			{
				GetVM().SceneState.UnregisterIsPosed(this);
			}
		}

		/// <summary>
		/// Releases posing whatever the transport state, then removes each handler that
		/// OnDialogCreated added.
		/// </summary>
		protected override void OnDialogClosed()
		{
			base.OnDialogClosed();

			GetVM().SceneState.UnregisterIsPosed(this);

			ApiManager.OnTick -= Api_Tick;
			ApiManager.OnInput -= Api_OnInput;

			GetVM().DirectedActor.DirectedActorChanged -= DirectedActor_DirectedActorChanged;

			GetVM().Transport.StateChanged -= Transport_StateChanged;
			GetVM().Transport.CurrentTimeChanged -= Transport_TimeChanged;
			GetVM().Transport.StartTimeChanged -= Transport_TimeChanged;
			GetVM().Transport.EndTimeChanged -= Transport_TimeChanged;
			GetVM().Transport.CuePointsChanged -= Transport_CuePointsChanged;

			GetVM().Tracks.AllTracks.ItemPropertyChanged -= AllTracks_ItemPropertyChanged;

			GetVM().Actors.ChosenActorsChanged -= Actors_ChosenActorsChanged;
		}
	}
}
