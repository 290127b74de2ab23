/*
 * Holds the texture and sound categories and items as lists for XmlSerializer, where XmlArrayItem
 * names each element inside its list's element. Each list starts empty rather than null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.Asset
{
    public class Data
    {
        [XmlArrayItem("TextureCategory")]
        public List<TextureCategory> TextureCategories = new List<TextureCategory>();

        [XmlArrayItem("TextureItem")]
        public List<TextureItem> TextureItems = new List<TextureItem>();

        [XmlArrayItem("SoundCategory")]
        public List<SoundCategory> SoundCategories = new List<SoundCategory>();

        [XmlArrayItem("SoundItem")]
        public List<SoundItem> SoundItems = new List<SoundItem>();
        
        public Data() { ; }
    }
}
