/*
 * Models a content pack as an XML element named ContentPack whose values are all attributes, with
 * its hash taken from ID, and copies it into a Native struct of fixed-size inline Unicode strings
 * for unmanaged code. TextureItem holds a Pack, so texture equality reaches through this class's
 * properties.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.ContentPack
{
    [XmlRoot("ContentPack")]
    public class Pack : BaseItem
    {
        [XmlAttribute]
        public int ID { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string MD5 { get; set; }

        [XmlAttribute]
        public string ThumbnailUrl { get; set; }

        [XmlAttribute]
        public string DownloadUrl { get; set; }

        [XmlAttribute]
        public bool IsVisible { get; set; }

        [XmlAttribute]
        public string RequiredAppVersion { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        public override int GetHashCode()
        {
            // Only ID feeds the hash, while Equals compares every public property, so two packs
            // with the same ID but a different Version are unequal yet collide.
            return ID;
        }

        public void ToNative(ref Native native)
        {
            native.ID = ID;
            native.Name = Name;
            native.MD5 = MD5;
            native.ThumbnailUrl = ThumbnailUrl;
            native.DownloadUrl = DownloadUrl;
            native.IsVisible = IsVisible;
            native.RequiredAppVersion = RequiredAppVersion;
            native.Version = Version;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode, Pack = 4)]
        public struct Native
        {
            public int Sizeof;
            public int ID;

            #pragma warning disable

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Name;

            /// <summary>
            /// This 33-character buffer keeps at most 32 characters plus the terminating null,
            /// which fits a hexadecimal MD5 digest.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 33)]
            public string MD5;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string ThumbnailUrl;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 256)]
            public string DownloadUrl;

            #pragma warning restore

            /// <summary>
            /// Without a MarshalAs attribute a bool marshals as a four-byte Win32 BOOL, so it takes
            /// four bytes between DownloadUrl and RequiredAppVersion.
            /// </summary>
            public bool IsVisible;

            /// <summary>
            /// Version strings get 64-character buffers, so at most 63 characters survive
            /// marshalling.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string RequiredAppVersion;

            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 64)]
            public string Version;
        }
    }
}
