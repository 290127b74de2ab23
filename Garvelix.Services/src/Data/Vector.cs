/*
 * A three-component float vector that XmlSerializer reads and writes.
 */
namespace Garvelix.Services.Data
{
    using System.Xml.Serialization;

    public class Vector
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; the components then start at
        /// 0.
        /// </summary>
        public Vector()
        {
        }

        public Vector(float x, float y, float z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }

        /// <summary>
        /// Each component is written as an XML attribute rather than a child element.
        /// </summary>
        [XmlAttribute]
        public float X { get; set; }

        [XmlAttribute]
        public float Y { get; set; }

        [XmlAttribute]
        public float Z { get; set; }
    }
}
