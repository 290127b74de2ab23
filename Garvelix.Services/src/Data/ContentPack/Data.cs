using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.ContentPack
{
    /// <summary>
    /// Root of the content XML: the catalogue of packs, and for each kind of content the items
    /// with the pack that brings them. Character items also carry their style as OwnerID.
    /// </summary>
    public class Data
    {
        [XmlArrayItem("ContentPack")]
        public List<Pack> ContentPacks = new List<Pack>();

        [XmlArrayItem("Item")]
        public List<Item> CharacterStyles = new List<Item>();

        [XmlArrayItem("Item")]
        public List<Item> CharacterItems = new List<Item>();

        [XmlArrayItem("Item")]
        public List<Item> Props = new List<Item>();

        [XmlArrayItem("Item")]
        public List<Item> Backdrops = new List<Item>();

        [XmlArrayItem("Item")]
        public List<Item> Lights = new List<Item>();

        [XmlArrayItem("Item")]
        public List<Item> Effects = new List<Item>();

        [XmlArrayItem("Item")]
        public List<Item> Presets = new List<Item>();

        [XmlArrayItem("Item")]
        public List<Item> PresetScenes = new List<Item>();

        [XmlArrayItem("Item")]
        public List<Item> Textures = new List<Item>();

        [XmlArrayItem("Item")]
        public List<Item> SoundEffects = new List<Item>();
    }
}
