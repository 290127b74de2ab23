/*
 * Describes a texture asset read from XML attributes and elements, with IDs and SortOrder
 * defaulting to -1 and visibility to true, and copies its fields into a fixed-layout Native struct
 * for unmanaged code. ContentPack is skipped by XML serialisation, but as a public property it
 * still takes part in BaseItem.Equals, so comparing two textures also compares their packs.
 */
namespace Garvelix.Services.Data.Asset
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public class TextureItem : BaseItem
    {
        public TextureItem()
        {
            ID = -1;
            CategoryID = -1;
            IsVisible = true;
            SortOrder = -1;
        }

        [System.Xml.Serialization.XmlAttribute]
        public int ID { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public int CategoryID { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string Location { get; set; }

        [System.Xml.Serialization.XmlElement]
        public string Icon { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public bool IsVisible { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public int SortOrder { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public ContentPack.Pack ContentPack { get; set; }

        public override int GetHashCode()
        {
            // Hashes only on ID, so textures that differ elsewhere can share a hash; equal
            // textures still hash alike because Equals also compares ID.
            return ID;
        }

        /// <summary>
        /// Strings are handed over as references here; the marshaler later flattens them into the
        /// fixed inline buffers.
        /// </summary>
        public void ToNative(ref Native native)
        {
            native.ID = ID;
            native.CategoryID = CategoryID;
            native.Name = Name;
            native.Location = Location;
            native.Icon = Icon;
            native.IsVisible = IsVisible;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode, Pack = 4)]
        public struct Native
        {
            public int Sizeof;
            public int ID;
            public int CategoryID;

            #pragma warning disable

            /// <summary>
            /// ByValTStr with SizeConst 256 and the Unicode CharSet embeds 256 UTF-16 characters
            /// inline, so a longer string is cut to 255 characters plus a terminating null.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Name;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Location;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Icon;

            #pragma warning restore

            public bool IsVisible;
        }
    }
}
