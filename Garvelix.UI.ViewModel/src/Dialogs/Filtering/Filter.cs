/*
 * Gathers the tracks that match a predicate into a filtered collection and shows or hides them as
 * one group. IsDirecting picks the visibility flag that every calculation reads and writes:
 * DirectorVisibility when true, TimelineVisibility otherwise. SelectedState sums that flag up as
 * true when all items are visible, null when some are, and false when none are or no track
 * matches, which suits a three-state checkbox. ShowHideCommand runs ShowHide, which sets the flag
 * on every item to the opposite of AllSelected. Refresh re-runs the filter and recalculates the
 * derived values.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors.Tracks;

namespace Garvelix.UI.ViewModel.Dialogs.Filtering
{
    public class Filter : BaseNotify
    {
        private readonly string _label;
        private readonly string _icon;
        private readonly ICommand _showHideCommand;
        private readonly FilteredObservableCollection<Track> _items;
        private bool? _selectedState;
        private bool _isDirecting;

        public string Label
        {
            get { return _label; }
        }

        public string Icon
        {
            get { return _icon; }
        }

        public ICommand ShowHideCommand
        {
            get { return _showHideCommand; }
        }

        public FilteredObservableCollection<Track> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// False when the filter matches no track, which makes AllSelected and SelectedState both
        /// report false.
        /// </summary>
        public bool IsEnabled
        {
            get { return _items != null && _items.Any(); }
        }

        public bool AllSelected
        {
            get
            {
                if (IsEnabled)
                {
                    if (!IsDirecting)
                        return Items.All(x => x.TimelineVisibility);
                    else
                        return Items.All(x => x.DirectorVisibility);
                }
                else
                    return false;
            }
        }

        public bool? SelectedState
        {
            get { return _selectedState; }
            private set
            {
                if (_selectedState != value)
                {
                    _selectedState = value;
                    NotifyChanged(() => SelectedState);
                }
            }
        }

        public bool IsDirecting
        {
            get { return _isDirecting; }
            set
            {
                // Notifies and refreshes on every set, even when the value is unchanged, because
                // switching modes changes which flag the derived state reads.
                _isDirecting = value;
                NotifyChanged(() => IsDirecting);
                Refresh();
            }
        }

        public Filter(string label, string icon, System.Collections.Generic.IEnumerable<Track> allTracks, Predicate<Track> trackFilter, bool isDirecting)
        {
            _label = label;
            _icon = icon;
            _isDirecting = isDirecting;

            _showHideCommand = new DelegateCommand(ShowHide);
            _items = new FilteredObservableCollection<Track>(allTracks, trackFilter);

            // Calculated here so SelectedState is valid before the first call to Refresh.
            RefreshSelectedState();
        }

        private void ShowHide()
        {
            if (_items != null)
            {
                // Example: with three tracks and two of them visible, AllSelected is false, so all
                // three are shown; running the command again then hides all three.
                bool show = !this.AllSelected;
                if (IsDirecting)
                {
                    foreach (Track track in _items)
                        track.DirectorVisibility = show;
                }
                else
                {
                    foreach (Track track in _items)
                        track.TimelineVisibility = show;
                }
            }
            // Only AllSelected is announced here; SelectedState is recalculated only by the
            // constructor and Refresh.
            NotifyChanged(() => AllSelected);
        }

        public void Refresh()
        {
            _items.Refresh();
            RefreshSelectedState();
            NotifyChanged(() => IsEnabled);
            NotifyChanged(() => AllSelected);
        }

        private void RefreshSelectedState()
        {
            // Starts at false so an empty filter reports none selected; all items visible gives
            // true, and a mix gives null.
            bool? selectedState = false;
            if (IsEnabled)
            {
                if (IsDirecting)
                {
                    if (Items.All(x => x.DirectorVisibility))
                        selectedState = true;
                    else if (Items.Any(x => x.DirectorVisibility))
                        selectedState = null;
                }
                else
                {
                    if (Items.All(x => x.TimelineVisibility))
                        selectedState = true;
                    else if (Items.Any(x => x.TimelineVisibility))
                        selectedState = null;
                }
            }
            SelectedState = selectedState;
        }
    }
}
