using System;

using Garvelix.UI.Library;
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Media;

namespace Garvelix.UI.ViewModel.State
{
    /// <summary>
    /// Video Capture data model
    /// </summary>
    public class VideoCapture : BaseNotify
    {
        #region Events
        /// <summary>
        /// Triggered when the capture state has changed
        /// </summary>
        public event EventHandler IsCapturingChanged = delegate { };

        /// <summary>
        /// Triggered when the texture ID has changed
        /// </summary>
        public event EventHandler TextureIDChanged = delegate { };

        /// <summary>
        /// Triggered when video making state has changed
        /// </summary>
        public event EventHandler IsMakingVideoChanged = delegate { };

        /// <summary>
        /// Triggered when the video making progress has changed
        /// </summary>
        public event EventHandler ProgressChanged = delegate { };

        /// <summary>
        /// Triggered when the video has been made
        /// </summary>
        public event EventHandler<EventArgs<bool>> MakeVideoCompleted = delegate { };
        #endregion Events

        #region Members
        /// <summary>
        /// Whether video capturing mode is active
        /// </summary>
        private NotifyMember<bool> m_IsCapturing;

        /// <summary>
        /// The texture ID for the capture image
        /// </summary>
        private NotifyMember<string> m_TextureID;

        /// <summary>
        /// Whether a video is being made
        /// </summary>
        private NotifyMember<bool> m_IsMakingVideo;

        /// <summary>
        /// The time video making was started
        /// </summary>
        private DateTime? m_TimeStarted;
        /// <summary>
        /// The time video making was stopped
        /// </summary>
        private DateTime? m_TimeStopped;
        /// <summary>
        /// The progress
        /// </summary>
        private NotifyMember<int> m_Progress;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public VideoCapture()
        {
            m_IsCapturing = new NotifyMember<bool>(this, "IsCapturing", false);
            m_TextureID = new NotifyMember<string>(this, "TextureID", null);
            m_IsMakingVideo = new NotifyMember<bool>(this, "IsMakingVideo", false);
            // Progress also raises change notices for TimeTaken and TimeRemaining, since both are
            // computed and have no store of their own.
            m_Progress = new NotifyMember<int>(this, "Progress", 0, "TimeTaken", "TimeRemaining");

            m_IsCapturing.Changed += new EventHandler<ChangedEventArgs<bool>>(IsCapturing_Changed);
            m_TextureID.Changed += new EventHandler<ChangedEventArgs<string>>(TextureID_Changed);
            m_IsMakingVideo.Changed += new EventHandler<ChangedEventArgs<bool>>(IsMakingVideo_Changed);

            m_Progress.Changed += new EventHandler<ChangedEventArgs<int>>(Progress_Changed);

            // connect to Services
            ApiManager.OnVideoCaptureChanged += ApiManager_OnVideoCaptureChanged;
            ApiManager.OnTransportStateChanged += Api_OnTransportStateChanged;
            ApiManager.OnTransportTimeChanged += Api_OnTransportTimeChanged;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Gets or sets whether video capturing mode is active
        /// </summary>
        public bool IsCapturing
        {
            get { return m_IsCapturing.Value; }
            set { m_IsCapturing.Value = value; }
        }

        /// <summary>
        /// The texture ID for the capture image
        /// </summary>
        public string TextureID
        {
            get { return m_TextureID.Value; }
            // ForceUpdate is used so the change logic runs even when the same ID is set again, and
            // TextureID_Changed then reloads the texture.
            set { m_TextureID.ForceUpdate(value); }
        }

        /// <summary>
        /// Whether a video is being made
        /// </summary>
        public bool IsMakingVideo
        {
            get { return m_IsMakingVideo.Value; }
            set { m_IsMakingVideo.Value = value; }
        }

        /// <summary>
        /// Gets the time taken makign the video
        /// </summary>
        public TimeSpan? TimeTaken
        {
            get
            {
                if (IsMakingVideo && m_TimeStarted.HasValue)
                {
                    // The time is measured only while making a video. After a stop it returns null
                    // even though a stop time is recorded.
                    return DateTime.Now - m_TimeStarted.Value;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the estimated remaining time for making the video
        /// </summary>
        public TimeSpan? TimeRemaining
        {
            get
            {
                if (IsMakingVideo)
                {
                    var timeTaken = TimeTaken;
                    if (timeTaken != null)
                    {
                        double msTaken, progress, msTotal, msRemain;

                        msTaken = timeTaken.Value.TotalMilliseconds;
                        progress = this.Progress;
                        // No estimate is given in the first 5 seconds or at 0% progress, which
                        // avoids dividing by zero and wildly noisy early figures.
                        if (msTaken > 5000 && progress > 0)
                        {
                            // This assumes a steady rate. If 20000 ms gives 25%, the total is
                            // 80000 ms and 60000 ms remain.
                            msTotal = msTaken / progress * 100;
                            msRemain = msTotal - msTaken;
                            return TimeSpan.FromMilliseconds(msRemain);
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Video making progress
        /// </summary>
        public int Progress
        {
            get { return m_Progress.Value; }
            set { m_Progress.Value = value; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Called when video making state changed in the Api
        /// </summary>
        /// <param name="isCapturing">Whether video capturing is enabled</param>
        /// <param name="textureID">The texture ID</param>
        void ApiManager_OnVideoCaptureChanged(bool isCapturing, string textureID)
        {
            IsCapturing = isCapturing;
            TextureID = textureID;
        }

        /// <summary>
        /// Called when the transport state has changed
        /// </summary>
        /// <param name="currentState">The previous state</param>
        /// <param name="targetState">The current i.e. new state</param>
        void Api_OnTransportStateChanged(RecordingTypeID currentState, RecordingTypeID targetState)
        {
            // Video making begins when currentState is Video. The parameter naming is inverted
            // here, so currentState acts as the new state.
            if (currentState == RecordingTypeID.Video)
            {
                m_TimeStarted = DateTime.Now;
                m_TimeStopped = null;
                Progress = 0;
                IsMakingVideo = true;
            }
            else
            {
                // Leaving any state other than Video ends a render only if one was running, so
                // MakeVideoCompleted fires once for each render.
                if (IsMakingVideo == true)
                {
                    IsMakingVideo = false;
                    m_TimeStopped = DateTime.Now;

                    var currentTime = GarvelixViewModel.Instance.Transport.CurrentTime;
                    var endTime = GarvelixViewModel.Instance.Transport.EndTime;
                    // The render counts as completed only if the transport reached the end time.
                    // An earlier stop is reported as false.
                    var completed = (currentTime >= endTime);

                    MakeVideoCompleted(this, new EventArgs<bool>(completed));
                }
            }
        }

        /// <summary>
        /// Called when the transport time has changed
        /// </summary>
        /// <param name="currentTime"></param>
        void Api_OnTransportTimeChanged(int currentTime)
        {
            if (IsMakingVideo)
            {
                int startTime, endTime;
                double progress;

                startTime = (int)GarvelixViewModel.Instance.Transport.StartTime.TotalMilliseconds;
                endTime = (int)GarvelixViewModel.Instance.Transport.EndTime.TotalMilliseconds;


                // Progress is the fraction of the start to end range, as a whole percent,
                // truncated. A start of 0, an end of 10000 and a current time of 2500 gives 25. If
                // start equals end, the division by zero gives infinity or NaN, and the int cast
                // then gives an undefined value.
                progress = (double)(currentTime - startTime) / (double)(endTime - startTime);
                Progress = (int)(progress * 100);
            }
        }

        /// <summary>
        /// Triggered when the capture state has changed
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event args</param>
        void IsCapturing_Changed(object sender, EventArgs e)
        {
            IsCapturingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Triggered when the texture ID has changed
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event args</param>
        void TextureID_Changed(object sender, EventArgs e)
        {
            string textureID = TextureID;
            if (textureID != null)
            {
                // The texture is requested before subscribers are notified, so they find it
                // already loaded. A null ID means there is nothing to load.
                TextureManager.GetTexture(textureID, true);
            }
            TextureIDChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Triggered when video making state has changed
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event args</param>
        void IsMakingVideo_Changed(object sender, EventArgs e)
        {
            IsMakingVideoChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Triggered the the progress has changed
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event args</param>
        void Progress_Changed(object sender, ChangedEventArgs<int> e)
        {
            ProgressChanged(this, EventArgs.Empty);
        }
        #endregion Methods

    }
}
