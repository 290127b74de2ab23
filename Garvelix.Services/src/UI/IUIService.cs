/*
 * Same two members as the legacy UI service, in a separate interface.
 */
using System;

namespace Garvelix.Services.UI
{
    public interface IUIService
    {
        bool Initialise();

        IntPtr GetUE3WindowHandle();
    }
}
