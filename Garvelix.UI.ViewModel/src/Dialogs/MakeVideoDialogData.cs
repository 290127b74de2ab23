/*
 * Backs the make-video dialog. It mirrors the shared transport's start, end and current time as a
 * preview, and exposes the video format, codec and rendering options held by the main view model.
 * Entering video mode shows the dialog and puts the engine into make-video setup; leaving that
 * mode hides the dialog and undoes the setup. A render goes through a chain of steps: Start checks
 * payment and the range, OnStart2 asks for a file name through a save dialog, and OnStart3 submits
 * the render to the engine. Progress, completion and transport changes arrive as events that are
 * subscribed when the dialog is created and removed when it closes. Most of those handlers end in
 * Sync, which re-reads the busy flag, progress and timing values.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Windows.Input;
using System.ComponentModel;
using System.Diagnostics;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.View;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Dialogs.File;
using static Garvelix.UI.ViewModel.State.VideoManager;
using Garvelix.UI.ViewModel.Choices;

namespace Garvelix.UI.ViewModel.Dialogs
{
    [DebuggerDisplay("FileName = {FileName}, TextureID={TextureID}")]
    public class MakeVideoDialogData : BaseDialogData, IDataErrorInfo
    {
        private NotifyMember<String> m_TextureID;
        private NotifyMember<String> m_FileName;
        private NotifyMember<Boolean> m_IsZeroLength;
        private NotifyMember<Boolean> m_IsPlaying;
        private NotifyMember<TimeSpan> m_PreviewCurrentTime;
        private NotifyMember<Boolean> m_IsMakingVideo;
        private NotifyMember<Int32> m_Progress;
        private NotifyMember<TimeSpan?> m_TimeTaken;
        private NotifyMember<TimeSpan?> m_TimeRemaining;
        private NotifyMember<Boolean> m_IsPremiumFormat;
        /// <summary>
        /// Set once StartMakeVideo has been called and before the capture reports IsMakingVideo.
        /// Sync ORs it into IsMakingVideo, so the dialog counts as busy and Close stays disabled
        /// during that gap. The IsMakingVideoChanged handler clears it.
        /// </summary>
        private Boolean m_StartSubmitted = false;
        private NotifyMember<Boolean> m_IsCompositeRenderingSupported;
        private NotifyMember<Boolean> m_IsTargaSequence;
        private NotifyMember<Boolean> m_HasDepthPass;
        private NotifyMember<Boolean> m_IsAntiAliased;
        /// <summary>
        /// Guards EnterMakeVideo and LeaveMakeVideo so that the engine setup and the posed
        /// registration happen once per entry. EnterMakeVideo is reached both from the mode change
        /// and from OnDialogCreated.
        /// </summary>
        private Boolean m_IsEngineInMakeVideo = false;

        public MakeVideoDialogData()
        {
            Boolean isAntiAliased, isCompositeRenderingSupported, hasDepthPass;
            // The rendering options start from the engine's current settings, so the check boxes
            // open showing what the engine already uses.
            ApiManager.GetRenderingOptions(out isAntiAliased, out isCompositeRenderingSupported, out hasDepthPass);

            m_TextureID = new NotifyMember<String>(this, "TextureID");
            m_FileName = new NotifyMember<String>(this, "FileName");
            m_IsZeroLength = new NotifyMember<Boolean>(this, "IsZeroLength", false);
            m_IsPlaying = new NotifyMember<Boolean>(this, "IsPlaying");
            // Preview time is relative to the start of the range. For example, a CurrentTime of 12
            // s with a StartTime of 10 s gives 2 s.
            m_PreviewCurrentTime = new NotifyMember<TimeSpan>(this, "PreviewCurrentTime", CurrentTime - StartTime);
            m_IsMakingVideo = new NotifyMember<Boolean>(this, "IsMakingVideo", false);
            m_Progress = new NotifyMember<Int32>(this, "Progress", 0);
            m_TimeTaken = new NotifyMember<TimeSpan?>(this, "TimeTaken");
            m_TimeRemaining = new NotifyMember<TimeSpan?>(this, "TimeRemaining");
            m_IsPremiumFormat = new NotifyMember<Boolean>(this, "IsPremiumFormat", false, "IsPaymentRequired");
            m_IsTargaSequence = new NotifyMember<Boolean>(this, "IsTargaSequence");
            m_IsAntiAliased = new NotifyMember<Boolean>(this, "IsAntiAliased", isAntiAliased);

            m_IsCompositeRenderingSupported = new NotifyMember<Boolean>(this, "IsCompositeRenderingSupported", isCompositeRenderingSupported);
            m_HasDepthPass = new NotifyMember<Boolean>(this, "HasDepthPass", hasDepthPass);

            // These handlers are attached only after every member has been built, so the values
            // just read from the engine cannot trigger them and be sent straight back.
            m_IsTargaSequence.Changed += IsTargaSequence_Changed;
            m_IsAntiAliased.Changed += IsAntiAliased_Changed;
            m_HasDepthPass.Changed += HasDepthPass_Changed;

            ConfigureCodecCommand = GetVM().Video.ConfigureCodecCommand;
            TogglePreviewCommand = new DelegateCommand(TogglePreview);
            RewindPreviewCommand = new DelegateCommand(RewindPreview, CanRewindPreview);
            StartCommand = new DelegateCommand(Start, () => CanStart);
            AbortCommand = new DelegateCommand(Abort);
            CloseCommand = new DelegateCommand(Close, () => CanClose);

            // The watermark can only be removed with the PlayPlus licence. Without it, a stored
            // request to remove the watermark is reset here, which sets the video back to
            // watermarked.
            if (!IsPlayPlus && RemoveWatermark)
            {
                RemoveWatermark = false;
            }

            // RewindPreviewCommand must already exist at this point, because Sync raises its
            // CanExecuteChanged.
            Sync();
        }

        public String TextureID
        {
            get { return m_TextureID.Value; }
            private set { m_TextureID.ForceUpdate(value); }
        }

        public String FileName
        {
            get { return m_FileName.Value; }
            set { m_FileName.Value = value; }
        }

        public Boolean IsZeroLength
        {
            get { return m_IsZeroLength.Value; }
            private set { m_IsZeroLength.Value = value; }
        }

        public Boolean IsMakingVideo
        {
            get { return m_IsMakingVideo.Value; }
            set { m_IsMakingVideo.Value = value; }
        }

        public Int32 Progress
        {
            get { return m_Progress.Value; }
            private set { m_Progress.Value = value; }
        }

        public TimeSpan? TimeTaken
        {
            get { return m_TimeTaken.Value; }
            private set { m_TimeTaken.Value = value; }
        }

        public TimeSpan? TimeRemaining
        {
            get { return m_TimeRemaining.Value; }
            private set { m_TimeRemaining.Value = value; }
        }


        public Boolean IsPremiumFormat
        {
            get { return m_IsPremiumFormat.Value; }
            private set { m_IsPremiumFormat.Value = value; }
        }

        public Boolean IsPaymentRequired
        {
            // Reads the flag that Start writes to the main view model. It is not state held by
            // this dialog.
            get { return GetVM().IsPaymentRequired; }
        }

        /// <summary>
        /// StartTime and EndTime read and write the shared transport directly, so edits made here
        /// move the main timeline's range. Those edits come back through the transport's
        /// StartTimeChanged and EndTimeChanged handlers.
        /// </summary>
        public TimeSpan StartTime
        {
            get { return GetVM().Transport.StartTime; }
            set { GetVM().Transport.StartTime = value; }
        }

        public TimeSpan EndTime
        {
            get { return GetVM().Transport.EndTime; }
            set { GetVM().Transport.EndTime = value; }
        }

        public TimeSpan CurrentTime
        {
            get { return GetVM().Transport.CurrentTime; }
        }

        public Boolean IsStopped
        {
            get { return GetVM().Transport.IsStopped; }
        }

        public Boolean IsPlaying
        {
            get { return m_IsPlaying.Value; }
            // Rewind depends on the playing state, so the command's availability is refreshed
            // whenever that state changes.
            set { m_IsPlaying.Value = value; RewindPreviewCommand.RaiseCanExecuteChanged(); }
        }

        /// <summary>
        /// This is the length of the selected range. It is negative when EndTime comes before
        /// StartTime.
        /// </summary>
        public TimeSpan PreviewDuration
        {
            get { return EndTime - StartTime; }
        }

        public TimeSpan PreviewCurrentTime
        {
            get { return m_PreviewCurrentTime.Value; }
            // Setting the relative preview time seeks the transport to the matching absolute time.
            // For example, 3 s with a StartTime of 10 s moves the transport to 13 s.
            set { m_PreviewCurrentTime.Value = value; GetVM().Transport.CurrentTime = value + StartTime;  RewindPreviewCommand.RaiseCanExecuteChanged(); }
        }

        /// <summary>
        /// Seeks to the given number of seconds after StartTime, but only while the transport is
        /// stopped. During playback the call has no effect.
        /// </summary>
        private void SetPreviewTime(Double seconds)
        {
            if (GetVM().Transport.IsStopped)
            {
                GetVM().Transport.CurrentTime = (TimeSpan.FromSeconds(seconds)) + StartTime;
            }
        }

        private Boolean CanRewindPreview()
        {
            // Rewind is offered only while the transport is stopped and not already at the start
            // of the range.
            return (GetVM().Transport.IsStopped && CurrentTime != StartTime);
        }

        private void RewindPreview()
        {
            if (GetVM().Transport.IsStopped)
            {
                SetPreviewTime(0.0);
            }
        }

        /// <summary>
        /// Stops playback if it is running; otherwise, if the transport is stopped, it starts
        /// playback. When the current time lies outside [StartTime, EndTime), it first jumps back
        /// to StartTime. For example, a current time equal to EndTime restarts playback from the
        /// start of the range.
        /// </summary>
        private void TogglePreview()
        {
            if (GetVM().Transport.IsPlaying)
            {
                GetVM().Transport.Stop();
            }
            else if (GetVM().Transport.IsStopped)
            {
                if (CurrentTime < StartTime || CurrentTime >= EndTime)
                {
                    SetPreviewTime(0.0);
                }

                GetVM().Transport.Play();
            }
        }

        public IEnumerable<VideoFormatItem> VideoFormats
        {
            get { return GetVM().Video.VideoFormats;  }
        }

        public VideoFormatItem VideoFormat
        {
            get { return (GetVM().Video.VideoFormat); }
            set { GetVM().Video.VideoFormat = value; }
        }

        public IEnumerable<VideoCodecItem> VideoCodecs
        {
            get { return (GetVM().Video.CompatibleVideoCodecs); }
        }

        public VideoCodecItem VideoCodec
        {
            get { return (GetVM().Video.VideoCodec); }
            set { GetVM().Video.VideoCodec = value;  }
        }

        public Boolean RemoveWatermark
        {
            // The dialog works in terms of removing the watermark, while the video state stores
            // whether the output is watermarked, so both the getter and the setter invert the
            // value.
            get { return (!GetVM().Video.IsWatermarked); }
            set { GetVM().Video.IsWatermarked = (!value); }
        }

        public IEnumerable<BoolChoiceItem> IsTargaSequenceOptions
        {
            get
            {
                // A new array is built on each read. The two choices map the output-type selector
                // onto IsTargaSequence: false means a video file and true means a TGA image
                // sequence.
                BoolChoiceItem[] items = {
                                           new BoolChoiceItem("[UIMakeVideoDialog]OPTION_VIDEO", false),
                                           new BoolChoiceItem("[UIMakeVideoDialog]OPTION_TGA_SEQUENCE", true)
                                       };

                return items;
            }
        }

        public Boolean IsTargaSequence
            { get { return m_IsTargaSequence.Value; } set { m_IsTargaSequence.Value = value; } }

        public Boolean IsAntiAliased
            { get { return m_IsAntiAliased.Value; } set { m_IsAntiAliased.Value = value; } }

        public Boolean IsCompositeRenderingSupported
            { get { return  m_IsCompositeRenderingSupported.Value; } set { m_IsCompositeRenderingSupported.Value = value; } }

        public Boolean HasDepthPass
            { get { return m_HasDepthPass.Value; } set { m_HasDepthPass.Value = value; } }


        public Boolean IsPlayPlus
        {
            get { return (GetVM().Licence.IsPlayPlus); }
        }

        public DelegateCommand<VideoCodecItem> ConfigureCodecCommand { get; private set; }

        public ICommand TogglePreviewCommand { get; private set; }

        public DelegateCommand RewindPreviewCommand { get; private set; }

        public ICommand StartCommand { get; private set; }

        public ICommand AbortCommand { get; private set; }

        public ICommand CloseCommand { get; private set; }

        public String Error { get; private set; }

        /// <summary>
        /// Per-property validation for IDataErrorInfo. StartTime and EndTime are flagged when the
        /// range is empty or inverted; for example, a start and an end of 10 s each marks both
        /// fields. Any other property, or a valid range, returns an empty string, which means no
        /// error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "StartTime" && StartTime >= EndTime)
                {
                    return ApiManager.Localise("UIMakeVideoDialog", "LABEL_START_INVALID", 4096);
                }

                if (columnName == "EndTime" && EndTime <= StartTime)
                {
                    return ApiManager.Localise("UIMakeVideoDialog", "LABEL_END_INVALID", 4096);
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Start stays enabled at all times. Payment and range problems are reported by dialogs
        /// shown from Start itself.
        /// </summary>
        private Boolean CanStart
        {
            get { return true; }
        }


        /// <summary>
        /// Does nothing while a render is running. Otherwise it decides whether payment is needed,
        /// then checks the range, and goes on to OnStart2 only when both checks pass.
        /// </summary>
        private void Start()
        {
            if (!IsMakingVideo)
            {
                // A premium format must be paid for before it is rendered, and only the engine
                // knows whether it has been.
                VideoFormatItem format = GetVM().Video.VideoFormat;
                GetVM().IsPaymentRequired = ((format != null) && format.IsPremium && !ApiManager.IsRenderPurchased());

                // The range is compared in whole milliseconds, so a range shorter than one
                // millisecond can count as zero length. For example, start 1.0004 s and end 1.0008
                // s both truncate to 1000.
                Int32 startMS = (Int32) StartTime.TotalMilliseconds;
                Int32 endMS = (Int32) EndTime.TotalMilliseconds;

                // Payment is checked before length, so an unpaid premium format reports the
                // payment problem even when the range is also empty.
                if (IsPaymentRequired)
                {
                    ShowRequiresPaymentError();
                }
                else if (startMS >= endMS)
                {
                    ShowZeroLengthError();
                }
                else OnStart2();
            }
        }

        /// <summary>
        /// Asks where to save the output. The default name, extension and first filter depend on
        /// whether a TGA sequence or an AVI video is being made. The chosen path is passed to
        /// OnStart3 through the save command.
        /// </summary>
        private void OnStart2()
        {
            SaveFileDialogData saveFile = new SaveFileDialogData()
                                          {
                                              DefaultFileName = (IsTargaSequence ? "Garvelix.tga" : "Garvelix.avi"),
                                              DefaultExtension = (IsTargaSequence ? "tga" : "avi"),
                                              Filters = new FileDialogData.FileFilter[]
                                                        {
                                                            FileDialogData.GetLocalisedFilter("UIMakeVideoDialog", (IsTargaSequence ? "FILEFILTER_TARGA" : "FILEFILTER_VIDEO"), (IsTargaSequence ? "*.tga" : "*.avi")),
                                                            FileDialogData.GetLocalisedFilter("UIMakeVideoDialog", "FILEFILTER_ALL", "*.*"),
                                                        },
                                              SaveCommand = new DelegateCommand<String>(OnStart3)
                                          };

            saveFile.ShowDialog();
        }

        /// <summary>
        /// Stores the chosen name and submits the render. FileName is overwritten even when the
        /// name is blank or the API is not initialised, but in those cases nothing is submitted.
        /// </summary>
        private void OnStart3(String fileName)
        {
			FileName = fileName;

			if (!String.IsNullOrWhiteSpace(FileName) && ApiManager.IsInitialised)
            {
                // Marked before the engine call, so any Sync that runs before the capture reports
                // IsMakingVideo already treats the dialog as busy.
                m_StartSubmitted = true;
                ApiManager.StartMakeVideo(FileName);
            }
        }

        /// <summary>
        /// Asks for confirmation first. Only the Abort button runs OnConfirmAbort; Cancel just
        /// closes the confirmation dialog.
        /// </summary>
        private void Abort()
        {
            ConfirmationDialogData dialog = new ConfirmationDialogData()
                                            {
                                                Title = "[UIMakeVideoDialog]TITLE_CONFIRM_ABORT",
                                                Text = new String[] { "[UIMakeVideoDialog]LABEL_CONFIRM_ABORT" },
                                                Commands = new ICommand[]
                                                           {
                                                               new ButtonCommand
                                                               {
                                                                   // Cancel is both the default and the cancel button,
                                                                   // so pressing Enter or Escape keeps the render going.
                                                                   Label = "[UIMakeVideoDialog]BUTTON_ABORT",
                                                                   Command = new DelegateCommand(OnConfirmAbort)
                                                               },

                                                               new ButtonCommand { Label = "[UIMakeVideoDialog]BUTTON_CANCEL", IsDefault = true, IsCancel = true }
                                                           }
                                            };
            dialog.ShowDialog(true);
        }

        private void OnConfirmAbort()
        {
            if (ApiManager.IsInitialised)
            {
                ApiManager.AbortMakeVideo();
            }
        }

        /// <summary>
        /// Tells the user that the selected range is empty. The only button simply closes the
        /// message.
        /// </summary>
        private void ShowZeroLengthError()
        {
            ConfirmationDialogData dialog = new ConfirmationDialogData()
                                            {
                                                Title = "[UIMakeVideoDialog]TITLE",
                                                Text = new String[] { "[UIMakeVideoDialog]LABEL_ZERO_LENGTH" },
                                                Commands = new ICommand[]
                                                           {
                                                               new ButtonCommand { Label = "[UIMakeVideoDialog]BUTTON_CANCEL", IsDefault = true, IsCancel = true }
                                                           }
                                            };
            dialog.ShowDialog(true);
        }

        /// <summary>
        /// Shown when Start finds a premium format that has not been paid for. The single close
        /// button acts as both the default and the cancel button.
        /// </summary>
        private void ShowRequiresPaymentError()
        {
            ConfirmationDialogData dialog = new ConfirmationDialogData()
                                            {
                                                Title = "[UIRequiresPaymentDialog]TITLE",
                                                Text = new String[] { "[UIRequiresPaymentDialog]LABEL_TEXT" },
                                                Commands = new ICommand[]
                                                           {
                                                               new ButtonCommand { Label = "[UIRequiresPaymentDialog]BUTTON_CLOSE", IsDefault = true, IsCancel = true }
                                                           }
                                            };
            dialog.ShowDialog(true);
        }

        /// <summary>
        /// Close is disabled while a render is running or has been submitted, because IsMakingVideo
        /// includes m_StartSubmitted.
        /// </summary>
        private Boolean CanClose
        {
            get { return (!IsMakingVideo); }
        }


        /// <summary>
        /// When called in video mode, the mode is reset before the dialog is closed. The oldMode
        /// branch of OnUIModeChanged handles leaving that mode.
        /// </summary>
        private void Close()
        {
            if (GetVM().Mode.Mode == UIModes.Video)
            {
                // Switch back to edit mode (which will close the dialog when the editor opens).
                GetVM().Mode.Mode = UIModes.None;
            }

            CloseDialog();
        }

        /// <summary>
        /// Re-reads the progress-related state. IsZeroLength uses the same start &gt;= end rule as
        /// Start, but compares full TimeSpans without truncating to milliseconds.
        /// </summary>
        private void Sync()
        {
            IsMakingVideo = (GetVM().VideoCapture.IsMakingVideo || m_StartSubmitted);
            IsZeroLength = GetVM().Transport.StartTime >= GetVM().Transport.EndTime;

            Progress = GetVM().VideoCapture.Progress;
            TimeTaken = GetVM().VideoCapture.TimeTaken;
            TimeRemaining = GetVM().VideoCapture.TimeRemaining;

            RewindPreviewCommand.RaiseCanExecuteChanged();
        }

        private void VideoCapture_TextureIDChanged(object sender, EventArgs e)
        {
            TextureID = GetVM().VideoCapture.TextureID;
        }

        /// <summary>
        /// The capture's own flag has now changed, so the submitted marker is dropped before Sync.
        /// The shared progress indicator in the dialog service is then started or stopped to match.
        /// </summary>
        private void VideoCapture_IsMakingVideoChanged(object sender, EventArgs e)
        {
            m_StartSubmitted = false;
            Sync();

            if (IsMakingVideo)
                GetVM().Dialogs.StartProgress();
            else
                GetVM().Dialogs.StopProgress();
        }

        /// <summary>
        /// Progress is forwarded to the dialog service only while a render is running.
        /// </summary>
        private void VideoCapture_ProgressChanged(object sender, EventArgs e)
        {
            Sync();

            if (IsMakingVideo)
                GetVM().Dialogs.SetProgress(Progress);
        }

        /// <summary>
        /// e.Value tells whether the render succeeded. On success the file name is published to the
        /// main view model and a result dialog is shown; on failure the stored file name is
        /// cleared.
        /// </summary>
        private void VideoCapture_MakeVideoCompleted(object sender, EventArgs<Boolean> e)
        {
            if (e.Value)
            {
                GetVM().VideoFileName = FileName;

                List<ICommand> commands = new List<ICommand>();

                // OK is both the default and the cancel button, so Enter or Escape dismisses the
                // result.
                commands.Add(new ButtonCommand { Label = "[UIMakeVideoDialog]BUTTON_OK", IsDefault = true, IsCancel = true });

                // A TGA sequence gets only OK. A video file also gets the video joiner, and it
                // gets upload only when that command can currently execute.
                if (!IsTargaSequence)
                {
                    commands.Add(new ButtonCommand { Label = "[UIMakeVideoDialog]BUTTON_VIDEOJOINER", Command = GlobalCommands.LaunchVideoJoiner });

                    if (GlobalCommands.ShowUploadVideoDialog.CanExecute(null))
                    {
                        commands.Add(new ButtonCommand { Label = "[UIMakeVideoDialog]BUTTON_UPLOAD", Command = GlobalCommands.ShowUploadVideoDialog });
                    }
                }

                ConfirmationDialogData dialog = new ConfirmationDialogData()
                {
                    Title = "[UIMakeVideoDialog]TITLE_SUCCESS",
                    Text = new String[] { "[UIMakeVideoDialog]LABEL_SUCCESS" },
                    Commands = commands
                };
                dialog.ShowDialog(true);
            }
            else
            {
                GetVM().VideoFileName = null;
            }
        }


        private void Transport_StateChanged(object sender, EventArgs e)
        {
            // Playback counts as preview playback only while the dialog is visible, so playback
            // that happens elsewhere does not show as playing here.
            IsPlaying = (IsVisible && GetVM().Transport.IsPlaying);
            NotifyChanged(() => IsStopped);

            Sync();
        }

        private void Transport_StartTimeChanged(object sender, EventArgs e)
        {
            // Either end of the range affects the validation of both fields and the duration, so
            // all three are re-notified. The EndTime handler does the same.
            NotifyChanged("StartTime", "EndTime", "PreviewDuration");
            Sync();
        }

        private void Transport_EndTimeChanged(object sender, EventArgs e)
        {
            NotifyChanged("StartTime", "EndTime", "PreviewDuration");
            Sync();
        }

        private void Transport_CurrentTimeChanged(object sender, EventArgs e)
        {
            // Keeps the relative preview time in step with the transport and stops playback once
            // it reaches the end of the range. For example, with StartTime 10 s and EndTime 20 s,
            // reaching 20 s stops the transport.
            PreviewCurrentTime = GetVM().Transport.CurrentTime - StartTime;

            if (IsPlaying && CurrentTime >= EndTime)
            {
                GetVM().Transport.Stop();
            }

            Sync();
        }

        /// <summary>
        /// On a format change, the premium flag is refreshed and the codec command's availability
        /// is re-evaluated. Watermark removal is also recomputed: without PlayPlus the video is
        /// forced back to watermarked, and with PlayPlus the current setting is kept.
        /// </summary>
        private void Video_VideoFormatChanged(object sender, EventArgs e)
        {
            VideoFormatItem format = GetVM().Video.VideoFormat;

            IsPremiumFormat = ((format != null) ? format.IsPremium : false);
            RemoveWatermark = (IsPlayPlus && (!GetVM().Video.IsWatermarked));

            ConfigureCodecCommand.RaiseCanExecuteChanged();

            NotifyChanged(() => VideoFormat);
            NotifyChanged(() => VideoCodec);
            NotifyChanged(() => RemoveWatermark);
        }

        /// <summary>
        /// Each of the three option handlers sends the anti-aliasing and depth-pass settings to the
        /// engine, but only while the API reports that it is safe to respond.
        /// </summary>
        private void IsTargaSequence_Changed(object sender, ChangedEventArgs<Boolean> e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetRenderingOptions(IsAntiAliased, HasDepthPass);
            }
        }

        private void HasDepthPass_Changed(object sender, ChangedEventArgs<Boolean> e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetRenderingOptions(IsAntiAliased, HasDepthPass);
            }
        }

        private void IsAntiAliased_Changed(object sender, ChangedEventArgs<Boolean> e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetRenderingOptions(IsAntiAliased, HasDepthPass);
            }
        }

        /// <summary>
        /// Entering video mode shows the dialog and then puts the engine into make-video. Leaving
        /// video mode hides the dialog first and then restores the engine. Changes between other
        /// modes are ignored.
        /// </summary>
        protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
        {
            // We always listen for a mode change so that we can open the dialog at the appropriate time.
            if (newMode == UIModes.Video)
            {
                ShowDialog(true);
                EnterMakeVideo();
            }
            else if (oldMode == UIModes.Video)
            {
                HideDialog();
                LeaveMakeVideo();
            }
        }

        /// <summary>
        /// Records the preview time, switches the engine into make-video setup and registers this
        /// dialog with the scene state as posed. A current time outside [StartTime, EndTime) is
        /// moved back to StartTime. Because SetPreviewTime only seeks while stopped, a playing
        /// transport is left where it is.
        /// </summary>
        private void EnterMakeVideo()
        {
            if (!m_IsEngineInMakeVideo)
            {
                m_IsEngineInMakeVideo = true;

                PreviewCurrentTime = GetVM().Transport.CurrentTime - StartTime;

                ApiManager.SetupMakeVideo(true);
                GetVM().SceneState.RegisterIsPosed(this);

                if (CurrentTime < StartTime || CurrentTime >= EndTime)
                {
                    SetPreviewTime(0.0);
                }
            }
        }

        /// <summary>
        /// Undoes EnterMakeVideo: playback is stopped before the dialog is unregistered and the
        /// engine leaves make-video. It does nothing if make-video was not entered.
        /// </summary>
        private void LeaveMakeVideo()
        {
            if (m_IsEngineInMakeVideo)
            {
                m_IsEngineInMakeVideo = false;

                GetVM().Transport.Stop();
                GetVM().SceneState.UnregisterIsPosed(this);

                ApiManager.SetupMakeVideo(false);
            }
        }

        protected override IDialog CreateDialog()
        {
            return (GetVM().Dialogs.CreateMakeVideoDialog(this));
        }

        /// <summary>
        /// Every event subscribed here is removed in OnDialogClosed, so these handlers run only
        /// while the dialog exists.
        /// </summary>
        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();

            GetVM().VideoCapture.TextureIDChanged += VideoCapture_TextureIDChanged;
            GetVM().VideoCapture.IsMakingVideoChanged += VideoCapture_IsMakingVideoChanged;
            GetVM().VideoCapture.ProgressChanged += VideoCapture_ProgressChanged;
            GetVM().VideoCapture.MakeVideoCompleted += VideoCapture_MakeVideoCompleted;
            GetVM().Transport.StateChanged += Transport_StateChanged;
            GetVM().Transport.StartTimeChanged += Transport_StartTimeChanged;
            GetVM().Transport.EndTimeChanged += Transport_EndTimeChanged;
            GetVM().Transport.CurrentTimeChanged += Transport_CurrentTimeChanged;
            GetVM().Video.VideoFormatChanged += Video_VideoFormatChanged;

            // To handle the case where the dialog is open when the mode is set.
            EnterMakeVideo();
        }

        /// <summary>
        /// Engine capture runs while the dialog is visible: it is started here and stopped in
        /// OnDialogHidden. IsPlaying is recomputed now because it depends on IsVisible.
        /// </summary>
        protected override void OnDialogShown()
        {
            base.OnDialogShown();

            ApiManager.StartVideoCapture();

            IsPlaying = (IsVisible && GetVM().Transport.IsPlaying);
            NotifyChanged(() => IsPlaying, () => IsStopped);
        }

        protected override void OnDialogHidden()
        {
            base.OnDialogHidden();

            ApiManager.StopVideoCapture();
        }

        /// <summary>
        /// Removes exactly the subscriptions made in OnDialogCreated, one for one.
        /// </summary>
        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();

            GetVM().VideoCapture.TextureIDChanged -= VideoCapture_TextureIDChanged;
            GetVM().VideoCapture.IsMakingVideoChanged -= VideoCapture_IsMakingVideoChanged;
            GetVM().VideoCapture.ProgressChanged -= VideoCapture_ProgressChanged;
            GetVM().VideoCapture.MakeVideoCompleted -= VideoCapture_MakeVideoCompleted;
            GetVM().Transport.StateChanged -= Transport_StateChanged;
            GetVM().Transport.StartTimeChanged -= Transport_StartTimeChanged;
            GetVM().Transport.EndTimeChanged -= Transport_EndTimeChanged;
            GetVM().Transport.CurrentTimeChanged -= Transport_CurrentTimeChanged;
            GetVM().Video.VideoFormatChanged -= Video_VideoFormatChanged;
        }
    }
}
