/*
 * Picks a data template per item: a Block whose TypeID is Speech gets SpeechTemplate, and every
 * other item, including null and non-Block objects, gets BlockTemplate. Either result is null if
 * its property was never set.
 */
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.ViewModel.Actors.Tracks;

namespace Garvelix.UI.View.Dialogs.Timeline
{
    public class BlockNonDurationalTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BlockTemplate { get; set; }
        public DataTemplate SpeechTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var block = item as Block;
            if (block != null)
            {
                if (block.TypeID == Services.Api.BlockTypeID.Speech)
                {
                    return SpeechTemplate;
                }
            }
            return BlockTemplate;
        }
    }
}
