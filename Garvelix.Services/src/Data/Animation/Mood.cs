/*
 * Holds one mood record read from XML and copies it into a fixed-layout struct for native code.
 * XmlSerializer builds the object with the constructor first, so the constructor's values stay for
 * any attribute the XML leaves out. ToNative copies every field except SortOrder, which Native
 * lacks, and does not write Sizeof.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.Animation
{
	[StructLayout( LayoutKind.Sequential, Pack = 4 )]
	public class Mood : BaseItem
	{
		/// <summary>
		/// IDs and SortOrder start at -1, and HasLocomotion starts true; XML attributes override
		/// these.
		/// </summary>
		public Mood()
		{
			ID = -1;
			SkeletonID = -1;
			AnimationMoodID = -1;
			HasLocomotion = true;
			SortOrder = -1;
			DrawText = false;
		}

		[XmlAttribute]
		public int ID { get; set; }
		[XmlAttribute]
		public int SkeletonID { get; set; }
		[XmlAttribute]
		public int AnimationMoodID { get; set; }
		[XmlElement]
		public string Name { get; set; }
		[XmlElement]
		public string IconName { get; set; }
		[XmlAttribute]
		public bool HasLocomotion { get; set; }
		[XmlAttribute]
		public int SortOrder { get; set; }
		[XmlAttribute]
		public bool DrawText { get; set; }

		/// <summary>
		/// The hash is the ID alone, so all moods still at the default ID of -1 share one hash.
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
			public int AnimationMoodID;
			/// <summary>
			/// ByValTStr with SizeConst 256 and a Unicode CharSet inlines a 256-char UTF-16 buffer,
			/// which holds at most 255 characters plus the terminator when marshalled.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string Name;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string IconName;
			public bool HasLocomotion;
			public bool DrawText;
		}

		public void ToNative( ref Native native )
		{
			native.ID = ID;
			native.SkeletonID = SkeletonID;
			native.AnimationMoodID = AnimationMoodID;
			native.Name = Name;
			native.IconName = IconName;
			native.HasLocomotion = HasLocomotion;
			native.DrawText = DrawText;
		}
	};
};
