/*
 * Holds a character item mesh from XML: its icon and location strings plus minimum and maximum
 * bounds for location, rotation and scale, each a Vector element. ToNative turns each Vector into
 * a three-float array in X, Y, Z order, so the packed Native struct carries all six bounds inline
 * after the two strings.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Character
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class ItemMesh : BaseItem
    {
        /// <summary>
        /// The ID defaults to -1 so a missing attribute reads as unset; the limits start at zero
        /// vectors, so a mesh without them still passes to the engine.
        /// </summary>
        public ItemMesh()
        {
            ID = -1;
            MinLocation = new Vector();
            MaxLocation = new Vector();
            MinRotation = new Vector();
            MaxRotation = new Vector();
            MinScale = new Vector();
            MaxScale = new Vector();
        }

        [XmlAttribute]
        public Int32 ID { get; set; }

        [XmlElement]
        public String Icon { get; set; }

        [XmlElement]
        public String Location { get; set; }

        [XmlElement]
        public Vector MinLocation { get; set; }

        [XmlElement]
        public Vector MaxLocation { get; set; }

        [XmlElement]
        public Vector MinRotation { get; set; }

        [XmlElement]
        public Vector MaxRotation { get; set; }

        [XmlElement]
        public Vector MinScale { get; set; }

        [XmlElement]
        public Vector MaxScale { get; set; }

        /// <summary>
        /// Hash is the ID alone, so meshes left at -1 share one hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ID;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            /// <summary>
            /// Sizeof is not set by ToNative; the caller must fill it. Each vector is three
            /// floats, X, Y then Z.
            /// </summary>
            public Int32	Sizeof;
            public Int32	ID;
            /// <summary>
            /// Icon and Location keep at most 255 characters in their 256-char buffers.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	Icon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	Location;
            /// <summary>
            /// ByValArray with SizeConst 3 lays the three floats inline in the struct, twelve bytes
            /// per bound, rather than as a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[]	MinLocation;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[]	MaxLocation;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[]	MinRotation;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[]	MaxRotation;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[]	MinScale;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public Single[]	MaxScale;
        };

        /// <summary>
        /// Builds six new arrays on every call, one per bound; each bound property must be non-null
        /// here, since its X, Y and Z are read directly.
        /// </summary>
        public void ToNative(ref ItemMesh.Native native)
        {
            native.ID			= this.ID;
            native.Icon			= this.Icon;
            native.Location		= this.Location;
            // For example, a MinLocation of (1, 2, 3) becomes the array {1, 2, 3}, in that order.
            native.MinLocation	= new Single[] { MinLocation.X, MinLocation.Y, MinLocation.Z };
            native.MaxLocation	= new Single[] { MaxLocation.X, MaxLocation.Y, MaxLocation.Z };
            native.MinRotation	= new Single[] { MinRotation.X, MinRotation.Y, MinRotation.Z };
            native.MaxRotation	= new Single[] { MaxRotation.X, MaxRotation.Y, MaxRotation.Z };
            native.MinScale		= new Single[] { MinScale.X, MinScale.Y, MinScale.Z };
            native.MaxScale		= new Single[] { MaxScale.X, MaxScale.Y, MaxScale.Z };
        }
    }
}
