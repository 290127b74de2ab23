using System;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Image
{
	/// <summary>
	/// Text the engine asks to have drawn on the current texture, passed by value through the
	/// DrawOnTexture callback. Field order is the engine's struct, as far as the callers show it.
	/// </summary>
	[StructLayout( LayoutKind.Sequential , Pack = 4 , CharSet = CharSet.Unicode )]
	public struct DrawRequest
	{
		/// <summary>
		/// Text and font name are cut to 255 characters in their fixed 256-char buffers; an empty
		/// font name means sans-serif.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValTStr , SizeConst = 256 )]
		public String Text;
		[MarshalAs( UnmanagedType.ByValTStr , SizeConst = 256 )]
		public String Font;
		public Single EmSize;
		/// <summary>
		/// ARGB, as Color.FromArgb takes it.
		/// </summary>
		public Int32 Color;
		public Int32 X;
		public Int32 Y;
		public Int32 Width;
		public Int32 Height;
		/// <summary>
		/// 0, 1 and 2 give near, center and far.
		/// </summary>
		public Int32 Alignment;
	}
}
