/*
 * Describes a default character profile stored as XML, with a Native struct that carries its ID,
 * style, name and visibility to unmanaged code. XmlSerializer finds the two ShouldSerialize
 * methods through their naming pattern. They leave out the Profile element when it is null or
 * empty, and the IsVisible attribute when it holds the default true. On reading, the constructor
 * restores those defaults.
 */
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Character
{
    public class DefaultProfile : BaseItem
    {
        public DefaultProfile()
        {
            ID = -1;
            StyleID = -1;
            Profile = new XString();
            IsVisible = true;
        }

        //-------------------------------------------------------------------------

        [XmlAttribute]
        public int ID { get; set; }

        //-------------------------------------------------------------------------

        [XmlAttribute]
        public int StyleID { get; set; }

        //-------------------------------------------------------------------------

        [XmlElement]
        public string Name { get; set; }

        //-------------------------------------------------------------------------

        [XmlElement]
        public XString Profile { get; set; }

        //-------------------------------------------------------------------------

        [XmlAttribute]
        public bool IsVisible { get; set; }

        //-------------------------------------------------------------------------
        
        public bool ShouldSerializeProfile() { return this.Profile != null && this.Profile.Length > 0; }
        /// <summary>
        /// IsVisible is written only when false. Reading back an element without the attribute
        /// gives true from the constructor, so the round trip keeps the value.
        /// </summary>
        public bool ShouldSerializeIsVisible() { return this.IsVisible == false; }

        //-------------------------------------------------------------------------

        public override int GetHashCode()
        {
            return this.ID;
        }

        //-------------------------------------------------------------------------

        public void ToNative(ref Native native)
        {
            // The Profile text has no field in Native, so it never reaches unmanaged code through
            // this copy; Sizeof is left as the caller set it.
            native.ID = this.ID;
            native.StyleID = this.StyleID;
            native.Name = this.Name;
            native.IsVisible = this.IsVisible;
        }

        //-------------------------------------------------------------------------

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            public int Sizeof;

            public int ID;

            public int StyleID;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Name;

            public bool IsVisible;
        }
    }
}
