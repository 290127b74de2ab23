/*
 * Declares initialisation and a UE3 window handle getter for the legacy UI.
 */
using System;

namespace Garvelix.Services.LegacyUI
{
	public interface ILegacyUIService
    {
	    bool Initialise();
        IntPtr GetUE3WindowHandle();
	}
}
