/*
 * Holds the timeline dialog's code-behind, which only builds its XAML content, and a template
 * selector that chooses a template per item: blocks owned by a sound track get the sound template,
 * and everything else gets the block template.
 */
namespace Garvelix.UI.View.Dialogs.Timeline
{
    using System.Windows.Controls;

    using Garvelix.UI.ViewModel.Actors.Tracks;

    public partial class TimelineDialog
    {
        public TimelineDialog()
        {
            this.InitializeComponent();
        }
    }

    public class BlockTemplateSelector : DataTemplateSelector
    {
        public System.Windows.DataTemplate SoundTemplate { get; set; }

        public System.Windows.DataTemplate BlockTemplate { get; set; }

        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            Block block = item as Block;
            if (block != null)
            {
                // An owner that is null or not a SoundTrack falls through to the block template,
                // as do items that are not blocks.
                SoundTrack track = block.Owner as SoundTrack;

                if (track != null)
                {
                    return this.SoundTemplate;
                }

                return this.BlockTemplate;
            }
            else
            {
                return this.BlockTemplate;
            }
        }
    }
}
