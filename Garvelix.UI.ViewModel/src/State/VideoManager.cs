namespace Garvelix.UI.ViewModel.State
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Garvelix.Services.Api;
    using Garvelix.UI.Library;
    using Garvelix.UI.Library.Commands;

    /// <summary>
    /// Manages the video state.
    /// </summary>
    public class VideoManager : BaseNotify
    {
        /// <summary>
        /// The initialised format ID.
        /// </summary>
        private int? m_InitialFormatID;

        /// <summary>
        /// The initialised codec GUID.
        /// </summary>
        private uint? m_InitialCodecGuid;

        /// <summary>
        /// The current video format.
        /// </summary>
        private NotifyMember<VideoFormatItem> m_VideoFormat;

        /// <summary>
        /// The current video codec.
        /// </summary>
        private NotifyMember<VideoCodecItem> m_VideoCodec;

        /// <summary>
        /// Initialises a new instance of the <see cref="VideoManager"/> class.
        /// </summary>
        public VideoManager()
        {
            this.VideoFormats = new ObservableCollection<VideoFormatItem>();
            // The list of compatible codecs depends on the selected format, so a format change
            // also raises a notice for CompatibleVideoCodecs.
            this.m_VideoFormat = new NotifyMember<VideoFormatItem>(this, "VideoFormat", null, new[] { "CompatibleVideoCodecs" });
            this.VideoCodecs = new ObservableCollection<VideoCodecItem>();
            this.CompatibleVideoCodecs = new FilteredObservableCollection<VideoCodecItem>(this.VideoCodecs, this.CompatibleVideoCodecs_Filter);
            this.m_VideoCodec = new NotifyMember<VideoCodecItem>(this, "VideoCodec", null, new string[0]);
            this.m_IsWatermarked = new NotifyMember<bool>(this, "IsWatermarked", false, new string[0]);
            this.ConfigureCodecCommand = new DelegateCommand<VideoCodecItem>(this.ConfigureCodec, this.CanConfigureCodec);

            this.m_VideoFormat.Changed += this.VideoFormat_Changed;
            this.m_VideoCodec.Changed += this.VideoCodec_Changed;
            this.m_IsWatermarked.Changed += this.IsWatermarked_Changed;

            ApiManager.OnInitialise += this.ApiManager_OnInitialise;
            ApiManager.OnLicenceChanged += this.ApiManager_OnLicenceChanged;
            ApiManager.OnVideoFormatChanged += this.ApiManager_OnVideoFormatChanged;
        }

        /// <summary>
        /// Gets the video formats.
        /// </summary>
        public ObservableCollection<VideoFormatItem> VideoFormats
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the current video format.
        /// </summary>
        public VideoFormatItem VideoFormat
        {
            get
            {
                return this.m_VideoFormat.Value;
            }

            set
            {
                this.m_VideoFormat.Value = value;
            }
        }

        /// <summary>
        /// Gets the video codecs.
        /// </summary>
        public ObservableCollection<VideoCodecItem> VideoCodecs
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the compatible video codecs.
        /// </summary>
        public FilteredObservableCollection<VideoCodecItem> CompatibleVideoCodecs
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the current selected video codec.
        /// </summary>
        public VideoCodecItem VideoCodec
        {
            get
            {
                return this.m_VideoCodec.Value;
            }

            set
            {
                this.m_VideoCodec.Value = value;
            }
        }

        /// <summary>
        /// A value indicating whether the selected video format is a
        /// watermarked premium format.
        /// </summary>
        private NotifyMember<bool> m_IsWatermarked;

        /// <summary>
        /// Gets or sets a value indicating whether the selected video format is a
        /// watermarked premium format.
        /// </summary>
        public bool IsWatermarked
        {
            get
            {
                return this.m_IsWatermarked.Value;
            }

            set
            {
                this.m_IsWatermarked.Value = value;
            }
        }

        /// <summary>
        /// Gets the configure codec command.
        /// </summary>
        public DelegateCommand<VideoCodecItem> ConfigureCodecCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Occurs when the video format is changed.
        /// </summary>
        public event EventHandler VideoFormatChanged = delegate { };

        /// <summary>
        /// A value indicating whether the <paramref name="codec"/> is configurable.
        /// </summary>
        /// <param name="codec">The codec.</param>
        /// <returns><c>True</c> if configurable, <c>false</c> otherwise</returns>
        private bool CanConfigureCodec(VideoCodecItem codec)
        {
            return codec != null && codec.IsConfigurable;
        }

        /// <summary>
        /// Configures the given <paramref name="codec"/>.
        /// </summary>
        /// <param name="codec">The codec.</param>
        private void ConfigureCodec(VideoCodecItem codec)
        {
            if (codec != null && ApiManager.IsInitialised)
            {
                ApiManager.ConfigureVideoCodec(codec.Guid);
            }
        }

        /// <summary>
        /// Handles the Changed event of the VideoFormat control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Garvelix.UI.Library.ChangedEventArgs&lt;VideoFormatItem&gt;"/> instance containing the event data.</param>
        private void VideoFormat_Changed(object sender, ChangedEventArgs<VideoFormatItem> e)
        {
            var format = this.VideoFormat;
            var codec = this.VideoCodec;

            if (ApiManager.IsInitialised && !ApiManager.IsInHandler && codec != null)
            {
                // This call, and the matching calls in the other two handlers, dereference both
                // the format and the codec. Nothing is sent while no codec is chosen, as when the
                // initial codec does not suit the initial format; choosing one sends both.
                ApiManager.SetVideoFormat(format.ID, codec.Guid, this.IsWatermarked);
            }

            // The codec list is refreshed only on a format change, because the filter depends on
            // the format alone.
            this.CompatibleVideoCodecs.Refresh();
            this.VideoFormatChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the Changed event of the VideoCodec control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Garvelix.UI.Library.ChangedEventArgs&lt;VideoCodecItem&gt;"/> instance containing the event data.</param>
        private void VideoCodec_Changed(object sender, ChangedEventArgs<VideoCodecItem> e)
        {
            var format = this.VideoFormat;
            var codec = this.VideoCodec;

            if (ApiManager.IsInitialised && !ApiManager.IsInHandler && codec != null)
            {
                ApiManager.SetVideoFormat(format.ID, codec.Guid, this.IsWatermarked);
            }

            this.VideoFormatChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Filters the compatible video codecs by the current video format.
        /// </summary>
        /// <param name="item">The codec to check.</param>
        /// <returns><c>True</c> if the codec is compatible with the current format, <c>false</c> otherwise.</returns>
        private bool CompatibleVideoCodecs_Filter(VideoCodecItem item)
        {
            // With no format selected, no codec passes the filter and the compatible list is
            // empty.
            if (this.VideoFormat != null && this.VideoFormat.Codecs.Contains(item))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles the Changed event of the IsWatermarked control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Garvelix.UI.Library.ChangedEventArgs&lt;System.Boolean&gt;"/> instance containing the event data.</param>
        private void IsWatermarked_Changed(object sender, ChangedEventArgs<bool> e)
        {
            var format = this.VideoFormat;
            var codec = this.VideoCodec;

            if (ApiManager.IsInitialised && !ApiManager.IsInHandler && codec != null)
            {
                ApiManager.SetVideoFormat(format.ID, codec.Guid, this.IsWatermarked);
            }

            this.VideoFormatChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles the OnInitialise event of the ApiManager control.
        /// </summary>
        private void ApiManager_OnInitialise()
        {
            this.ReadVideoCodecs();
            this.ReadVideoFormats();
        }

        /// <summary>
        /// Handles the OnLicenceChanged event of the ApiManager control.
        /// </summary>
        /// <param name="initial">A value indicating whether the licence is the initial licence set by the underlying application.</param>
        /// <param name="typeID">The licence type ID.</param>
        /// <param name="userName">The username the licence is issued for.</param>
        /// <param name="startDate">The start date of the licence. This parameter will be ignored for erpetual licences.</param>
        /// <param name="issuedDate">The date the licence was issued.</param>
        /// <param name="endDate">The end date of the licence (e.g. support and upgrades end date;see <paramref name="licenceType"/> parameter). This parameter will be ignored for perpetual licences.</param>
        /// <param name="licenceType">The licence type label; usually describes the available features of the licence.</param>
        /// <param name="comment">A comment associated with the licence.</param>
        private void ApiManager_OnLicenceChanged(bool initial, LicenceTypeID typeID, string userName, string startDate, string issuedDate, string endDate, string licenceType, string comment)
        {
            if (ApiManager.IsInitialised)
            {
                this.ReadVideoCodecs();
                this.ReadVideoFormats();
            }
        }

        /// <summary>
        /// Handles the OnVideoFormatChanged event of the ApiManager control.
        /// </summary>
        /// <param name="formatID">The video format ID.</param>
        /// <param name="codecGuid">The video codec GUID.</param>
        /// <param name="isWatermarked">Whether the format is a watermarked premium format.</param>
        private void ApiManager_OnVideoFormatChanged(int formatID, uint codecGuid, bool isWatermarked)
        {
            // The first notice from the API is only remembered, because the formats and codecs may
            // not be loaded yet. ReadVideoFormats applies it once they are.
            if (!this.m_InitialFormatID.HasValue)
            {
                this.m_InitialFormatID = formatID;
            }
            else
            {
                // This takes the same lock as ReadVideoFormats, so the format lookup does not run
                // while that method is clearing and refilling the list.
                lock (this.VideoFormats)
                {
                    this.VideoFormat = this.VideoFormats.FirstOrDefault(f => f.ID == formatID);
                }
            }

            if (!this.m_InitialCodecGuid.HasValue)
            {
                this.m_InitialCodecGuid = codecGuid;
            }
            else
            {
                // A GUID with no match gives a null codec.
                this.VideoCodec = this.VideoCodecs.FirstOrDefault(c => c.Guid == codecGuid);
            }

            this.IsWatermarked = isWatermarked;
        }

        /// <summary>
        /// Reads the video codecs.
        /// </summary>
        private void ReadVideoCodecs()
        {
            ApiManager.GetVideoCodecs((guid, label, isConfigurable) =>
            {
                // The list is cleared inside the callback, so a second read, for example after a
                // licence change, replaces the codecs rather than adding to them.
                this.VideoCodecs.Clear();

                for (int i = 0; i < guid.Length; i++)
                {
                    var codec = new VideoCodecItem
                    {
                        Guid = guid[i],
                        Label = guid[i] == 0 ? label[i] : string.Format("{0} ({1})", label[i], FromFourCC(guid[i])),
                        IsConfigurable = isConfigurable[i]
                    };

                    this.VideoCodecs.Add(codec);
                }
            });
        }

        /// <summary>
        /// Reads the video formats.
        /// </summary>
        private void ReadVideoFormats()
        {
            ApiManager.GetVideoFormats((id, label, width, height, isPremium, isWatermarkFreePremium) =>
            {
                lock (this.VideoFormats)
                {
                    this.VideoFormats.Clear();

                    for (int i = 0; i < label.Length; i++)
                    {
                        var format = new VideoFormatItem
                        {
                            ID = id[i],
                            Label = string.Format("{0} x {1}", width[i], height[i]),
                            Width = width[i],
                            Height = height[i],
                            Codecs = new ObservableCollection<VideoCodecItem>(),
                            IsPremium = isPremium[i],
                            IsWatermarkFreePremium = isWatermarkFreePremium[i],
                        };

                        this.VideoFormats.Add(format);

                        // ReadVideoCodecs must run before this method, because each format's codec
                        // list is built from the codecs already loaded. ApiManager_OnInitialise
                        // and ApiManager_OnLicenceChanged both keep that order.
                        foreach (var codec in this.VideoCodecs)
                        {
                            if (ApiManager.IsVideoCodecCompatible(codec.Guid, format.Width, format.Height))
                            {
                                format.Codecs.Add(codec);
                            }
                        }

                        // This compares the format's ID field with the remembered format ID. The
                        // format is matched by its ID, not by its position in the list.
                        if (format.ID == this.m_InitialFormatID)
                        {
                            this.VideoFormat = format;
                            // This uses m_InitialCodecGuid.Value, which assumes that the initial
                            // codec GUID has been recorded whenever the initial format ID matches.
                            this.VideoCodec = format.Codecs.FirstOrDefault(c => c.Guid == this.m_InitialCodecGuid.Value);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Returns a string representing the given FOURCC.
        /// </summary>
        /// <param name="fourCC">The FOURCC GUID.</param>
        /// <returns>Four-character representation.</returns>
        private static string FromFourCC(uint fourCC)
        {
            char[] chars = new char[4];

            // The lowest byte becomes the first character. For example, 0x64636261 gives "abcd".
            chars[0] = (char)(fourCC & 0xFF);
            chars[1] = (char)((fourCC >> 8) & 0xFF);
            chars[2] = (char)((fourCC >> 16) & 0xFF);
            chars[3] = (char)((fourCC >> 24) & 0xFF);

            return new string(chars);
        }

        /// <summary>
        /// Localises the specified text.
        /// </summary>
        /// <param name="text">The text to localise.</param>
        /// <returns>The localised text.</returns>
        private string Localise(string text)
        {
            if (ApiManager.IsInitialised)
            {
                return ApiManager.Localise("VideoManager", text, 4096);
            }

            return text;
        }

        public class VideoCodecItem
        {
            public string Label { get; set; }
            public uint Guid { get; set; }
            public bool IsConfigurable { get; set; }
        }

        public class VideoFormatItem
        {
            public int ID { get; set; }
            public string Label { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public ObservableCollection<VideoCodecItem> Codecs { get; set; }
            public bool IsPremium { get; set; }
            public bool IsWatermarkFreePremium { get; set; }
        }
    }
}
