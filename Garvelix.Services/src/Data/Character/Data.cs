/*
 * Root of the character XML: three lists, each item element named by its type, starting empty so
 * an absent section deserializes as an empty list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garvelix.Services.Data.Character
{
	public class Data
	{
		[XmlArrayItem( "Style" )]
		public List<Style> Styles = new List<Style>();
		[XmlArrayItem( "AnimationButton" )]
		public List<AnimationButton> AnimationButtons = new List<AnimationButton>();
		[XmlArrayItem( "DefaultProfile" )]
		public List<DefaultProfile> DefaultProfiles = new List<DefaultProfile>();
	};
};
