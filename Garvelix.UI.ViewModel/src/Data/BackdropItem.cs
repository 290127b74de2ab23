/*
 * Database item type for backdrops that adds nothing to BaseDatabaseItem.
 */
namespace Garvelix.UI.ViewModel.Data
{
    public class BackdropItem : BaseDatabaseItem
    {
    }
}
