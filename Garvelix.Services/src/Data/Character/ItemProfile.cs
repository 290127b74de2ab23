/*
 * Holds an item creation profile keyed by ItemID for XML serialization, with a Native struct that
 * carries the ID and name over to unmanaged code.
 */
namespace Garvelix.Services.Data.Character
{
	using System.Runtime.InteropServices;
	using System.Xml.Serialization;

	/// <summary>
	/// Encapsulates the information about an item creation profile
	/// </summary>
	[StructLayout(LayoutKind.Sequential , Pack = 4)]
	public class ItemProfile : BaseItem
	{
		public ItemProfile()
		{
			ItemID = -1;
			Profile = new XString();
		}

		[XmlAttribute] public int ItemID { get; set; }

		[XmlAttribute] public string Name { get; set; }

		[XmlElement] public XString Profile { get; set; }

		/// <summary>
		/// XmlSerializer calls this by naming convention and leaves out the Profile element when it
		/// is null or empty.
		/// </summary>
		public bool ShouldSerializeProfile()
		{
			return Profile != null && Profile.Length > 0;
		}

		public override int GetHashCode()
		{
			return ItemID;
		}

		public void ToNative( ref Native native )
		{
			native.ItemID = ItemID;
			native.Name = Name;
		}

		[StructLayout(LayoutKind.Sequential , Pack = 4 , CharSet = CharSet.Unicode)]
		public struct Native
		{
			public int Sizeof;
			public int ItemID;
			[MarshalAs( UnmanagedType.ByValTStr , SizeConst = 256 )]
			public string Name;
		}
	}
}
