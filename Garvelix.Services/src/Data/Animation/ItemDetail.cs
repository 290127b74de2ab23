/*
 * Holds one animation detail from XML, tying an animation item to a state, and copies it into the
 * packed Native struct for the engine; ToNative sets all Native fields but Sizeof.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.Animation
{
	[StructLayout( LayoutKind.Sequential, Pack = 4 )]
	public class ItemDetail : BaseItem
	{
		/// <summary>
		/// Every ID starts at -1 until set from the XML.
		/// </summary>
		public ItemDetail()
		{
			ID = -1;
			AnimationID = -1;
			StateID = -1;
		}

		[XmlAttribute]
		public int ID { get; set; }
		/// <summary>
		/// The animation item this detail plays for.
		/// </summary>
		[XmlAttribute]
		public int AnimationID { get; set; }
		[XmlAttribute]
		public int StateID { get; set; }
		[XmlElement]
		public string InternalName { get; set; }
		/// <summary>
		/// NumLoops and ReturnToIdle are left unset by the constructor, so a missing attribute
		/// reads as 0 and false.
		/// </summary>
		[XmlAttribute]
		public int NumLoops { get; set; }
		[XmlAttribute]
		public bool ReturnToIdle { get; set; }

		/// <summary>
		/// Hash is the ID alone; unset details all hash to -1.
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
			public int AnimationID;
			public int StateID;
			/// <summary>
			/// An InternalName over 255 characters is cut in this 256-char buffer.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string InternalName;
			public int NumLoops;
			public bool ReturnToIdle;
		}

		public void ToNative( ref Native native )
		{
			native.ID = ID;
			native.AnimationID = AnimationID;
			native.StateID = StateID;
			native.InternalName = InternalName;
			native.NumLoops = NumLoops;
			native.ReturnToIdle = ReturnToIdle;
		}
	};
};
