/*
 * Main application window that adds taskbar progress and status reporting to the shared
 * main-window base. Callers set a progress percentage or an error state, which is stored in fields
 * and then pushed together to the window's taskbar item. A non-None error state overrides the
 * stored progress until the state is set back to None, and the status overlay images are looked up
 * from resources on the first sync.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shell;

namespace Garvelix.UI.View
{
    public partial class GarvelixWindow : WindowPanes.MainWindow
    {
        #region Constructor

        /// <summary>
        /// Runs once, before the first instance is built; it points the default style key metadata
        /// of the MainWindow type at MainWindow itself, so the themed style keyed by that type is
        /// the one applied.
        /// </summary>
        static GarvelixWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowPanes.MainWindow), new FrameworkPropertyMetadata(typeof(WindowPanes.MainWindow)));
        }

        public GarvelixWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Null when the single main window is not a GarvelixWindow.
        /// </summary>
        public static new GarvelixWindow Instance
        {
            get { return WindowPanes.MainWindow.Instance as GarvelixWindow; }
        }

        public override Controls.UE3Host UE3Host { get { return m_UE3Host; } }
        #endregion

        #region Methods

        public void SetErrorState(ErrorState state)
        {
            m_ErrorState = state;
            SyncTaskbarItemInfo();
        }

        public void StartProgress()
        {
            SetProgress(-1);
        }

        /// <summary>
        /// Values from 0 to 100 inclusive show a determinate bar scaled to 0..1, so 25 becomes
        /// 0.25. Anything else, including the -1 sent by StartProgress and NaN (which fails both
        /// comparisons), switches to an indeterminate bar with value 0.
        /// </summary>
        public void SetProgress(double percentage)
        {
            if (percentage >= 0 && percentage <= 100)
            {
                m_ProgressState = TaskbarItemProgressState.Normal;
                m_ProgressValue = (percentage / 100);
            }
            else
            {
                m_ProgressState = TaskbarItemProgressState.Indeterminate;
                m_ProgressValue = 0;
            }
            SyncTaskbarItemInfo();
        }

        public void PauseProgress()
        {
            m_ProgressState = TaskbarItemProgressState.Paused;
            SyncTaskbarItemInfo();
        }

        public void StopProgress()
        {
            m_ProgressState = TaskbarItemProgressState.None;
            SyncTaskbarItemInfo();
        }

        #endregion

        #region Private methods

        private void SyncTaskbarItemInfo()
        {
            // The images are looked up on the first sync and then cached; FindResource throws if a
            // key is missing, so all three keys must be resolvable from this window.
            if (m_OKImage == null || m_WarningImage == null || m_ErrorImage == null)
            {
                m_OKImage = (DrawingImage)FindResource("OKImage");
                m_WarningImage = (DrawingImage)FindResource("WarningImage");
                m_ErrorImage = (DrawingImage)FindResource("ErrorImage");
            }

            switch (m_ErrorState)
            {
                // Only None shows the stored progress. OK, Warning and Error each force a full bar
                // with a fixed state and overlay but leave m_ProgressState and m_ProgressValue
                // untouched, so the stored progress reappears once the state returns to None.
                case ErrorState.None:
                    m_TaskBarItemInfo.Overlay = null;
                    m_TaskBarItemInfo.ProgressState = m_ProgressState;
                    m_TaskBarItemInfo.ProgressValue = m_ProgressValue;
                    break;
                case ErrorState.OK:
                    m_TaskBarItemInfo.Overlay = m_OKImage;
                    m_TaskBarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                    m_TaskBarItemInfo.ProgressValue = 1;
                    break;
                case ErrorState.Warning:
                    m_TaskBarItemInfo.Overlay = m_WarningImage;
                    m_TaskBarItemInfo.ProgressState = TaskbarItemProgressState.Paused;
                    m_TaskBarItemInfo.ProgressValue = 1;
                    break;
                case ErrorState.Error:
                    m_TaskBarItemInfo.Overlay = m_ErrorImage;
                    m_TaskBarItemInfo.ProgressState = TaskbarItemProgressState.Error;
                    m_TaskBarItemInfo.ProgressValue = 1;
                    break;

            }
        }

        #endregion

        private ErrorState m_ErrorState;
        private TaskbarItemProgressState m_ProgressState;
        private double m_ProgressValue;
        private DrawingImage m_OKImage;
        private DrawingImage m_WarningImage;
        private DrawingImage m_ErrorImage;

        public enum ErrorState
        {
            None,
            OK,
            Warning,
            Error
        }
    }
}
