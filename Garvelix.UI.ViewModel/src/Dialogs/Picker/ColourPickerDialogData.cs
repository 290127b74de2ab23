/*
 * Backs a colour-picker dialog built around one Colour object. The Colour setter and the swatch
 * command copy Rgb into that existing instance rather than replacing it. Because the same instance
 * stays in place, the PropertyChanged handler attached in OnDialogShown stays on the object being
 * edited, and each change raises Picked with the current colour. OnDialogClosed detaches the
 * handler and clears ColourClickCommand. Palette is read from the view model's scene state.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs.Picker
{
    [DebuggerDisplay("Colour = {Colour}")]
    public class ColourPickerDialogData : BaseDialogData
    {
        private NotifyMember<Colour> m_Colour = null;
        private NotifyMember<Colour> m_OldColour = null;

        public ColourPickerDialogData()
        {
            m_Colour = new NotifyMember<Colour>(this, "Colour", new Colour(System.Windows.Media.Colors.Black));
            m_OldColour = new NotifyMember<Colour>(this, "OldColour", new Colour(System.Windows.Media.Colors.Black));

            // Create a command to handle the event from a colour swatch when clicked
            ColourClickCommand = new DelegateCommand<Colour>(delegate(Colour parameter) {
                // If we have a parameter (i.e. colour) which was clicked then store it
                if (parameter != null)
                    Colour.Rgb = parameter.Rgb;

            });
        }

        public Colour OldColour
        {
            get { return m_OldColour.Value; }
            set { m_OldColour.Value = value; }
        }

        public Colour Colour
        {
            get { return m_Colour.Value; }
            // Copies only Rgb into the existing object so its PropertyChanged subscriber stays
            // attached; for example, setting red leaves the same instance in place, now holding
            // red's Rgb.
            set { m_Colour.Value.Rgb = value.Rgb; }
        }

        public ObservableCollection<Colour> Palette
        {
            get { return GetVM().SceneState.ScenePalette; }
        }

        public DelegateCommand<Colour> ColourClickCommand { get; private set; }

        #region Events
        public event EventHandler<EventArgs<Colour>> Picked = delegate { };
        private void Colour_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Picked(this, new EventArgs<Colour>(this.Colour));
        }
        #endregion Events

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateColourPickerDialog(this);
        }

        protected override void OnDialogShown()
        {
            base.OnDialogShown();

            // Attached on show rather than on create and removed on close, so Picked is raised
            // only while the dialog is shown.
            m_Colour.Value.PropertyChanged += Colour_PropertyChanged;
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();

            m_Colour.Value.PropertyChanged -= Colour_PropertyChanged;
            ColourClickCommand = null;
        }

    }
}
