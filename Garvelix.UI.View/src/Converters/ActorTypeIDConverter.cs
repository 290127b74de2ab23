/*
 * Picks one of eleven settable objects for an ActorTypeID, for use as a binding converter. The
 * nine character-part IDs from Tatoo to Jewelry all share CharacterProperties. Any other ID, a
 * value of another type, or null gives ObjectProperties. A property left unset makes Convert
 * return null for its IDs.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace Garvelix.UI.View.Converters
{
	/* This converter converts ActorTypeIDs into DataTemplate Types */
	public class ActorTypeIDConverter : IValueConverter
	{
		/// <summary>
		/// Each property holds the object returned for its ID; they are plain auto-properties that
		/// raise no change notification.
		/// </summary>
		public object Character { get; set; }
		public object Camera { get; set; }
		public object Light { get; set; }
		public object Prop { get; set; }
		public object Backdrop { get; set; }
		public object Effect { get; set; }
		public object Group { get; set; }
		public object ImportedProp { get; set; }
		public object ImportedCharacter { get; set; }
		public object CharacterProperties { get; set; }
		public object ObjectProperties { get; set; }

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is Garvelix.Services.Api.ActorTypeID)
			{
				switch ((Garvelix.Services.Api.ActorTypeID)value)
				{
					case Garvelix.Services.Api.ActorTypeID.Character:					return Character;
					case Garvelix.Services.Api.ActorTypeID.Camera:					return Camera;
					case Garvelix.Services.Api.ActorTypeID.Light:						return Light;
					case Garvelix.Services.Api.ActorTypeID.Prop:						return Prop;
					case Garvelix.Services.Api.ActorTypeID.Backdrop:					return Backdrop;
					case Garvelix.Services.Api.ActorTypeID.Effect:					return Effect;
					case Garvelix.Services.Api.ActorTypeID.Group:						return Group;
					case Garvelix.Services.Api.ActorTypeID.ImportedProp:				return ImportedProp;
					case Garvelix.Services.Api.ActorTypeID.ImportedCharacter:		return ImportedCharacter;
					case Garvelix.Services.Api.ActorTypeID.Tatoo:						return CharacterProperties;
					case Garvelix.Services.Api.ActorTypeID.Skin:						return CharacterProperties;
					case Garvelix.Services.Api.ActorTypeID.Headwear:					return CharacterProperties;
					case Garvelix.Services.Api.ActorTypeID.Bottomwear:				return CharacterProperties;
					case Garvelix.Services.Api.ActorTypeID.Chestwear:					return CharacterProperties;
					case Garvelix.Services.Api.ActorTypeID.EyeFeature:				return CharacterProperties;
					case Garvelix.Services.Api.ActorTypeID.AccessoryFeature:			return CharacterProperties;
					case Garvelix.Services.Api.ActorTypeID.BodyFeature:				return CharacterProperties;
					case Garvelix.Services.Api.ActorTypeID.Jewelry:					return CharacterProperties;
					default:														return ObjectProperties;
				}
			}
			return ObjectProperties;
		}

		/// <summary>
		/// Always returns null; nothing is mapped back to an ActorTypeID.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
