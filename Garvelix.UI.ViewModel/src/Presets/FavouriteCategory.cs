/*
 * Category tree node that holds Favourite items and adds nothing else.
 */
using Garvelix.UI.ViewModel.Data;

namespace Garvelix.UI.ViewModel.Presets
{
    public class FavouriteCategory: Category<Favourite>
    {

    }
}
