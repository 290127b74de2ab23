using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Character
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class Style : BaseItem
    {
        /// <summary>
        /// IDs and sort order default to -1 so absent attributes read as unset; new styles are
        /// visible.
        /// </summary>
        public Style()
        {
            ID = -1;
            AnimationSkeletonID = -1;
            ReactAnimationCategory = -1;
            IsVisible = true;
            SortOrder = -1;
        }

        [XmlAttribute]
        public Int32 ID { get; set; }

        [XmlElement]
        public String Name { get; set; }

        [XmlElement]
        public String Icon { get; set; }

        [XmlAttribute]
        public Int32 AnimationSkeletonID { get; set; }

        [XmlAttribute]
        public Int32 ReactAnimationCategory { get; set; }

        [XmlElement]
        public String AnimSet { get; set; }

        [XmlElement]
        public String AnimTreeTemplate { get; set; }

        [XmlElement]
        public String BasePackageLocation { get; set; }

        [XmlElement]
        public String BasePackageName { get; set; }

        [XmlElement]
        public String BaseSkeletalMesh { get; set; }

        [XmlElement]
        public String MorphSet { get; set; }

        [XmlElement]
        public _MorphemeNetworkIDs MorphemeNetwork { get; set; }

        [XmlAttribute]
        public Boolean IsVisible { get; set; }

        [XmlAttribute]
        public Int32 SortOrder { get; set; }

        /// <summary>
        /// Kept out of XML and out of the Native struct; set from the pack the style was loaded from.
        /// </summary>
        [XmlIgnore]
        public ContentPack.Pack ContentPack { get; set; }

        /// <summary>
        /// Hash is the ID alone.
        /// </summary>
        public override int GetHashCode()
        {
            return ID;
        }

        /// <summary>
        /// The four morpheme network IDs of a style; a struct, so two styles with the same IDs
        /// compare equal.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct _MorphemeNetworkIDs
        {
            [XmlAttribute]
            public Int32 ID1;
            [XmlAttribute]
            public Int32 ID2;
            [XmlAttribute]
            public Int32 ID3;
            [XmlAttribute]
            public Int32 ID4;
        };

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            /// <summary>
            /// Sizeof is left for the caller to set. Strings are truncated to 255 characters in
            /// their fixed 256-char buffers.
            /// </summary>
            public Int32	Sizeof;
            public Int32	ID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	Name;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	Icon;
            public Int32	AnimationSkeletonID;
            public Int32	ReactAnimationCategory;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	AnimSet;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	AnimTreeTemplate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	BasePackageLocation;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	BasePackageName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	BaseSkeletalMesh;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	MorphSet;
            public _MorphemeNetworkIDs	MorphemeNetwork;
            public Boolean	IsVisible;
        };

        /// <summary>
        /// SortOrder and ContentPack are not passed to the engine.
        /// </summary>
        public void ToNative(ref Style.Native native)
        {
            native.ID					= this.ID;
            native.Name					= this.Name;
            native.Icon					= this.Icon;
            native.AnimationSkeletonID	= this.AnimationSkeletonID;
            native.ReactAnimationCategory	= this.ReactAnimationCategory;
            native.AnimSet				= this.AnimSet;
            native.AnimTreeTemplate		= this.AnimTreeTemplate;
            native.BasePackageLocation	= this.BasePackageLocation;
            native.BasePackageName		= this.BasePackageName;
            native.BaseSkeletalMesh		= this.BaseSkeletalMesh;
            native.MorphSet				= this.MorphSet;
            native.MorphemeNetwork		= this.MorphemeNetwork;
            native.IsVisible			= this.IsVisible;
        }
    }
}
