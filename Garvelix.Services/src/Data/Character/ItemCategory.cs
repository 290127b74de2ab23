/*
 * Holds a character item category read from XML, with its parent link, type, morpheme animation,
 * none-item ID, socket and randomisation chance, and copies it into the packed Unicode Native
 * struct for the engine. The constructor's -1 defaults survive any attribute the XML omits, since
 * the serializer only sets what it finds. ToNative copies every Native field but Sizeof, which the
 * caller must set, and leaves SortOrder out.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Character
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class ItemCategory : BaseItem
    {
        /// <summary>
        /// IDs, type and sort order default to -1 so absent attributes read as unset; new
        /// categories are visible.
        /// </summary>
        public ItemCategory()
        {
            ID = -1;
            StyleID = -1;
            ParentCategoryID = -1;
            Type = -1;
            MorphemeAnimationID = -1;
            NoneItemID = -1;
            IsVisible = true;
            SortOrder = -1;
        }

        [XmlAttribute]
        public Int32 ID { get; set; }

        [XmlAttribute]
        public Int32 StyleID { get; set; }

        [XmlElement]
        public String Name { get; set; }

        [XmlAttribute]
        public Int32 ParentCategoryID { get; set; }

        [XmlAttribute]
        public Int32 Type { get; set; }

        [XmlAttribute]
        public Int32 MorphemeAnimationID { get; set; }

        [XmlAttribute]
        public Int32 NoneItemID { get; set; }

        [XmlElement]
        public String SocketName { get; set; }

        /// <summary>
        /// Not set in the constructor, so a category without the attribute has a chance of 0.
        /// </summary>
        [XmlAttribute]
        public Single RandomisationChance { get; set; }

        [XmlAttribute]
        public Boolean IsVisible { get; set; }

        [XmlAttribute]
        public Int32 SortOrder { get; set; }

        /// <summary>
        /// Hash is the ID alone, though category IDs are only unique within a style.
        /// </summary>
        public override int GetHashCode()
        {
            return ID;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            /// <summary>
            /// Native lists its fields in the class's order minus SortOrder; the order sets the
            /// marshalled layout, so a change here changes what the receiver reads.
            /// </summary>
            public Int32	Sizeof;
            public Int32	ID;
            public Int32	StyleID;
            /// <summary>
            /// Name and SocketName keep at most 255 characters in their 256-char buffers.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	Name;
            public Int32	ParentCategoryID;
            public Int32	Type;
            public Int32	MorphemeAnimationID;
            public Int32	NoneItemID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	SocketName;
            public Single	RandomisationChance;
            /// <summary>
            /// Marshals as a four-byte Win32 BOOL by default, not one byte.
            /// </summary>
            public Boolean	IsVisible;
        };

        /// <summary>
        /// SortOrder is not passed to the engine.
        /// </summary>
        public void ToNative(ref ItemCategory.Native native)
        {
            native.ID					= this.ID;
            native.StyleID				= this.StyleID;
            native.Name					= this.Name;
            native.ParentCategoryID		= this.ParentCategoryID;
            native.Type					= this.Type;
            native.MorphemeAnimationID	= this.MorphemeAnimationID;
            native.NoneItemID			= this.NoneItemID;
            native.SocketName			= this.SocketName;
            native.RandomisationChance	= this.RandomisationChance;
            native.IsVisible			= this.IsVisible;
        }
    }
}
