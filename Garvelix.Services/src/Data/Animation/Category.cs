/*
 * Holds an animation category read from XML through its XmlAttribute and XmlElement markings, and
 * copies it into the packed, Unicode Native struct for the engine. ToNative fills every Native
 * field except Sizeof, so the caller sets Sizeof before passing the struct on.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.Animation
{
	[StructLayout( LayoutKind.Sequential, Pack = 4 )]
	public class Category : BaseItem
	{
		/// <summary>
		/// Every ID starts at -1 until set from the XML; a MoodID of -1 means the category belongs
		/// to no mood.
		/// </summary>
		public Category()
		{
			ID = -1;
			StyleID = -1;
			MoodID = -1;
			RequestType = -1;
			IsVisible = true;
			SortOrder = -1;
		}

		[XmlAttribute]
		public int ID { get; set; }
		/// <summary>
		/// The animation skeleton the category belongs to.
		/// </summary>
		[XmlAttribute]
		public int StyleID { get; set; }
		[XmlAttribute]
		public int MoodID { get; set; }
		[XmlElement]
		public string Name { get; set; }
		[XmlElement]
		public string Icon { get; set; }
		[XmlAttribute]
		public int RequestType { get; set; }
		[XmlAttribute]
		public bool IsVisible { get; set; }
		[XmlAttribute]
		public int SortOrder { get; set; }

		/// <summary>
		/// Hash is the ID alone, so every category still at the constructor's -1 hashes alike.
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
			public int StyleID;
			public int MoodID;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string Name;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string Icon;
			public int RequestType;
			/// <summary>
			/// A bool field marshals by default as a four-byte Win32 BOOL; SortOrder has no Native
			/// field and never reaches the engine.
			/// </summary>
			public bool IsVisible;
		}

		public void ToNative( ref Native native )
		{
			native.ID = ID;
			native.StyleID = StyleID;
			native.MoodID = MoodID;
			native.Name = Name;
			native.Icon = Icon;
			native.RequestType = RequestType;
			native.IsVisible = IsVisible;
		}
	};
};
