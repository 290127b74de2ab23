/*
 * Keeps an observable list of favourites in step with the engine: each OnFavouritesChanged
 * notification triggers ReadFavourites. That method clears the list and asks ApiManager for items
 * one per callback, collecting them in a local list. When the callback flagged as last arrives,
 * the list is refilled with non-editable favourites first and then ordered by label, ignoring
 * case. FavouritesChanged is raised on every callback, not only the last.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Garvelix.Services;
using Garvelix.Services.Api;

using Garvelix.UI.Library;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Actors;

namespace Garvelix.UI.ViewModel.Presets
{
    public class FavouriteManager : BaseNotify
    {
        #region Construction

        public FavouriteManager()
        {
            ApiManager.OnFavouritesChanged += Api_OnFavouritesChanged;
        }

        #endregion

        #region Properties

        public ObservableCollection<Favourite> Favourites { get { return m_Favourites; } }

        #endregion

        #region Methods

        void Api_OnFavouritesChanged()
        {
            ReadFavourites();
        }

        public void ReadFavourites()
        {
            // Returns before touching the list or the API when running in the designer.
            if (Utilities.IsInDesignMode)
                return;

            // The local list is captured by the callback, so items gathered over several callbacks
            // appear in Favourites together once the last one arrives.
            var favourites = new List<Favourite>();

            // Items arrive one per callback, and the flagged last one triggers the rebuild. The
            // collection is cleared first so that an empty list leaves it empty.
            m_Favourites.Clear();
            ApiManager.GetFavourites((typeID, favouriteID, itemID, label, isEditable, isLast) =>
                {
                    var icon = ActorManager.GetActorIcon(typeID, itemID);
                    var favourite = new Favourite { ID = favouriteID, TypeID = typeID, ItemID = itemID, Label = label, IsEditable = isEditable, Icon = icon };
                    favourites.Add(favourite);

                    if (isLast)
                    {
                        // Cleared again because the collection may have changed between the
                        // request and the final callback.
                        m_Favourites.Clear();
                        // The sort key is 0 for non-editable and 1 for editable, so a non-editable
                        // "b" comes before an editable "A"; labels within each group compare with
                        // the invariant culture, ignoring case.
                        m_Favourites.AddRange(favourites.OrderBy(f => f.IsEditable ? 1 : 0).ThenBy(f => f.Label, StringComparer.InvariantCultureIgnoreCase));
                    }

                    // Raised for each item, so listeners can see the collection before the last
                    // item fills it.
                    FavouritesChanged(this, EventArgs.Empty);
                });
        }

        #endregion

        #region Events

        public event EventHandler FavouritesChanged = delegate { };

        #endregion

        #region Private members

        /// <summary>
        /// The field is initialised once and never replaced, so the Favourites getter always
        /// returns the same instance.
        /// </summary>
        ObservableCollection<Favourite> m_Favourites = new ObservableCollection<Favourite>();

        #endregion
    }
}
