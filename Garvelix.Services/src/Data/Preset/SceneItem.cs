using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Preset
{
    /// <summary>
    /// Holds a preset scene that is read from XML attributes and copied into a Native struct for
    /// unmanaged code. ID, CategoryID and SortOrder default to -1 and IsVisible defaults to true.
    /// ContentPack is marked XmlIgnore and has no Native field, so it is carried only in managed
    /// code. GetHashCode returns ID.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class SceneItem : BaseItem
    {
        public SceneItem()
        {
            ID = -1;
            CategoryID = -1;
            IsVisible = true;
            SortOrder = -1;
        }

        [XmlAttribute]
        public Int32 ID { get; set; }

        [XmlAttribute]
        public Int32 CategoryID { get; set; }

        [XmlAttribute]
        public String Name { get; set; }

        [XmlAttribute]
        public String Filename { get; set; }

        [XmlAttribute]
        public Boolean IsVisible { get; set; }

        [XmlAttribute]
        public Int32 SortOrder { get; set; }

        [XmlIgnore]
        public Services.Data.ContentPack.Pack ContentPack { get; set; }

        public override int GetHashCode()
        {
            return ID;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            /// <summary>
            /// Sizeof is not written by ToNative and must be set by the caller.
            /// </summary>
            public Int32	Sizeof;
            public Int32	ID;
            public Int32	CategoryID;
            /// <summary>
            /// Name and Filename each marshal as 256 UTF-16 characters, so only their first 255
            /// characters survive.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	Name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	Filename;
            public Boolean	IsVisible;
        };

        public void ToNative([In,Out]ref SceneItem.Native native)
        {
            // SortOrder and ContentPack are not copied, because Native has no fields for them.
            native.ID		    = this.ID;
            native.CategoryID	= this.CategoryID;
            native.Name 		= this.Name;
            native.Filename 	= this.Filename;
            native.IsVisible	= this.IsVisible;
        }
    }
}
