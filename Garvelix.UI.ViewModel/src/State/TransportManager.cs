/*
 * Mirrors an external transport (stopped, playing or recording, plus current, start and end times)
 * as bindable view-model state and exposes UI commands for it. The constructor creates the
 * notifying members, builds the commands and subscribes to ApiManager's transport, block and
 * countdown events. The command methods mostly send requests to ApiManager rather than changing
 * local state: State and PendingState change only in Api_OnTransportStateChanged. The time values
 * change only through their clamping setters, which the API handlers also use. Cue points are the
 * blocks of the cue point track on the shared GarvelixViewModel instance, and the jump commands
 * move between those blocks and the start and end times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.ViewModel;
using Garvelix.UI.Library.Extensions;

namespace Garvelix.UI.ViewModel.State
{
    public class TransportManager : BaseNotify
    {
        private readonly NotifyMember<bool> m_IsStatePending;
        private readonly NotifyMember<RecordingTypeID> m_State;
        private readonly NotifyMember<TimeSpan> m_CurrentTime;
        private readonly NotifyMember<TimeSpan> m_StartTime;
        private readonly NotifyMember<TimeSpan> m_EndTime;
        /// <summary>
        /// Last countdown value received, kept so CountDownTick can report both the previous and
        /// the new number of seconds.
        /// </summary>
        private int m_CountDown;

        /// <summary>
        /// Each event starts with an empty delegate, so raising it with no subscribers does not
        /// throw a null reference.
        /// </summary>
        public event EventHandler<ChangedEventArgs<TimeSpan>> CurrentTimeChanged = delegate { };
        public event EventHandler<ChangedEventArgs<TimeSpan>> StartTimeChanged = delegate { };
        public event EventHandler<ChangedEventArgs<TimeSpan>> EndTimeChanged = delegate { };
        public event EventHandler<ChangedEventArgs<RecordingTypeID>> StateChanged = delegate { };

        public event EventHandler CuePointsChanged = delegate { };
        public event EventHandler<ChangedEventArgs<int>> CountDownTick = delegate { };

        public TransportManager()
        {
            // CanPlay is listed with this member because its getter reads IsStatePending.
            m_IsStatePending = new NotifyMember<bool>(this, "IsStatePending", false, "CanPlay");
            // The three names listed here are the properties whose getters read State.
            m_State = new NotifyMember<RecordingTypeID>(this, "State", RecordingTypeID.Stop, "IsRecording", "IsPlaying", "IsStopped");
            m_CurrentTime = new NotifyMember<TimeSpan>(this, "CurrentTime");
            m_StartTime = new NotifyMember<TimeSpan>(this, "StartTime");
            m_EndTime = new NotifyMember<TimeSpan>(this, "EndTime");

            m_CurrentTime.Changed += CurrentTime_Changed;
            m_StartTime.Changed += StartTime_Changed;
            m_EndTime.Changed += EndTime_Changed;

            ToggleRecordCommand = new DelegateCommand(ToggleRecord, () => CanToggleRecord);
            TogglePlayCommand = new DelegateCommand(TogglePlay, () => CanTogglePlay);
            RecordCommand = new DelegateCommand(Record, () => CanRecord);
            PlayCommand = new DelegateCommand(Play, () => CanPlay);
            StopCommand = new DelegateCommand(Stop, () => CanStop);
            ToggleCuePointCommand = new DelegateCommand(ToggleCuePoint, () => CanToggleCuePoint);

            JumpToStartCommand = new DelegateCommand(JumpToStart, () => CanJumpToStart);
            JumpToPreviousCommand = new DelegateCommand(JumpToPrevious, () => CanJumpToPrevious);
            JumpToNextCommand = new DelegateCommand(JumpToNext, () => CanJumpToNext);
            JumpToEndCommand = new DelegateCommand(JumpToEnd, () => CanJumpToEnd);

            ShowEditStartEndTimeDialogCommand = new DelegateCommand(ShowEditStartEndTimeDialog, () => CanShowEditStartEndTimeDialog);
            ShowEditCurrentTimeDialogCommand = new DelegateCommand(ShowEditCurrentTimeDialog, () => CanShowEditCurrentTimeDialog);
            ShowEditCuePointDialogCommand = new DelegateCommand<Block>(ShowEditCuePointDialog, CanShowEditCuePointDialog);

            ApiManager.OnTransportStateChanged += Api_OnTransportStateChanged;
            ApiManager.OnTransportTimeChanged += Api_OnTransportTimeChanged;
            ApiManager.OnTransportStartTimeChanged += Api_OnTransportStartTimeChanged;
            ApiManager.OnTransportEndTimeChanged += Api_OnTransportEndTimeChanged;
            ApiManager.OnBlockTimeChanged += ApiManager_OnBlockTimeChanged;
            ApiManager.OnBlockDeleted += ApiManager_OnBlockDeleted;
            ApiManager.OnBlockSpawned += ApiManager_OnBlockSpawned;
            ApiManager.OnCountdownTick += ApiManager_OnCountdownTick;
        }

        public bool IsStatePending
        {
            get { return m_IsStatePending.Value; }
            private set { m_IsStatePending.Value = value; }
        }
        /// <summary>
        /// Target state last reported by the API. IsStatePending is true while it differs from the
        /// current State.
        /// </summary>
        public RecordingTypeID PendingState { get; private set; }
        public RecordingTypeID State
        {
            get { return m_State.Value; }
            private set { m_State.Value = value; }
        }

        /// <summary>
        /// When recording cannot start, this stops instead, which also cancels a pending
        /// transition.
        /// </summary>
        public void ToggleRecord()
        {
            if (CanRecord)
            {
                Record();
            }
            else
            {
                Stop();
            }
        }
        /// <summary>
        /// During playback this is false: CanRecord needs IsStopped, and IsRecording needs Record
        /// as the current or pending state.
        /// </summary>
        public bool CanToggleRecord
        {
            get { return CanRecord || IsRecording; }
        }

        public void TogglePlay()
        {
            if (CanPlay)
            {
                Play();
            }
            else
            {
                Stop();
            }
        }
        public bool CanTogglePlay
        {
            get { return CanPlay || IsPlaying; }
        }

        public void Record()
        {
            // CanRecord is checked again because the method is public and can be called without
            // going through RecordCommand.
            if (CanRecord && ApiManager.IsInitialised)
            {
                IDirectable actor = GarvelixViewModel.Instance.DirectedActor.DirectedActor;
                IDirectable directable = actor == null ? null : actor.GetFudgedActualDirectable();

                // A three-second countdown is requested before the record request that carries the
                // directable's ID.
                ApiManager.StartCountdown(3);
                ApiManager.Record(directable != null ? directable.ID : "");
            }
        }
        public bool IsPendingRecord
        {
            get { return IsStatePending && PendingState == RecordingTypeID.Record; }
        }
        /// <summary>
        /// Becomes true as soon as Record is the target state, before the transition completes, and
        /// stays true while leaving Record until the current state changes.
        /// </summary>
        public bool IsRecording
        {
            get { return State == RecordingTypeID.Record || PendingState == RecordingTypeID.Record; }
        }
        public bool CanRecord
        {
            get
            {
                // Recording needs a fully settled stop and a directed actor that resolves to a
                // directable. A null actor or a null directable disables it.
                if (!IsStatePending && IsStopped)
                {
                    IDirectable actor = GarvelixViewModel.Instance.DirectedActor.DirectedActor;

                    if (actor != null && actor.GetFudgedActualDirectable() != null)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public void Play()
        {
            if (CanPlay && ApiManager.IsInitialised)
            {
                ApiManager.Play();
            }
        }
        public bool IsPlaying
        {
            get { return State == RecordingTypeID.Play || PendingState == RecordingTypeID.Play; }
        }
        public bool CanPlay
        {
            // Same condition as CanToggleCuePoint, and also the stopped check that each jump
            // command's getter starts with.
            get { return !IsStatePending && IsStopped; }
        }

        public void Stop()
        {
            // The countdown is stopped as well, so stopping during the pre-record countdown
            // cancels it too.
            if (ApiManager.IsInitialised)
            {
                ApiManager.StopCountdown();
                ApiManager.Stop();
            }
        }
        /// <summary>
        /// Both states must be Stop. For example, current Stop with pending Play gives IsStopped
        /// false and IsPlaying true.
        /// </summary>
        public bool IsStopped
        {
            get { return State == RecordingTypeID.Stop && PendingState == RecordingTypeID.Stop; }
        }
        public bool CanStop
        {
            // Enabled whenever a transition is in flight or the transport is not fully stopped.
            get { return IsStatePending || !IsStopped; }
        }

        public TimeSpan MinTime { get { return TimeSpan.Zero; } }
        /// <summary>
        /// Twenty minutes is 1,200,000 ms, which fits the int casts used when times are sent to the
        /// API.
        /// </summary>
        public TimeSpan MaxTime { get { return TimeSpan.FromMinutes(20); } }

        public TimeSpan CurrentTime
        {
            get { return m_CurrentTime.Value; }
            // Clamps to MinTime..MaxTime, so -500 ms becomes zero and 25 minutes becomes 20.
            // Values from Api_OnTransportTimeChanged also pass through here. The IsInHandler check
            // decides whether the value is also sent to the API, and the cast drops fractions of a
            // millisecond.
            set
            {
                if (value < MinTime)
                {
                    value = MinTime;
                }
                else if (value > MaxTime)
                {
                    value = MaxTime;
                }

                if (!ApiManager.IsInHandler)
                {
                    ApiManager.SetCurrentTime((int)value.TotalMilliseconds);
                }
                m_CurrentTime.Value = value;
            }
        }
        public TimeSpan StartTime
        {
            get { return m_StartTime.Value; }
            // Same clamping and API forwarding as CurrentTime. The local value is stored after the
            // API call.
            set
            {
                if (value < MinTime)
                {
                    value = MinTime;
                }
                else if (value > MaxTime)
                {
                    value = MaxTime;
                }

                if (!ApiManager.IsInHandler)
                {
                    ApiManager.SetStartTime((int)value.TotalMilliseconds);
                }
                m_StartTime.Value = value;
            }
        }
        public TimeSpan EndTime
        {
            get { return m_EndTime.Value; }
            // Same clamping and API forwarding as CurrentTime. Assigning m_EndTime raises
            // EndTime_Changed, which refreshes the jump commands.
            set
            {
                if (value < MinTime)
                {
                    value = MinTime;
                }
                else if (value > MaxTime)
                {
                    value = MaxTime;
                }

                if (!ApiManager.IsInHandler)
                {
                    ApiManager.SetEndTime((int)value.TotalMilliseconds);
                }
                m_EndTime.Value = value;
            }
        }

        public void AddCuePoint(TimeSpan time)
        {
            if (ApiManager.IsInitialised)
            {
                // The time is truncated to whole milliseconds before it is sent.
                ApiManager.CreateCuePoint((int)time.TotalMilliseconds, null);
            }
        }

        public void RemoveCuePoint(TimeSpan time)
        {
            if (ApiManager.IsInitialised)
            {
                // Exact TimeSpan equality: a cue point even one tick away is not found. Only the
                // first match is deleted.
                Block block = CuePoints.FirstOrDefault(c => c.StartTime == time);

                if (block != null)
                {
                    block.Delete();
                }
            }
        }

        public void ToggleCuePoint()
        {
            // CurrentTime is read once, so the lookup and the creation use the same value.
            TimeSpan time = CurrentTime;

            if (ApiManager.IsInitialised)
            {
                Block block = CuePoints.FirstOrDefault(c => c.StartTime == time);

                if (block != null)
                {
                    block.Delete();
                }
                else
                {
                    ApiManager.CreateCuePoint((int)time.TotalMilliseconds, null);
                }
            }
        }

        public void JumpToStart()
        {
            if (ApiManager.IsInitialised)
            {
                int current = (int)CurrentTime.TotalMilliseconds;
                int start = (int)StartTime.TotalMilliseconds;
                int minTime = (int)MinTime.TotalMilliseconds;

                // Jumps in two stages. With start at 5000 ms: from 8000 ms it goes to 5000, from
                // 5000 it goes to zero, and from zero it goes back to 5000. The local CurrentTime
                // is not changed here.
                if (current > start || current <= minTime)
                {
                    ApiManager.SetCurrentTime(start);
                }
                else
                {
                    ApiManager.SetCurrentTime(minTime);
                }
            }
        }

        public void JumpToPrevious()
        {
            if (ApiManager.IsInitialised)
            {
                // Takes the largest candidate strictly before the current time. With cue points at
                // 2000 and 6000 ms, start at 1000 and end at 9000, a current time of 6000 gives
                // 2000. With no candidate, FirstOrDefault yields 0, a case CanJumpToPrevious
                // disables.
                double time = GetJumpList().Where(x => x < CurrentTime.TotalMilliseconds).OrderByDescending(x => x).FirstOrDefault();

                ApiManager.SetCurrentTime((int)time);
            }
        }

        public void JumpToNext()
        {
            if (ApiManager.IsInitialised)
            {
                // Takes the smallest candidate strictly after the current time. In the example
                // above, 6000 gives 9000. With no candidate, the result is 0, a case CanJumpToNext
                // disables.
                double time = GetJumpList().Where(x => x > CurrentTime.TotalMilliseconds).OrderBy(x => x).FirstOrDefault();

                ApiManager.SetCurrentTime((int)time);
            }
        }

        private IEnumerable<double> GetJumpList()
        {
            // Cue point times plus start and end, in milliseconds. Duplicates do no harm because
            // the values are only compared and ordered.
            List<double> list = CuePoints.Select(x => x.StartTime.TotalMilliseconds).ToList();

            list.Add(StartTime.TotalMilliseconds);
            list.Add(EndTime.TotalMilliseconds);

            return list;
        }

        public void JumpToEnd()
        {
            if (ApiManager.IsInitialised)
            {
                int current = (int)CurrentTime.TotalMilliseconds;
                int end = (int)EndTime.TotalMilliseconds;
                int maxTime = (int)MaxTime.TotalMilliseconds;

                // Mirrors JumpToStart. With end at 9000 ms: from 3000 it goes to 9000, from 9000
                // it goes to MaxTime (1,200,000), and from MaxTime it goes back to 9000.
                if (current < end || current >= maxTime)
                {
                    ApiManager.SetCurrentTime(end);
                }
                else
                {
                    ApiManager.SetCurrentTime(maxTime);
                }
            }
        }

        public IEnumerable<Block> CuePoints
        {
            get
            {
                // This iterator is lazy. The cue track is looked up again on each enumeration, and
                // there are no blocks when the track is null.
                Track track = GarvelixViewModel.Instance.Tracks.CuePointTrack;

                if (track != null)
                {
                    foreach (Block block in track.Blocks)
                    {
                        yield return block;
                    }
                }
            }
        }

        public bool HasCuePoint
        {
            // Compares ticks exactly, which gives the same result as the TimeSpan equality used by
            // ToggleCuePoint.
            get { return CuePoints.Any(x => x.StartTime.Ticks == CurrentTime.Ticks); }
        }

        public bool HasCuePoints
        {
            get { return CuePoints.Any(); }
        }

        public bool CanToggleCuePoint
        {
            get { return !IsStatePending && IsStopped; }
        }

        public bool CanJumpToStart
        {
            get
            {
                if (!IsStatePending && IsStopped)
                {
                    int current = (int)CurrentTime.TotalMilliseconds;
                    int start = (int)StartTime.TotalMilliseconds;
                    int minTime = (int)MinTime.TotalMilliseconds;

                    // False only when the current time and the start are both at zero, because
                    // then either branch of JumpToStart would land on zero again.
                    return (current > minTime || start != minTime);
                }

                return false;
            }
        }

        public bool CanJumpToPrevious
        {
            get
            {
                if (!IsStatePending && IsStopped)
                {
                    // Matches the filter in JumpToPrevious, so the command is disabled exactly
                    // when that method would fall back to 0.
                    return GetJumpList().Any(x => x < CurrentTime.TotalMilliseconds);
                }

                return false;
            }
        }

        public bool CanJumpToNext
        {
            get
            {
                if (!IsStatePending && IsStopped)
                {
                    return GetJumpList().Any(x => x > CurrentTime.TotalMilliseconds);
                }

                return false;
            }
        }

        public bool CanJumpToEnd
        {
            get
            {
                if (!IsStatePending && IsStopped)
                {
                    int current = (int)CurrentTime.TotalMilliseconds;
                    int end = (int)EndTime.TotalMilliseconds;
                    int maxTime = (int)MaxTime.TotalMilliseconds;

                    // False only when the current time and the end are both at MaxTime, where
                    // JumpToEnd would not move.
                    return (current < maxTime || end != maxTime);
                }

                return false;
            }
        }

        public DelegateCommand ToggleRecordCommand { get; private set; }
        public DelegateCommand TogglePlayCommand { get; private set; }

        public DelegateCommand RecordCommand { get; private set; }
        public DelegateCommand PlayCommand { get; private set; }
        public DelegateCommand StopCommand { get; private set; }
        public DelegateCommand ToggleCuePointCommand { get; private set; }

        public DelegateCommand JumpToStartCommand { get; private set; }
        public DelegateCommand JumpToPreviousCommand { get; private set; }
        public DelegateCommand JumpToNextCommand { get; private set; }
        public DelegateCommand JumpToEndCommand { get; private set; }

        public ICommand ShowEditStartEndTimeDialogCommand { get; private set; }
        public ICommand ShowEditCurrentTimeDialogCommand { get; private set; }
        public ICommand ShowEditCuePointDialogCommand { get; private set; }

        /// <summary>
        /// Jump availability depends on times and cue points, so time and cue changes re-evaluate
        /// only these four commands and leave the transport commands alone.
        /// </summary>
        private void RefreshJumpCommands()
        {
            JumpToStartCommand.RaiseCanExecuteChanged();
            JumpToPreviousCommand.RaiseCanExecuteChanged();
            JumpToNextCommand.RaiseCanExecuteChanged();
            JumpToEndCommand.RaiseCanExecuteChanged();
        }

        private void RefreshCommands()
        {
            // The transport commands depend on State, PendingState and the directed actor, so they
            // are re-evaluated on every state change.
            ToggleRecordCommand.RaiseCanExecuteChanged();
            TogglePlayCommand.RaiseCanExecuteChanged();
            ToggleCuePointCommand.RaiseCanExecuteChanged();

            RecordCommand.RaiseCanExecuteChanged();
            PlayCommand.RaiseCanExecuteChanged();
            StopCommand.RaiseCanExecuteChanged();

            RefreshJumpCommands();
            CommandExtensions.Refresh(null);
        }

        private bool CanShowEditStartEndTimeDialog
        {
            get { return IsStopped; }
        }

        private void ShowEditStartEndTimeDialog()
        {
            GarvelixViewModel.Instance.DialogStates.EditStartEndTime.ShowDialog(true);
        }

        private bool CanShowEditCurrentTimeDialog
        {
            get { return IsStopped; }
        }

        private void ShowEditCurrentTimeDialog()
        {
            GarvelixViewModel.Instance.DialogStates.EditCurrentTime.ShowDialog(true);
        }

        private bool CanShowEditCuePointDialog(Block block)
        {
            // The cue point dialog command takes the block as its parameter and is enabled only
            // when one is given.
            return block != null;
        }

        private void ShowEditCuePointDialog(Block block)
        {
            if (block != null)
            {
                block.ShowEditDialog();
            }
        }

        #region Event handlers

        private void CurrentTime_Changed(object sender, ChangedEventArgs<TimeSpan> e)
        {
            // While playing or recording, the time changes constantly and the jump commands are
            // disabled anyway. In that case the refresh is skipped, and the commands are
            // re-evaluated by the RefreshCommands call in Api_OnTransportStateChanged.
            if (!IsPlaying && !IsRecording)
            {
                RefreshCommands();
            }

            CurrentTimeChanged(this, e);
        }

        private void StartTime_Changed(object sender, ChangedEventArgs<TimeSpan> e)
        {
            RefreshJumpCommands();

            StartTimeChanged(this, e);
        }

        private void EndTime_Changed(object sender, ChangedEventArgs<TimeSpan> e)
        {
            RefreshJumpCommands();

            EndTimeChanged(this, e);
        }

        private void Api_OnTransportStateChanged(RecordingTypeID currentStateID, RecordingTypeID targetStateID)
        {
            // The old state is captured before anything is overwritten, so StateChanged can report
            // both values.
            RecordingTypeID oldState = State;

            // PendingState raises no notification of its own, so it is assigned before the
            // notifying members. Any property reads their changes trigger then see the new target.
            // For example, current Stop with target Record gives IsStatePending true, IsRecording
            // true, CanRecord false and CanStop true.
            PendingState = targetStateID;
            IsStatePending = (currentStateID != targetStateID);
            State = currentStateID;

            // Reports the current state, not the target. The target stays readable through
            // PendingState.
            StateChanged(this, new ChangedEventArgs<RecordingTypeID>(currentStateID, oldState));

            RefreshCommands();
        }

        private void Api_OnTransportTimeChanged(int currentTime)
        {
            // API times arrive as int milliseconds. They go through the property setter, so they
            // are clamped and notify like any other change.
            CurrentTime = TimeSpan.FromMilliseconds(currentTime);
        }

        private void Api_OnTransportStartTimeChanged(int start)
        {
            StartTime = TimeSpan.FromMilliseconds(start);
        }

        private void Api_OnTransportEndTimeChanged(int end)
        {
            EndTime = TimeSpan.FromMilliseconds(end);
        }

        private void ApiManager_OnCountdownTick(int seconds)
        {
            int oldCountDown = m_CountDown;
            m_CountDown = seconds;
            CountDownTick(this, new ChangedEventArgs<int>(seconds, oldCountDown));
        }

        private void ApiManager_OnBlockTimeChanged(string blockID, int time, int duration, int desiredDuration)
        {
            // Time changes to a block matter here only if the block belongs to the cue track,
            // which BlockChanged checks.
            BlockChanged(blockID);
        }

        private void ApiManager_OnBlockSpawned(string trackID, string blockID)
        {
            BlockChanged(blockID);
        }

        private void ApiManager_OnBlockDeleted(string blockID)
        {
            // Unlike BlockChanged, there is no membership check here, so deleting any block, cue
            // point or not, refreshes the jump commands and raises CuePointsChanged.
            RefreshJumpCommands();

            CuePointsChanged(this, EventArgs.Empty);
        }

        private void BlockChanged(string blockID)
        {
            // Matches by ID against the current blocks of the cue track. IDs from other tracks, or
            // any ID when there is no cue track, cause no refresh.
            bool affected = CuePoints.Any(b => b.ID == blockID);

            if (affected)
            {
                RefreshJumpCommands();

                CuePointsChanged(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
