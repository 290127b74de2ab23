/*
 * Describes a scene category that can sit under a parent category, stored as XML and copied into a
 * Native struct for unmanaged code. The constructor sets ID, ParentCategoryID and SortOrder to -1
 * and makes the category visible. These values stay whenever the XML omits them.
 */
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Preset
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class SceneCategory : BaseItem
    {
        public SceneCategory()
        {
            ID = -1;
            ParentCategoryID = -1;
            IsVisible = true;
            SortOrder = -1;
        }


        // ---------------------------------------------------------------------
        //
        //  Public Properties
        // 
        // ---------------------------------------------------------------------

        [XmlAttribute]
        public int ID { get; set; }

        [XmlElement]
        public string Name { get; set; }

        [XmlAttribute]
        public int ParentCategoryID { get; set; }

        [XmlAttribute]
        public bool IsVisible { get; set; }

        [XmlAttribute]
        public int SortOrder { get; set; }

        // ---------------------------------------------------------------------
        //
        //  Public Methods
        // 
        // ---------------------------------------------------------------------

        public override int GetHashCode()
        {
            // Hashing by ID alone means categories with equal IDs share a hash whatever their
            // names.
            return ID;
        }

        //---------------------------------------------------------------------

        public void ToNative([In, Out] ref Native native)
        {
            // Only ID, Name and IsVisible are copied; ParentCategoryID and SortOrder have no field
            // in Native and stay on the managed side.
            native.ID = ID;
            native.Name = Name;
            native.IsVisible = IsVisible;
        }


        // ---------------------------------------------------------------------
        //
        //  Native Structure
        // 
        // ---------------------------------------------------------------------

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            public int Sizeof;

            public int ID;

            /// <summary>
            /// Name is held in a 256-character inline buffer, and a longer name is shortened when
            /// marshalled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Name;

            public bool IsVisible;
        }
    }
}
