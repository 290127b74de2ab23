/*
 * Holds item catalogue data as five lists shaped for XmlSerializer: categories, items, profiles,
 * meshes and groups.
 */
namespace Garvelix.Services.Data.Character
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class ItemData
    {
        /// <summary>
        /// Every list is created with the object, so a document lacking an element leaves that list
        /// empty rather than null; XmlArrayItem names the element used for each entry.
        /// </summary>
        [XmlArrayItem("ItemCategory")]
        public List<ItemCategory> Categories = new List<ItemCategory>();

        [XmlArrayItem("Item")]
        public List<Item> Items = new List<Item>();

        [XmlArrayItem("ItemProfile")]
        public List<ItemProfile> ItemProfiles = new List<ItemProfile>();

        [XmlArrayItem("ItemMesh")]
        public List<ItemMesh> ItemMeshes = new List<ItemMesh>();

        [XmlArrayItem("ItemGroup")]
        public List<ItemGroup> ItemGroups = new List<ItemGroup>();
    }
}
