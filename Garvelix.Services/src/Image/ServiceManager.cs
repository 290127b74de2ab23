/*
 * Exposes one static image service and, when it is assigned, hands its methods to the native
 * library as a block of Cdecl function pointers. Setting Service wraps each interface method in a
 * delegate, stores them in a Callbacks object and registers that object through
 * RegisterImageService. The native side can then call back into managed code to create textures,
 * draw on them, query their size and data, and free them. Each assignment builds and registers a
 * fresh set of callbacks.
 */
namespace Garvelix.Services.Image
{
	using System;
	using System.Runtime.InteropServices;

	public static class ServiceManager
	{
		private const int ms_MagicNumber = 0x494D4147;

		private static IImageService ms_Service;
		/// <summary>
		/// Keeps the registered delegates reachable; if they were collected, the function pointers
		/// given to native code would point at freed thunks.
		/// </summary>
		private static Callbacks ms_Callbacks;

		[DllImport("Garvelix.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		private static extern void RegisterImageService( [MarshalAs( UnmanagedType.LPStruct)] Callbacks callbacks );

		public static IImageService Service
		{
			get { return ms_Service; }
			set
			{
				ms_Service = value;
				ms_Callbacks = new Callbacks()
				{
					CreateTextureFromFileData = value.CreateTextureFromFileData ,
					CreateTextureFromPixelData = value.CreateTextureFromPixelData ,
					DrawOnTexture = value.DrawOnTexture ,
					GetTextureSize = value.GetTextureSize ,
					GetTexturePixelData = value.GetTexturePixelData ,
					GetTextureFileData = value.GetTextureFileData ,
					FreeTexture = value.FreeTexture ,
					SetTextureResizeType = value.SetTextureResizeType ,
				};
				RegisterImageService( ms_Callbacks );
			}
		}

		[UnmanagedFunctionPointer( CallingConvention.Cdecl )]
		public delegate bool CreateTextureFromFileDataDelegate( IntPtr data , int size , bool resizeIfRequired );

		[UnmanagedFunctionPointer( CallingConvention.Cdecl )]
		public delegate bool CreateTextureFromPixelDataDelegate( Int32 width , Int32 height , IntPtr data , int size );

		[UnmanagedFunctionPointer( CallingConvention.Cdecl )]
		public delegate bool DrawOnTextureDelegate( DrawRequest request );

		[UnmanagedFunctionPointer( CallingConvention.Cdecl )]
		public delegate void GetTextureSizeDelegate( ref int Width , ref int Height );

		[UnmanagedFunctionPointer( CallingConvention.Cdecl )]
		public delegate bool GetTexturePixelDataDelegate( IntPtr data , int size );

		[UnmanagedFunctionPointer( CallingConvention.Cdecl )]
		public delegate bool GetTextureFileDataDelegate( IntPtr data , ref int size , [In, MarshalAs( UnmanagedType.LPTStr )] string format , int quality );

		[UnmanagedFunctionPointer( CallingConvention.Cdecl )]
		public delegate bool FreeTextureDelegate();

		[UnmanagedFunctionPointer( CallingConvention.Cdecl )]
		public delegate void SetTextureResizeTypeDelegate( int ClippingType );

		[StructLayout( LayoutKind.Sequential , Pack = 4 ) ]
		private class Callbacks
		{
			/// <summary>
			/// Size records the marshaled byte size of this block, and Header and Footer carry the
			/// same constant before and after the function pointers.
			/// </summary>
			public int Size = Marshal.SizeOf( typeof( Callbacks ) );
			public uint Header = ms_MagicNumber;
			public CreateTextureFromFileDataDelegate CreateTextureFromFileData;
			public CreateTextureFromPixelDataDelegate CreateTextureFromPixelData;
			public DrawOnTextureDelegate DrawOnTexture;
			public GetTextureSizeDelegate GetTextureSize;
			public GetTexturePixelDataDelegate GetTexturePixelData;
			public GetTextureFileDataDelegate GetTextureFileData;
			public FreeTextureDelegate FreeTexture;
			public SetTextureResizeTypeDelegate SetTextureResizeType;
			public uint Footer = ms_MagicNumber;
		}
	}
}
