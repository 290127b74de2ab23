using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.Animation
{
	/// <summary>
	/// Root of the animation XML. Each list is written as a wrapper element with repeated child
	/// elements.
	/// </summary>
	public class Data
	{
		[XmlArrayItem( "Category" )]
		public List<Category> Categories = new List<Category>();
		[XmlArrayItem( "Item" )]
		public List<Item> Items = new List<Item>();
		[XmlArrayItem( "State" )]
		public List<State> States = new List<State>();
		[XmlArrayItem( "KeepAliveState" )]
		public List<KeepAliveState> KeepAliveStates = new List<KeepAliveState>();
		[XmlArrayItem( "ItemDetail" )]
		public List<ItemDetail> ItemDetails = new List<ItemDetail>();
		[XmlArrayItem( "Mood" )]
		public List<Mood> Moods = new List<Mood>();
	};
};
