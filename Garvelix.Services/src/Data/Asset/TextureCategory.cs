using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Asset
{
    /// <summary>
    /// Holds a texture category that is read from XML and copied into a fixed-layout Native struct
    /// for unmanaged code. The constructor sets ID, ParentCategoryID and SortOrder to -1 and
    /// IsVisible to true, so these are the values of any attribute missing from the XML. Name is
    /// stored as a child element, while the other properties are attributes. GetHashCode returns
    /// ID, so categories with the same ID hash alike.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class TextureCategory : BaseItem
    {
        public TextureCategory()
        {
            ID = -1;
            IsVisible = true;
            ParentCategoryID = -1;
            SortOrder = -1;
        }

        [XmlAttribute]
        public Int32 ID { get; set; }

        [XmlElement]
        public String Name { get; set; }

        [XmlAttribute]
        public Boolean IsVisible { get; set; }

        [XmlAttribute]
        public Int32 ParentCategoryID { get; set; }

        [XmlAttribute]
        public Int32 SortOrder { get; set; }

        public override int GetHashCode()
        {
            return ID;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            /// <summary>
            /// ToNative never writes Sizeof, so the caller must set it before passing the struct
            /// on.
            /// </summary>
            public Int32	Sizeof;
            public Int32	ID;
            /// <summary>
            /// Marshalled as an inline array of 256 UTF-16 characters, which holds at most 255
            /// characters of Name plus the terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String Name;
            /// <summary>
            /// A Boolean field marshals by default as a 4-byte Win32 BOOL.
            /// </summary>
            public Boolean	IsVisible;
            public Int32	ParentCategoryID;
        };

        public void ToNative(ref TextureCategory.Native native)
        {
            // Copies every field except Sizeof; SortOrder has no field in Native and is not passed
            // on.
            native.ID               = this.ID;
            native.Name             = this.Name;
            native.IsVisible        = this.IsVisible;
            native.ParentCategoryID = this.ParentCategoryID;
        }
    }
}
