/*
 * Describes one sound entry that is read from and written to XML through attributes and elements,
 * and that can be copied into a fixed-layout Native struct for unmanaged code. The constructor
 * sets the defaults that remain whenever the XML leaves a value out. ToNative copies only the
 * fields the struct has room for, leaving SortOrder and ContentPack behind.
 */
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Asset
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class SoundItem : BaseItem
    {
        public SoundItem()
        {
            // Numeric fields start at -1 and visibility at true. XmlSerializer builds through this
            // constructor, so these values stay in place for any attribute missing from the XML.
            ID = -1;
            CategoryID = -1;
            IsVisible = true;
            SortOrder = -1;
        }

        //-------------------------------------------------------------------------

        [System.Xml.Serialization.XmlAttribute]
        public int ID { get; set; }

        //-------------------------------------------------------------------------

        [System.Xml.Serialization.XmlAttribute]
        public int CategoryID { get; set; }

        //-------------------------------------------------------------------------

        [System.Xml.Serialization.XmlElement]
        public string Name { get; set; }

        //-------------------------------------------------------------------------

        [System.Xml.Serialization.XmlElement]
        public string Location { get; set; }

        //-------------------------------------------------------------------------

        [System.Xml.Serialization.XmlAttribute]
        public bool IsVisible { get; set; }
        
        //-------------------------------------------------------------------------

        [System.Xml.Serialization.XmlAttribute]
        public int SortOrder { get; set; }

        //-------------------------------------------------------------------------

        [System.Xml.Serialization.XmlIgnore]
        public ContentPack.Pack ContentPack { get; set; }

        //-------------------------------------------------------------------------

        public override int GetHashCode()
        {
            // The hash is the ID alone, so items with the same ID, including all still at -1, fall
            // in the same bucket.
            return this.ID;
        }

        //-------------------------------------------------------------------------

        public void ToNative(ref Native native)
        {
            // Sizeof is not written here; it keeps whatever the caller put in the struct.
            native.ID = this.ID;
            native.CategoryID = this.CategoryID;
            // Name and Location go into 256-character inline buffers, so longer strings are cut
            // short when the struct is marshalled.
            native.Name = this.Name;
            native.Location = this.Location;
            native.IsVisible = this.IsVisible;
        }

        //-------------------------------------------------------------------------

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            public int Sizeof;

            public int ID;

            public int CategoryID;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Name;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Location;

            public bool IsVisible;
        }
    }
}
