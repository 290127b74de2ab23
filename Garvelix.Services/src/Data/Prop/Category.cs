using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Prop
{
    /// <summary>
    /// Holds a prop category with XML attributes and a Native struct copy for unmanaged code. The
    /// defaults are -1 for the IDs and SortOrder and true for IsVisible, and the hash is ID.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class Category : BaseItem
    {
        public Category()
        {
            ID = -1;
            ParentCategoryID = -1;
            IsVisible = true;
            SortOrder = -1;
        }

        [XmlAttribute]
        public Int32 ID { get; set; }

        [XmlAttribute]
        public String Name { get; set; }

        [XmlAttribute]
        public Int32 ParentCategoryID { get; set; }

        [XmlAttribute]        
        public Boolean IsVisible { get; set; }

        [XmlAttribute]
        public Int32 SortOrder { get; set; }

        public override int GetHashCode()
        {
            return ID;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            public Int32	Sizeof;
            public Int32	ID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	Name;
            /// <summary>
            /// In this struct ParentCategoryID comes before IsVisible, which is the reverse of the
            /// order in TextureCategory.Native, so the two layouts are not interchangeable.
            /// </summary>
            public Int32	ParentCategoryID;
            public Boolean	IsVisible;
        };

        public void ToNative(ref Category.Native native)
        {
            // Sizeof is left to the caller, and SortOrder is not copied.
            native.ID				= this.ID;
            native.Name				= this.Name;
            native.ParentCategoryID	= this.ParentCategoryID;
            native.IsVisible		= this.IsVisible;
        }
    }
}
