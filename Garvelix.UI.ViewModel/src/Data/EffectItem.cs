/*
 * A BaseDatabaseItem subclass that adds no members or behaviour.
 */
namespace Garvelix.UI.ViewModel.Data
{
	public class EffectItem : BaseDatabaseItem
	{
		public EffectItem()
		{
		}
	}
}
