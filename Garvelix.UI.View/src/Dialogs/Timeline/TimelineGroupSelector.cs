using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Garvelix.UI.ViewModel.Actors;

namespace Garvelix.UI.View.Dialogs.Timeline
{
    /// <summary>
    /// StyleSelector that can be used to change group header appearance based on the owner
    /// </summary>
    public class TimelineGroupSelector : StyleSelector
    {
        /// <summary>
        /// Gets or sets style when content isn't grouped by owner
        /// </summary>
        public Style NonGroupedStyle { get; set; }

        /// <summary>
        /// Gets or sets style when content is grouped by owner
        /// </summary>
        public Style OwnerGroupStyle { get; set; }

        /// <summary>
        /// Select the correct style for a group
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Items that are not groups, or groups named by something other than an Actor, get
            // NonGroupedStyle.
            CollectionViewGroup group = item as CollectionViewGroup;

            // If this is a group that is an Actor then we're grouping by owner so style this.
            if (group != null && group.Name is Actor)
            {
                return OwnerGroupStyle;
            }

            return NonGroupedStyle;
        }
    }
}
