/*
 * Defines the prop XML shapes. Item holds one entry, and PropData holds categories, items and
 * links between them. The light, effect and backdrop roots reuse Item. Item.ToNative copies the
 * fields that the fixed-layout Native struct carries into it, for native code.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.Prop
{
	[StructLayout( LayoutKind.Sequential, Pack = 4 )]
	public class Item : BaseItem
	{
		/// <summary>
		/// Any value set here stays when the XML leaves that attribute or element out, because
		/// XmlSerializer runs this constructor before reading.
		/// </summary>
		public Item()
		{
			ID = -1;
			CanBeStoodOn = true;
			FloatsInAir = false;
			IsVisible = true;
			SortOrder = -1;
			LegalRotator = 6;
			// DefaultProfile starts as an empty XString rather than null.
			DefaultProfile = new XString();
		}

		[XmlAttribute]
		public int ID { get; set; }
		[XmlElement]
		public string Name { get; set; }
		[XmlElement]
		public string Location { get; set; }
		[XmlElement]
		public string Icon { get; set; }
		[XmlAttribute]
		public bool CanBeStoodOn { get; set; }
		[XmlAttribute]
		public bool FloatsInAir { get; set; }
		[XmlAttribute]
		public bool IsVisible { get; set; }
		[XmlAttribute]
		public int SortOrder { get; set; }
		[XmlAttribute]
		public int LegalRotator { get; set; }
		[XmlElement]
		public XString DefaultProfile { get; set; }
		/// <summary>
		/// ContentPack is neither read from nor written to XML.
		/// </summary>
		[XmlIgnore]
		public ContentPack.Pack ContentPack { get; set; }

		/// <summary>
		/// The hash is the ID alone, so items still at -1 collide.
		/// </summary>
		public override int GetHashCode()
		{
			return ID;
		}

		/// <summary>
		/// Each ByValTStr string is an inline 256-char UTF-16 buffer, so at most 255 characters
		/// survive marshalling.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode )]
		public struct Native
		{
			public int Sizeof;
			public int ID;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string Name;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string Location;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string Icon;
			public bool CanBeStoodOn;
			public bool FloatsInAir;
			public bool IsVisible;
			public int LegalRotator;
		}

		/// <summary>
		/// Sizeof is not written here, and SortOrder, DefaultProfile and ContentPack have no Native
		/// counterpart.
		/// </summary>
		public void ToNative( ref Native native )
		{
			native.ID = ID;
			native.Name = Name;
			native.Location = Location;
			native.Icon = Icon;
			native.CanBeStoodOn = CanBeStoodOn;
			native.FloatsInAir = FloatsInAir;
			native.IsVisible = IsVisible;
			native.LegalRotator = LegalRotator;
		}
	};

	public class PropData
	{
		/// <summary>
		/// Each list starts empty, so a missing section deserializes as empty rather than null.
		/// </summary>
		[XmlArrayItem( "Category" )]
		public List<Category> Categories = new List<Category>();
		[XmlArrayItem( "Item" )]
		public List<Item> Items = new List<Item>();
		[XmlArrayItem( "CategoryItemLink" )]
		public List<CategoryItemLink> CategoryItemLinks = new List<CategoryItemLink>();
	};

	/// <summary>
	/// Roots of the light, effect and backdrop XML: items only, in the prop item shape.
	/// </summary>
	public class LightData
	{
		[XmlArrayItem( "Item" )]
		public List<Item> Items = new List<Item>();
	};

	public class EffectData
	{
		[XmlArrayItem( "Item" )]
		public List<Item> Items = new List<Item>();
	};

	public class BackdropData
	{
		[XmlArrayItem( "Item" )]
		public List<Item> Items = new List<Item>();
	};
};
