/*
 * Database item type for lights that adds nothing to BaseDatabaseItem.
 */
namespace Garvelix.UI.ViewModel.Data
{
    public class LightItem : BaseDatabaseItem
    {
    }
}
