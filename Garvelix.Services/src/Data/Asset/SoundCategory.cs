/*
 * Holds one sound category for XML serialization and copies it into a fixed-layout Native struct
 * for unmanaged code; the constructor marks ID, Type, ParentCategoryID and SortOrder as unset with
 * -1.
 */
namespace Garvelix.Services.Data.Asset
{
	using System.Runtime.InteropServices;
	using System.Xml.Serialization;

	[StructLayout(LayoutKind.Sequential , Pack = 4)]
	public class SoundCategory : BaseItem
	{
		public SoundCategory()
		{
			ID = -1;
			Type = -1;
			IsVisible = true;
			ParentCategoryID = -1;
			SortOrder = -1;
		}

		[XmlAttribute]
		public int ID { get; set; }

		[XmlElement]
		public string Name { get; set; }

		[XmlAttribute]
		public int Type { get; set; }

		[XmlAttribute]
		public bool IsVisible { get; set; }

		[XmlAttribute]
		public int ParentCategoryID { get; set; }

		[XmlAttribute]
		public int SortOrder { get; set; }

		/// <summary>
		/// Hashes by ID alone, so every category still holding the default -1 shares one hash.
		/// </summary>
		public override int GetHashCode()
		{
			return ID;
		}

		public void ToNative( ref Native native )
		{
			native.ID = ID;
			native.Name = Name;
			native.Type = Type;
			native.IsVisible = IsVisible;
			native.ParentCategoryID = ParentCategoryID;
		}

		[StructLayout(LayoutKind.Sequential , Pack = 4 , CharSet = CharSet.Unicode)]
		public struct Native
		{
			public int Sizeof;
			public int ID;
			/// <summary>
			/// Name is marshaled as an inline buffer of 256 UTF-16 characters, so longer names are
			/// cut short.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValTStr , SizeConst = 256 )]
			public string Name;
			public int Type;
			public bool IsVisible;
			public int ParentCategoryID;
		}
	}
}
