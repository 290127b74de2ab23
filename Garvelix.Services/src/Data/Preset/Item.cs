using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Preset
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class Item : BaseItem
    {
        /// <summary>
        /// IDs, object type and sort order default to -1 so absent attributes read as unset; the
        /// profile starts empty.
        /// </summary>
        public Item()
        {
            ID = -1;
            ObjectType = -1;
            IsVisible = true;
            SortOrder = -1;
            Profile = new XString();
        }

        [XmlAttribute]
        public Int32 ID { get; set; }

        [XmlAttribute]
        public Int32 ObjectType { get; set; }

        [XmlAttribute]
        public String Name { get; set; }

        /// <summary>
        /// Passed to the engine as a separate string, not through the Native struct.
        /// </summary>
        [XmlElement]
        public XString Profile { get; set; }

        [XmlAttribute]
        public Boolean IsVisible { get; set; }

        [XmlAttribute]
        public Int32 SortOrder { get; set; }

        /// <summary>
        /// Hash is the ID alone.
        /// </summary>
        public override int GetHashCode()
        {
            return ID;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            /// <summary>
            /// Sizeof is left for the caller to set.
            /// </summary>
            public Int32	Sizeof;
            public Int32	ID;
            public Int32	ObjectType;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	Name;
            public Boolean	IsVisible;
        };

        public void ToNative([In,Out]ref Item.Native native)
        {
            native.ID			= this.ID;
            native.ObjectType	= this.ObjectType;
            native.Name			= this.Name;
            native.IsVisible	= this.IsVisible;
        }
    }
}
