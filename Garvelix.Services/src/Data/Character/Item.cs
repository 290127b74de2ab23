using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Character
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class Item : BaseItem
    {
        /// <summary>
        /// IDs, object type and sort order default to -1 so absent attributes read as unset; new
        /// items are visible.
        /// </summary>
        public Item()
        {
            ID = -1;
            StyleID = -1;
            CategoryID = -1;
            MeshID = -1;
            ObjectType = -1;
            IsVisible = true;
            SortOrder = -1;
        }

        [XmlAttribute]
        public Int32 ID { get; set; }

        [XmlAttribute]
        public Int32 StyleID { get; set; }

        [XmlAttribute]
        public Int32 CategoryID { get; set; }

        [XmlAttribute]
        public Int32 MeshID { get; set; }

        [XmlAttribute]
        public Int32 ObjectType { get; set; }

        [XmlElement]
        public String SocketName { get; set; }

        [XmlAttribute]
        public Boolean IsVisible { get; set; }

        [XmlAttribute]
        public Int32 SortOrder { get; set; }

        /// <summary>
        /// Hash is the ID alone, though item IDs are only unique within a style.
        /// </summary>
        public override int GetHashCode()
        {
            return ID;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            /// <summary>
            /// Sizeof is not set by ToNative; the caller must fill it.
            /// </summary>
            public Int32	Sizeof;
            public Int32	ID;
            public Int32	StyleID;
            public Int32	CategoryID;
            public Int32	MeshID;
            public Int32	ObjectType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	SocketName;
            public Boolean	IsVisible;
        };

        /// <summary>
        /// SortOrder is not passed to the engine.
        /// </summary>
        public void ToNative(ref Item.Native native)
        {
            native.ID			= this.ID;
            native.StyleID		= this.StyleID;
            native.CategoryID	= this.CategoryID;
            native.MeshID		= this.MeshID;
            native.ObjectType	= this.ObjectType;
            native.SocketName	= this.SocketName;
            native.IsVisible	= this.IsVisible;
        }
    }
}
