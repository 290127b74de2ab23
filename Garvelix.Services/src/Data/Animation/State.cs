/*
 * Holds an animation state from XML with its skeleton, name and icon, and copies them into the
 * Unicode Native struct; Sizeof is left for the caller.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.Animation
{
	[StructLayout( LayoutKind.Sequential, Pack = 4 )]
	public class State : BaseItem
	{
		/// <summary>
		/// Every ID starts at -1 until set from the XML.
		/// </summary>
		public State()
		{
			ID = -1;
			SkeletonID = -1;
		}

		[XmlAttribute]
		public int ID { get; set; }
		[XmlAttribute]
		public int SkeletonID { get; set; }
		[XmlElement]
		public string Name { get; set; }
		[XmlElement]
		public string Icon { get; set; }

		/// <summary>
		/// Unset states all hash to -1.
		/// </summary>
		public override int GetHashCode()
		{
			return ID;
		}

		[StructLayout( LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode )]
		public struct Native
		{
			public int Sizeof;
			public int ID;
			public int SkeletonID;
			/// <summary>
			/// Name and Icon each take a fixed 256-char buffer, so text beyond 255 characters is
			/// dropped.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string Name;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string Icon;
		}

		public void ToNative( ref Native native )
		{
			native.ID = ID;
			native.SkeletonID = SkeletonID;
			native.Name = Name;
			native.Icon = Icon;
		}
	};
};
