using System;
using System.Collections.Generic;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using static Garvelix.UI.ViewModel.State.VideoManager;
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.View;
using Garvelix.UI.ViewModel.Choices;

namespace Garvelix.UI.ViewModel.Dialogs
{
    /// <summary>
    /// View-model for the Options dialog
    /// </summary>
    public class OptionsDialogData : BaseDialogData
    {
        #region Members
        /// <summary>
        /// Gets whether DirectX 11 is supported by the hardware
        /// </summary>
        private NotifyMember<bool> m_CanDirectX11;

        /// <summary>
        /// Gets or sets whether DirectX 11 is selected
        /// </summary>
        private NotifyMember<bool> m_IsDirectX11;
        /// <summary>
        /// The original value of IsDirectX11 before saving
        /// </summary>
        private bool m_OriginalIsDirectX11;

        /// <summary>
        /// Gets or sets the volume
        /// </summary>
        private NotifyMember<double> m_Volume;

        /// <summary>
        /// Gets or sets whether the mouse is inverted
        /// </summary>
        private NotifyMember<bool> m_IsMouseInverted;

        /// <summary>
        /// Gets or sets the selected language ID
        /// </summary>
        private NotifyMember<uint> m_LanguageID;
        /// <summary>
        /// The original value of LanguageID before saving
        /// </summary>
        private uint m_OriginalLanguageID;
        #endregion Members

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public OptionsDialogData()
        {
            m_CanDirectX11 = new NotifyMember<bool>(this, "CanDirectX11", false);
            m_IsDirectX11 = new NotifyMember<bool>(this, "IsDirectX11", false);
            m_Volume = new NotifyMember<double>(this, "Volume", 0.0);
            m_IsMouseInverted = new NotifyMember<bool>(this, "IsMouseInverted", false);
            m_LanguageID = new NotifyMember<uint>(this, "LanguageID", 0);

            this.ConfigureCodecCommand = GetVM().Video.ConfigureCodecCommand;

            this.OKCommand = new DelegateCommand(Close);

            // Loads the stored settings and records the language and DirectX values as they stood
            // on opening, so WriteOptions can tell whether a restart prompt is needed.
            ReadOptions();
        }
        #endregion Constructors
        
        #region Properties
        /// <summary>
        /// Gets the list of video formats
        /// </summary>
        public IEnumerable<VideoFormatItem> VideoFormats
        {
            get { return GetVM().Video.VideoFormats; }
        }

        /// <summary>
        /// Gets or sets the video format
        /// </summary>
        public VideoFormatItem VideoFormat
        {
            get { return GetVM().Video.VideoFormat; }
            set { GetVM().Video.VideoFormat = value; }
        }

        /// <summary>
        /// Gets the list of video codecs
        /// </summary>
        public IEnumerable<VideoCodecItem> VideoCodecs
        {
            get { return GetVM().Video.CompatibleVideoCodecs; }
        }

        /// <summary>
        /// Gets or sets the video codec
        /// </summary>
        public VideoCodecItem VideoCodec
        {
            get { return GetVM().Video.VideoCodec; }
            set { GetVM().Video.VideoCodec = value; }
        }

        /// <summary>
        /// Gets the list of chocies for the DirectX version
        /// </summary>
        public IEnumerable<BoolChoiceItem> DirectXChoices
        {
            get
            {
                // A new array is built on each read, so the labels are localised at that moment.
                // The bool value of each item is what binds to IsDirectX11.
                BoolChoiceItem[] choices = { new BoolChoiceItem(Localise("LABEL_DIRECTX_9"), false),
                                                    new BoolChoiceItem(Localise("LABEL_DIRECTX_11"), true) };
                return choices;
            }
        }

        /// <summary>
        /// Gets whether DirectX 11 is supported by the hardware
        /// </summary>
        public bool CanDirectX11
        {
            get { return m_CanDirectX11.Value; }
            set { m_CanDirectX11.Value = value; }
        }

        /// <summary>
        /// Gets or sets whether DirectX 11 is selected
        /// </summary>
        public bool IsDirectX11
        {
            get { return m_IsDirectX11.Value; }
            set { m_IsDirectX11.Value = value; }
        }

        /// <summary>
        /// Gets or sets the volume
        /// </summary>
        public double Volume
        {
            get { return m_Volume.Value; }
            set { m_Volume.Value = value; }
        }

        /// <summary>
        /// Gets or sets whether the mouse is inverted
        /// </summary>
        public bool IsMouseInverted
        {
            get { return m_IsMouseInverted.Value; }
            set { m_IsMouseInverted.Value = value; }
        }

        /// <summary>
        /// 中文版不支持语言切换
        /// </summary>
        public bool HasLanguageChoices
        {
            // The Chinese build reports language ID "CHN", and then no language choices are
            // offered, because that build does not support switching language.
            get { return LanguageID == ToLanguageID("CHN") ? false : true; }
        }

        /// <summary>
        /// Gets the list of chocies for the language version
        /// </summary>
        public IEnumerable<ChoiceItem<uint>> LanguageChoices
        {
            get
            {
                // Each choice value is the packed ID of its three-letter code, so it matches the
                // LanguageID the Api returns and SelectedValue bindings line up. English is stored
                // as "INT", not "ENG".
                ChoiceItem<uint>[] choices = { new ChoiceItem<uint>("[UIOptionsDialog]LABEL_ENGLISH", "/Resources/Dialogs/Options/English.png", ToLanguageID("INT"))
                                             , new ChoiceItem<uint>("[UIOptionsDialog]LABEL_GERMAN", "/Resources/Dialogs/Options/German.png", ToLanguageID("DEU"))
                                             , new ChoiceItem<uint>("[UIOptionsDialog]LABEL_FRENCH", "/Resources/Dialogs/Options/French.png", ToLanguageID("FRA"))
                                             , new ChoiceItem<uint>("[UIOptionsDialog]LABEL_ITALIAN", "/Resources/Dialogs/Options/Italian.png", ToLanguageID("ITA"))
                                             , new ChoiceItem<uint>("[UIOptionsDialog]LABEL_PORTUGUESE", "/Resources/Dialogs/Options/Portuguese.png", ToLanguageID("POR"))
                                             , new ChoiceItem<uint>("[UIOptionsDialog]LABEL_SPANISH", "/Resources/Dialogs/Options/Spanish.png", ToLanguageID("ESN")) };
                return choices;
            }
        }

        /// <summary>
        /// Gets or sets the selected language ID
        /// </summary>
        public uint LanguageID
        {
            get { return m_LanguageID.Value; }
            set { m_LanguageID.Value = value; }
        }

        /// <summary>
        /// Gets the ConfigureCodec command
        /// </summary>
        public ICommand ConfigureCodecCommand { get; private set; }

        /// <summary>
        /// Gets the OK command
        /// </summary>
        public ICommand OKCommand { get; private set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Closes the dialog
        /// </summary>  
        private void Close()
        {
            // Options are written before the dialog closes, so any restart prompt appears over the
            // closing Options dialog and reflects the saved values.
            WriteOptions();
            CloseDialog();
        }

        /// <summary>
        /// Reads the user's settings and updates the model
        /// </summary>
        private void ReadOptions()
        {
            bool canDirectX11, isDirectX11, isMouseInverted;
            float volume;
            uint languageID;
            ApiManager.GetOptions(out canDirectX11, out isDirectX11, out volume, out isMouseInverted, out languageID);

            CanDirectX11 = canDirectX11;
            IsDirectX11 = isDirectX11;
            // The Api keeps volume in the range 0 to 1 and the dialog shows it as a percentage, so
            // a stored 0.75 becomes 75. WriteOptions divides by 100 to reverse this.
            Volume = volume * 100;
            IsMouseInverted = isMouseInverted;
            LanguageID = languageID;

            // These originals are taken from the Api values, not the properties, and they never
            // change while the dialog is open, so any number of edits are compared only against
            // the opening state.
            m_OriginalLanguageID = languageID;
            m_OriginalIsDirectX11 = isDirectX11;
        }

        /// <summary>
        /// Writes the user's settings
        /// </summary>
        private void WriteOptions()
        {
            // All options are saved every time OK is pressed, even if nothing changed. Only the
            // language and DirectX values trigger the restart notice.
            ApiManager.SetOptions(IsDirectX11, (float)(Volume / 100), IsMouseInverted, LanguageID);

            bool directXChanged = (m_OriginalIsDirectX11 != IsDirectX11);
            bool languageChanged = (m_OriginalLanguageID != LanguageID);
            if (languageChanged || directXChanged)
            {
                ConfirmationDialogData data = new ConfirmationDialogData()
                {
                    Title = Localise("TITLE_RESTART"),
                    Commands = new ICommand[]{ new ButtonCommand()
                                { Label = Localise("BUTTON_OK"), IsDefault = true, IsCancel = true } }
                };

                // Each restart message is chosen by which settings changed. Exactly one of the
                // three branches is taken because the enclosing check guarantees at least one
                // change.
                if (languageChanged && (directXChanged == true))
                {
                    data.Text = new string[] { Localise("LABEL_RESTART_MULTIPLE") };
                }
                else if (directXChanged)
                {
                    data.Text = new string[] { Localise("LABEL_RESTART_DIRECTX") };
                }
                else if (languageChanged)
                {
                    data.Text = new string[] { Localise("LABEL_RESTART_LANGUAGE") };
                }

                data.ShowDialog(true);
            }
        }

        /// <summary>
        /// Called when the video format has changed
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event args</param>
        void Video_VideoFormatChanged(object sender, EventArgs e)
        {
            // The list of compatible codecs and the selected codec depend on the format, so both
            // bindings are refreshed together.
            NotifyChanged("VideoFormat", "VideoCodec");
        }

        /// <summary>
        /// Converts a 3-character language ID to an integer
        /// </summary>
        /// <param name="strLanguageID">The string language ID</param>
        /// <returns>The integer language ID</returns>
        private static uint ToLanguageID(string strLanguageID)
        {
            // Packs three characters into the low 24 bits, one byte each, first character highest.
            // "INT" becomes ('I'<<16)|('N'<<8)|'T'. The string must have at least three
            // characters, and only the low byte of each character survives.
            uint languageID = ((uint)strLanguageID[0] << 16)
                            | ((uint)strLanguageID[1] << 8)
                            | ((uint)strLanguageID[2]);
            return languageID;
        }

        /// <summary>
        /// Converts a language ID to a 3-character ID
        /// </summary>
        /// <param name="languageID">The integer language ID</param>
        /// <returns>The string language ID</returns>
        private static string FromLanguageID(uint languageID)
        {
            // This is the inverse of ToLanguageID. It keeps bits 16 to 23, 8 to 15 and 0 to 7 as
            // three characters.
            char[] chars = {(char)((languageID >> 16) & 0xff),
                            (char)((languageID >> 8) & 0xff),
                            (char)((languageID & 0xff))};

            return new string(chars);
        }

        /// <summary>
        /// Prepend the key name
        /// </summary>
        /// <param name="text">The text</param>
        /// <returns>The updated text</returns>
        private string Localise(string text)
        {
            // Keys are given the "[UIOptionsDialog]" section prefix, which is the same form the
            // language choice labels use literally.
            return "[UIOptionsDialog]" + text;
        }

        /// <summary>
        /// Creates an IDialog
        /// </summary>
        /// <returns>The dialog</returns>
        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateOptionsDialog(this);
        }

        /// <summary>
        /// Specialised by classes to provide notification of a created dialog
        /// </summary>
        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();
            // The handler is subscribed only while the dialog exists and is removed on close.
            // Removing it with a new delegate works because delegate equality compares the target
            // and the method.
            GetVM().Video.VideoFormatChanged += new EventHandler(Video_VideoFormatChanged);
        }

        /// <summary>
        /// Specialised by classes to provide notification of a closed dialog
        /// </summary>
        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();
            GetVM().Video.VideoFormatChanged -= new EventHandler(Video_VideoFormatChanged);
        }
        #endregion Methods

    }
}
