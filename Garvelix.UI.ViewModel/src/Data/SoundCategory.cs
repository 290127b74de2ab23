/*
 * Category whose members are SoundItem entries; it adds nothing to the generic base.
 */
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Data
{
    public class SoundCategory : Category<SoundItem>
    {
        public SoundCategory ()
        {
        }
    }
}
