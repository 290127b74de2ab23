/*
 * Mirrors engine-side properties as view-model objects by subscribing in its constructor to
 * ApiManager events for property spawn, deletion, state, animation and value changes. A spawn
 * handler resolves the owner (an actor first, then a track block), finds or creates the named
 * group, builds the typed property and adds it to both the global AllProperties list and the
 * owner's own list. Change handlers find the property by ID, cast it to the expected type and
 * apply the new values between SuspendEngineSync and ResumeEngineSync. Events whose owner or
 * property cannot be found, or whose property has a different type, are ignored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Actors.Tracks;

using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;

namespace Garvelix.UI.ViewModel.Props
{
	public class PropertyManager : BaseNotify
	{
		/// <summary>
		/// Either manager may be null; GetOwner then skips it. The ApiManager subscriptions stay
		/// attached for the life of the process, since nothing in this class removes them.
		/// </summary>
		public PropertyManager(ActorManager actors, TrackManager tracks)
		{
			m_Actors = actors;
			m_Tracks = tracks;

			AllProperties = new ObservableCollection<BaseProperty>();

			ApiManager.OnBoolPropertySpawned += Api_OnBoolPropertySpawned;
			ApiManager.OnChoicePropertySpawned += Api_OnChoicePropertySpawned;
			ApiManager.OnColourPropertySpawned += Api_OnColourPropertySpawned;
			ApiManager.OnFloatPropertySpawned += Api_OnFloatPropertySpawned;
			ApiManager.OnRenderLayerPropertySpawned += Api_OnRenderLayerPropertySpawned;
			ApiManager.OnSoundPropertySpawned += Api_OnSoundPropertySpawned;
			ApiManager.OnStringPropertySpawned += Api_OnStringPropertySpawned;
			ApiManager.OnTexturePropertySpawned += Api_OnTexturePropertySpawned;
			ApiManager.OnTimePropertySpawned += Api_OnTimePropertySpawned;
			ApiManager.OnVectorPropertySpawned += Api_OnVectorPropertySpawned;
			ApiManager.OnVoidPropertySpawned += Api_OnVoidPropertySpawned;

			ApiManager.OnPropertyDeleted += Api_OnPropertyDeleted;
			ApiManager.OnPropertyStateChanged += Api_OnPropertyStateChanged;
			ApiManager.OnPropertyAnimationChanged += Api_OnPropertyAnimationChanged;

			ApiManager.OnBoolPropertyChanged += Api_OnBoolPropertyChanged;
			ApiManager.OnChoicePropertyChanged += Api_OnChoicePropertyChanged;
			ApiManager.OnColourPropertyChanged += Api_OnColourPropertyChanged;
			ApiManager.OnFloatPropertyChanged += Api_OnFloatPropertyChanged;
			ApiManager.OnRenderLayerPropertyChanged += Api_OnRenderLayerPropertyChanged;
			ApiManager.OnSoundPropertyChanged += Api_OnSoundPropertyChanged;
			ApiManager.OnStringPropertyChanged += Api_OnStringPropertyChanged;
			ApiManager.OnTexturePropertyChanged += Api_OnTexturePropertyChanged;
			ApiManager.OnTimePropertyChanged += Api_OnTimePropertyChanged;
			ApiManager.OnVectorPropertyChanged += Api_OnVectorPropertyChanged;
		}

		/// <summary>
		/// Actors are searched before track blocks, so an ID known to both resolves to the actor.
		/// The result is null when neither manager finds it.
		/// </summary>
		public IProperties GetOwner(string ownerID)
		{
			IProperties owner = null;

			if (m_Actors != null && owner == null)
				owner = m_Actors.GetActor(ownerID);

			if (m_Tracks != null && owner == null)
				owner = m_Tracks.GetBlock(ownerID);

			return owner;
		}

		public ObservableCollection<BaseProperty> AllProperties
		{
			get;
			private set;
		}

		/// <summary>
		/// Linear search of AllProperties; returns the first match or null, including for a null ID
		/// with no matching property.
		/// </summary>
		public BaseProperty GetProperty(string propertyID)
		{
			return AllProperties.FirstOrDefault(p => p.ID == propertyID);
		}

		/// <summary>
		/// Every spawn handler passes owner.AllProperties.Count taken before the add, so a property
		/// spawned onto an owner that already holds 3 properties receives 3.
		/// </summary>
		private void Api_OnBoolPropertySpawned(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, bool value, bool defaultValue)
		{
			IProperties owner = GetOwner(ownerID);
			if (owner != null)
			{
				PropertyGroup group = GetGroup(owner, groupLabel);

				var property = new BoolProperty(owner, propertyID, typeID, label, group, owner.AllProperties.Count, hasValue, hasDefaultValue, value, defaultValue); ;

				// Each property goes into two lists: the global one used for ID lookups here, and
				// the owner's list used by GetGroup and by the owner itself. Api_OnPropertyDeleted
				// removes it from both.
				AllProperties.Add(property);
				owner.AllProperties.Add(property);
			}
		}

		private void Api_OnChoicePropertySpawned(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, IEnumerable<string> choices, int selectedIndex, int defaultIndex)
		{
			IProperties owner = GetOwner(ownerID);
			if (owner != null)
			{
				PropertyGroup group = GetGroup(owner, groupLabel);
				ChoiceProperty property = new ChoiceProperty(owner, propertyID, typeID, label, group, owner.AllProperties.Count, hasValue, hasDefaultValue, choices, selectedIndex, defaultIndex);

				AllProperties.Add(property);
				owner.AllProperties.Add(property);
			}
		}

		private void Api_OnColourPropertySpawned(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, uint colour, uint defaultColour)
		{
			IProperties owner = GetOwner(ownerID);
			if (owner != null)
			{
				PropertyGroup group = GetGroup(owner, groupLabel);

				// The default colour argument is not passed on; only the current colour is wrapped
				// in a Colour.
				var property = new ColourProperty(owner, propertyID, typeID, label, group, owner.AllProperties.Count, hasValue, new Colour(colour)); ;

				AllProperties.Add(property);
				owner.AllProperties.Add(property);
			}
		}

		private void Api_OnFloatPropertySpawned(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, float min, float max, float value, float defaultValue, float unit0, float unit1, string symbol)
		{
			IProperties owner = GetOwner(ownerID);
			if (owner != null)
			{
				PropertyGroup group = GetGroup(owner, groupLabel);

				// A non-blank symbol selects MetricProperty, which also receives both unit values
				// and the symbol; a null, empty or whitespace symbol gives a plain FloatProperty.
				if (!String.IsNullOrWhiteSpace(symbol))
				{
					var property = new MetricProperty(owner, propertyID, typeID, label, group, hasValue, hasDefaultValue, min, max, value, defaultValue, unit0, unit1, symbol);

					AllProperties.Add(property);
					owner.AllProperties.Add(property);
				}
				else
				{
					var property = new FloatProperty(owner, propertyID, typeID, label, group, owner.AllProperties.Count, hasValue, hasDefaultValue, min, max, value, defaultValue);

					AllProperties.Add(property);
					owner.AllProperties.Add(property);
				}
			}
		}

		private void Api_OnRenderLayerPropertySpawned(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, string layerID, string defaultID)
		{
			IProperties owner = GetOwner(ownerID);
			if (owner != null)
			{
				PropertyGroup group = GetGroup(owner, groupLabel);

				var property = new RenderLayerProperty(owner, propertyID, typeID, label, group, owner.AllProperties.Count, hasValue, hasDefaultValue, layerID, defaultID);

				AllProperties.Add(property);
				owner.AllProperties.Add(property);
			}
		}

		private void Api_OnSoundPropertySpawned(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, string soundID, string defaultSoundID)
		{
			IProperties owner = GetOwner(ownerID);
			if (owner != null)
			{
				PropertyGroup group = GetGroup(owner, groupLabel);

				// The property starts with no Sound and is filled in by the callback once
				// CacheSound has the sound for soundID, so bindings see it change from null.
				var property = new SoundProperty(owner, propertyID, typeID, label, group, owner.AllProperties.Count, hasValue, null);

				AllProperties.Add(property);
				owner.AllProperties.Add(property);

				GarvelixViewModel.Instance.Sounds.CacheSound(soundID, (s) => property.Sound = s);
			}
		}

		private void Api_OnStringPropertySpawned(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, string value, string defaultValue)
		{
			IProperties owner = GetOwner(ownerID);
			if (owner != null)
			{
				PropertyGroup group = GetGroup(owner, groupLabel);

				var property = new StringProperty(owner, propertyID, typeID, label, group, owner.AllProperties.Count, hasValue, hasDefaultValue, value, defaultValue);

				AllProperties.Add(property);
				owner.AllProperties.Add(property);
			}
		}

		private void Api_OnTexturePropertySpawned(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, string textureID, string defaultTextureID)
		{
			IProperties owner = GetOwner(ownerID);
			if (owner != null)
			{
				PropertyGroup group = GetGroup(owner, groupLabel);

				var property = new TextureProperty(owner, propertyID, typeID, label, group, owner.AllProperties.Count, hasValue, textureID);

				AllProperties.Add(property);
				owner.AllProperties.Add(property);
			}
		}

		private void Api_OnTimePropertySpawned(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, int time, int defaultTime)
		{
			IProperties owner = GetOwner(ownerID);
			if (owner != null)
			{
				PropertyGroup group = GetGroup(owner, groupLabel);

				// Engine times are integer milliseconds, so 1500 becomes 1.5 seconds.
				var property = new TimeProperty(owner, propertyID, typeID, label, group, owner.AllProperties.Count, hasValue, hasDefaultValue, TimeSpan.FromMilliseconds(time), TimeSpan.FromMilliseconds(defaultTime));

				AllProperties.Add(property);
				owner.AllProperties.Add(property);
			}
		}

		private void Api_OnVectorPropertySpawned(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, float minX, float maxX, float x, float defaultX, float minY, float maxY, float y, float defaultY, float minZ, float maxZ, float z, float defaultZ)
		{
			IProperties owner = GetOwner(ownerID);
			if (owner != null)
			{
				PropertyGroup group = GetGroup(owner, groupLabel);

				// The final flag is true only for Scale properties whose three components are
				// exactly equal, for example (2, 2, 2) but not (1, 2, 1). The comparison is exact
				// float equality.
				var property = new VectorProperty(owner, propertyID, typeID, label, group, owner.AllProperties.Count, hasValue, hasDefaultValue, minX, maxX, x, defaultX, minY, maxY, y, defaultY, minZ, maxZ, z, defaultZ, (typeID == PropertyTypeID.Scale && (x == y && y == z)));

				AllProperties.Add(property);
				owner.AllProperties.Add(property);
			}
		}

		private void Api_OnVoidPropertySpawned(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel)
		{
			IProperties owner = GetOwner(ownerID);
			if (owner != null)
			{
				PropertyGroup group = GetGroup(owner, groupLabel);

				// A property with no value becomes a TriggerProperty, and its label is passed a
				// second time as the last argument.
				var property = new TriggerProperty(owner, propertyID, typeID, label, group, owner.AllProperties.Count, label);

				AllProperties.Add(property);
				owner.AllProperties.Add(property);
			}
		}

		/// <summary>
		/// The owner's list is cleared first, then the global list; an unknown ID does nothing.
		/// </summary>
		private void Api_OnPropertyDeleted(string propertyID)
		{
			BaseProperty property = GetProperty(propertyID);
			if (property != null)
			{
				IProperties owner = property.Owner;

				if (owner != null)
					owner.AllProperties.Remove(property);

				AllProperties.Remove(property);
			}
		}

		/// <summary>
		/// The four flags come from the engine, so they are applied while engine sync is suspended
		/// and resumed together afterwards.
		/// </summary>
		private void Api_OnPropertyStateChanged(string propertyID, bool isVisible, bool isEnabled, bool isReadOnly, bool isAnimatable)
		{
			BaseProperty property = GetProperty(propertyID);
			if (property != null)
			{
				property.SuspendEngineSync();
				property.IsVisible = isVisible;
				property.IsEnabled = isEnabled;
				property.IsReadOnly = isReadOnly;
				property.IsAnimatable = isAnimatable;
				property.ResumeEngineSync();
			}
		}

		private void Api_OnPropertyAnimationChanged(string propertyID, bool isAnimated, string initialPropertyID)
		{
			BaseProperty property = GetProperty(propertyID);
			if (property != null)
			{
				property.SuspendEngineSync();
				property.IsAnimated = isAnimated;
				// An ID that matches no property sets InitialProperty to null.
				property.InitialProperty = GetProperty(initialPropertyID);
				property.ResumeEngineSync();
			}
		}

		private void Api_OnBoolPropertyChanged(string propertyID, bool hasValue, bool value)
		{
			// The "as" cast makes an ID that belongs to another property type act like an unknown
			// ID.
			BoolProperty property = GetProperty(propertyID) as BoolProperty;
			if (property != null)
			{
				property.SuspendEngineSync();
				property.HasValue = hasValue;
				property.Value = value;
				property.ResumeEngineSync();
			}
		}

		private void Api_OnChoicePropertyChanged(string propertyID, bool hasValue, int selectedIndex)
		{
			ChoiceProperty property = GetProperty(propertyID) as ChoiceProperty;
			if (property != null)
			{
				property.SuspendEngineSync();
				property.HasValue = hasValue;
				property.SelectedIndex = selectedIndex;
				property.ResumeEngineSync();
			}
		}

		private void Api_OnColourPropertyChanged(string propertyID, bool hasValue, uint colour)
		{
			ColourProperty property = GetProperty(propertyID) as ColourProperty;
			if (property != null)
			{
				property.SuspendEngineSync();
				property.HasValue = hasValue;
				// The existing Colour object is updated in place through Rgb rather than replaced
				// with a new one.
				property.Colour.Rgb = colour;
				property.ResumeEngineSync();
			}
		}

		private void Api_OnFloatPropertyChanged(string propertyID, bool hasValue, float value)
		{
			FloatProperty property = GetProperty(propertyID) as FloatProperty;
			if (property != null)
			{
				property.SuspendEngineSync();
				property.HasValue = hasValue;
				// Engine updates go to EngineValue, not Value.
				property.EngineValue = value;
				property.ResumeEngineSync();
			}
		}

		private void Api_OnRenderLayerPropertyChanged(string propertyID, bool hasValue, string layerID)
		{
			RenderLayerProperty property = GetProperty(propertyID) as RenderLayerProperty;
			if (property != null)
			{
				property.SuspendEngineSync();
				// The render layer property applies hasValue and the layer ID itself through
				// OnChanged.
				property.OnChanged(hasValue, layerID);
				property.ResumeEngineSync();
			}
		}

		private void Api_OnSoundPropertyChanged(string propertyID, bool hasValue, string soundID)
		{
			SoundProperty property = GetProperty(propertyID) as SoundProperty;
			if (property != null)
			{
				// The sound is looked up before sync is suspended; whatever GetSound returns,
				// including null, is assigned.
				Sound sound = GarvelixViewModel.Instance.Sounds.GetSound(soundID);

				property.SuspendEngineSync();
				property.HasValue = hasValue;
				property.Sound = sound;
				property.ResumeEngineSync();
			}
		}

		private void Api_OnStringPropertyChanged(string propertyID, bool hasValue, string value)
		{
			StringProperty property = GetProperty(propertyID) as StringProperty;
			if (property != null)
			{
				property.SuspendEngineSync();
				property.HasValue = hasValue;
				property.Value = value;
				property.ResumeEngineSync();
			}
		}

		private void Api_OnTexturePropertyChanged(string propertyID, bool hasValue, string textureID)
		{
			TextureProperty property = GetProperty(propertyID) as TextureProperty;
			if (property != null)
			{
				property.SuspendEngineSync();
				property.HasValue = hasValue;
				property.TextureID = textureID;
				property.ResumeEngineSync();
			}
		}

		private void Api_OnTimePropertyChanged(string propertyID, bool hasValue, int time)
		{
			TimeProperty property = GetProperty(propertyID) as TimeProperty;
			if (property != null)
			{
				property.SuspendEngineSync();
				property.HasValue = hasValue;
				// Converts milliseconds the same way as the spawn handler, so 250 becomes a
				// quarter of a second.
				property.Time = TimeSpan.FromMilliseconds(time);
				property.ResumeEngineSync();
			}
		}

		private void Api_OnVectorPropertyChanged(string propertyID, bool hasValue, float x, float y, float z)
		{
			VectorProperty property = GetProperty(propertyID) as VectorProperty;
			if (property != null)
			{
				property.SuspendEngineSync();
				property.HasValue = hasValue;
				// The three components are assigned one after another while sync is suspended.
				property.X = x;
				property.Y = y;
				property.Z = z;
				property.ResumeEngineSync();
			}
		}

		/// <summary>
		/// Groups are shared through the properties that reference them, so a new group becomes
		/// findable once the spawn handler adds its first property. A new group's second argument
		/// counts the distinct groups already on the owner, with the null of ungrouped properties
		/// included. For example, properties in no group and in "A" give 2.
		/// </summary>
		private PropertyGroup GetGroup(IProperties owner, string groupLabel)
		{
			//Group label value of "" means group is top level so no group.
			if (String.IsNullOrWhiteSpace(groupLabel))
				return null;

			//Get a reference to an existing group if one has already been spawned.
			var group = owner.AllProperties.Where(x => x.Group != null && x.Group.Label == groupLabel).Select(x => x.Group).FirstOrDefault();

			//Create a group if we couldn't find an existing one.
			if (group == null)
				group = new PropertyGroup(groupLabel, owner.AllProperties.Select(x => x.Group).Distinct().Count());

			return group;
		}

		/// <summary>
		/// May be null; GetOwner checks both before using them.
		/// </summary>
		private ActorManager m_Actors;
		private TrackManager m_Tracks;
	}
}
