/*
 * Database item for props, adding three plain boolean flags.
 */
namespace Garvelix.UI.ViewModel.Data
{
	public class PropItem	: BaseDatabaseItem
	{
		public bool CanBeStoodOn { get; set; }
        public bool FloatsInAir { get; set; }
        public bool IsOnline { get; set; }
	}
}
