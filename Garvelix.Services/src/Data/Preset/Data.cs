using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.Preset
{
    /// <summary>
    /// Holds preset items, scene categories and scene items as lists for XmlSerializer, each
    /// starting empty rather than null.
    /// </summary>
    public class Data {
        [XmlArrayItem("Item")]
        public List<Item> Items = new List<Item>();

        [XmlArrayItem("SceneCategory")]
        public List<SceneCategory> SceneCategories = new List<SceneCategory>();

        [XmlArrayItem("SceneItem")]
        public List<SceneItem> SceneItems = new List<SceneItem>();
        
        public Data() {}
    }
}
