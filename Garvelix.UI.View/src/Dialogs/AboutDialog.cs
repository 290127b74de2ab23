/*
 * A dialog that shows a version string and three page flags, all as dependency properties so the
 * markup can bind to them. The page buttons switch which flag is true, starting on credits, and
 * the close button closes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs
{
    public partial class AboutDialog : BaseDialog
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// The default comes from Engine.Version, read once when this static field is initialised,
        /// so every dialog shows that same value unless VersionString is set on it.
        /// </summary>
        public static readonly DependencyProperty VersionStringProperty = DependencyProperty.Register("VersionString", typeof(string), typeof(AboutDialog), new PropertyMetadata(Engine.Version));

        public string VersionString
        {
            get { return (string)GetValue(VersionStringProperty); }
            set { SetValue(VersionStringProperty, value); }
        }

        /// <summary>
        /// Only IsCredits starts true. Each page handler below sets all three flags at once, so
        /// after any click only one stays true; setting a flag directly from outside does not clear
        /// the other two.
        /// </summary>
        public static readonly DependencyProperty IsCreditsProperty = DependencyProperty.Register("IsCredits", typeof(bool), typeof(AboutDialog), new PropertyMetadata(true));

        public bool IsCredits
        {
            get { return (bool)GetValue(IsCreditsProperty); }
            set { SetValue(IsCreditsProperty, value); }
        }

        public static readonly DependencyProperty IsLegalProperty = DependencyProperty.Register("IsLegal", typeof(bool), typeof(AboutDialog), new PropertyMetadata(false));

        public bool IsLegal
        {
            get { return (bool)GetValue(IsLegalProperty); }
            set { SetValue(IsLegalProperty, value); }
        }

        public static readonly DependencyProperty IsSysInfoProperty = DependencyProperty.Register("IsSysInfo", typeof(bool), typeof(AboutDialog), new PropertyMetadata(false));

        public bool IsSysInfo
        {
            get { return (bool)GetValue(IsSysInfoProperty); }
            set { SetValue(IsSysInfoProperty, value); }
        }

        #endregion

        #region Event handlers

        private void CreditsButton_Click(object sender, RoutedEventArgs e)
        {
            IsCredits = true;
            IsLegal = false;
            IsSysInfo = false;
        }

        private void LegalButton_Click(object sender, RoutedEventArgs e)
        {
            IsCredits = false;
            IsLegal = true;
            IsSysInfo = false;
        }

        private void SysInfoButton_Click(object sender, RoutedEventArgs e)
        {
            IsCredits = false;
            IsLegal = false;
            IsSysInfo = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
