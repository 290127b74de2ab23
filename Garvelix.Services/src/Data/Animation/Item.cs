/*
 * Holds an animation item read from XML and copies it into the packed, Unicode Native struct;
 * ToNative leaves Sizeof for the caller and drops SortOrder, which Native lacks.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.Animation
{
	[StructLayout( LayoutKind.Sequential, Pack = 4 )]
	public class Item : BaseItem
	{
		/// <summary>
		/// Every ID starts at -1 until set from the XML.
		/// </summary>
		public Item()
		{
			ID = -1;
			CategoryID = -1;
			StyleID = -1;
			IsVisible = true;
			SortOrder = -1;
		}

		[XmlAttribute]
		public int ID { get; set; }
		[XmlAttribute]
		public int CategoryID { get; set; }
		/// <summary>
		/// The animation skeleton the item belongs to.
		/// </summary>
		[XmlAttribute]
		public int StyleID { get; set; }
		[XmlElement]
		public string Name { get; set; }
		[XmlAttribute]
		public bool IsVisible { get; set; }
		[XmlAttribute]
		public int SortOrder { get; set; }

		/// <summary>
		/// Items not yet given an ID all hash to -1.
		/// </summary>
		public override int GetHashCode()
		{
			return ID;
		}

		/// <summary>
		/// Field order sets the marshalled byte layout, so adding or reordering fields changes what
		/// the receiver reads.
		/// </summary>
		[StructLayout( LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode )]
		public struct Native
		{
			public int Sizeof;
			public int ID;
			public int CategoryID;
			public int StyleID;
			/// <summary>
			/// Names longer than 255 characters are cut to fit the 256-char buffer with its
			/// terminator.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string Name;
			public bool IsVisible;
		}

		public void ToNative( ref Native native )
		{
			native.ID = ID;
			native.CategoryID = CategoryID;
			native.StyleID = StyleID;
			native.Name = Name;
			native.IsVisible = IsVisible;
		}
	};
};
