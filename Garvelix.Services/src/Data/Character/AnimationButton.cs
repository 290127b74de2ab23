/*
 * Holds an ID, a skeleton ID and an animation name read from XML, and copies them into the packed
 * Unicode Native struct that ToNative fills for the engine, all but Sizeof.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data.Character
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class AnimationButton : BaseItem
    {
        /// <summary>
        /// IDs default to -1 so a missing attribute reads as unset.
        /// </summary>
        public AnimationButton()
        {
            ID = -1;
            SkeletonID = -1;
        }

        [XmlAttribute]
        public Int32 ID { get; set; }

        [XmlAttribute]
        public Int32 SkeletonID { get; set; }

        [XmlElement]
        public String Animation { get; set; }

        /// <summary>
        /// Hash is the ID alone; buttons left at -1 share one hash.
        /// </summary>
        public override int GetHashCode()
        {
            return ID;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct Native
        {
            public Int32	Sizeof;
            public Int32	ID;
            public Int32	SkeletonID;
            /// <summary>
            /// The animation name is cut to 255 characters plus a terminator in this fixed buffer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public String	Animation;
        };

        public void ToNative(ref AnimationButton.Native native)
        {
            native.ID			= this.ID;
            native.SkeletonID	= this.SkeletonID;
            native.Animation	= this.Animation;
        }
    }
}
