/*
 * Turns an action string such as "anim:12" or "file:name" into a button model. Its label, icon and
 * mood text come from the animation items, categories, moods and states held by
 * ServiceManager.Service. Parse is the entry point, and ID rebuilds the same "kind:value" form
 * from Action plus Index or FileName. CanPlay and IsPlaying test the button against a Character's
 * style and its current animation, and StatesLabel is worked out on first read. The bindable
 * properties keep their values in NotifyMember fields created by the constructor, while Action,
 * Index and FileName are plain auto-properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Garvelix.Services.Api;
using Garvelix.Services.Data;
using Garvelix.Services.Data.Animation;
using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Data;

namespace Garvelix.UI.ViewModel.Animation
{
    public class AnimButton : BaseDatabaseItem
    {
        #region Constructors

        /// <summary>
        /// Never returns null. A null, blank or unmatched string gives Action None, Index -1, the
        /// localised "none" label and the "UIResources.anim_none" icon. An unknown action word also
        /// gives None and the fallbacks, but keeps the parsed Index.
        /// </summary>
        public static AnimButton Parse(string actionString)
        {
            var action = Actions.None;
            string id = null;
            int index = -1;
            string fileName = null;
            string label = null;
            string icon = null;
            string moodLabel = null;
            bool showMoodLabel = false;
            if (!String.IsNullOrWhiteSpace(actionString))
            {
                // The action group is greedy, so the split falls at the last colon: "anim:12"
                // gives action "anim" and id "12", while "a:b:3" gives action "a:b" and id "3".
                var match = ms_Expression.Match(actionString);
                if (match.Success)
                {
                    if (match.Groups["id"].Success)
                    {
                        id = match.Groups["id"].Value;
                        // A non-numeric id, as most file names are, makes TryParse leave index at
                        // 0, while the text itself is still kept in id.
                        Int32.TryParse(id, out index);
                    }
                    switch (match.Groups["action"].Value)
                    {
                        // Follows the item, then its category, then the category's mood. A missing
                        // link leaves every later value null, so the fallback label or icon below
                        // is used.
                        case "anim":
                            {
                                action = Actions.Anim;
                                var item = GetAnimationItem(index);
                                var category = (item != null) ? GetAnimationCategory(item.CategoryID) : null;
                                label = (item != null) ? item.Name : null;
                                icon = (category != null) ? category.Icon : null;
                                var mood = (category != null) ? GetAnimationMood(category.MoodID) : null;
                                moodLabel = (mood != null) ? mood.Name : null;
                                showMoodLabel = (mood != null) ? mood.DrawText : false;
                                break;
                            }
                        case "state":
                            {
                                action = Actions.State;
                                var state = GetAnimationState(index);
                                label = (state != null) ? state.Name : null;
                                icon = (state != null) ? state.Icon : null;
                                break;
                            }
                        // Here the id is a category ID rather than an item ID, so the label comes
                        // from the category itself and the mood from that category.
                        case "random":
                            {
                                action = Actions.Random;
                                var category = GetAnimationCategory(index);
                                label = (category != null) ? category.Name : null;
                                icon = (category != null) ? category.Icon : null;
                                var mood = (category != null) ? GetAnimationMood(category.MoodID) : null;
                                moodLabel = (mood != null) ? mood.Name : null;
                                showMoodLabel = (mood != null) ? mood.DrawText : false;
                                break;
                            }
                        // The id text is used unparsed as both label and file name. The icon stays
                        // null, so the default icon is used.
                        case "file":
                            {
                                action = Actions.File;
                                label = id;
                                icon = null;
                                fileName = id;
                                break;
                            }
                    }
                }
            }
            // The object initializer runs after the constructor, so the NotifyMember fields behind
            // MoodLabel and ShowMoodLabel already exist when they are assigned. A blank label or
            // icon is replaced by its fallback here.
            var animButton = new AnimButton()
            {
                Label = String.IsNullOrWhiteSpace(label) ? ApiManager.Localise("UIDirectCharacterActionsDialog", "ITEM_NONE") : label,
                Icon = String.IsNullOrWhiteSpace(icon) ? "UIResources.anim_none" : icon,
                MoodLabel = moodLabel,
                ShowMoodLabel = showMoodLabel,
                Action = action,
                Index = index,
                FileName = fileName,
            };
            return animButton;
        }

        /// <summary>
        /// Each NotifyMember field must be created here, before any property reads or writes it,
        /// because the getters and setters dereference these fields directly.
        /// </summary>
        public AnimButton()
        {
            m_CategoryLabel = new NotifyMember<string>(this, () => CategoryLabel);
            m_MoodLabel = new NotifyMember<string>(this, () => MoodLabel);
            m_ShowMoodLabel = new NotifyMember<bool>(this, () => ShowMoodLabel);
            m_StatesLabel = new NotifyMember<string>(this, () => StatesLabel);
            m_IsEnabled = new NotifyMember<bool>(this, () => IsEnabled);
            m_IsHighlighted = new NotifyMember<bool>(this, () => IsHighlighted);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Rebuilds the parse form. Since Index is an int, Parse("anim:007").ID gives "anim:7".
        /// File uses FileName, and None gives null.
        /// </summary>
        public string ID
        {
            get
            {
                switch (Action)
                {
                    case Actions.Anim:
                        return String.Format("anim:{0}", Index);
                    case Actions.State:
                        return String.Format("state:{0}", Index);
                    case Actions.Random:
                        return String.Format("random:{0}", Index);
                    case Actions.File:
                        return String.Format("file:{0}", FileName);
                    default:
                        return null;
                }
            }
        }

        public Actions Action
        {
            get;
            set;
        }

        public int Index
        {
            get;
            set;
        }

        public string FileName
        {
            get;
            set;
        }

        public string CategoryLabel
        {
            get { return m_CategoryLabel.Value; }
            set { m_CategoryLabel.Value = value; }
        }

        public string MoodLabel
        {
            get { return m_MoodLabel.Value; }
            set { m_MoodLabel.Value = value; }
        }

        public bool ShowMoodLabel
        {
            get { return m_ShowMoodLabel.Value; }
            set { m_ShowMoodLabel.Value = value; }
        }

        /// <summary>
        /// Worked out lazily on a read while the stored value is null. Random caches an empty
        /// string, State copies Label, and Anim lists the item's state names via
        /// GetStateLabelByAnimID. File, None and an Anim whose item is missing leave it null, so
        /// the lookup repeats on each read. Assigning null forces a recompute.
        /// </summary>
        public string StatesLabel
        {
            get
            {
                if (m_StatesLabel.Value == null)
                {
                    switch (Action)
                    {
                        case Actions.Random:
                            {
                                StatesLabel = String.Empty;
                                break;
                            }
                        case Actions.Anim:
                            {
                                var item = GetAnimationItem(Index);
                                StatesLabel = (item != null) ? GetStateLabelByAnimID(item.ID) : null;
                                break;
                            }
                        case Actions.State:
                            {
                                StatesLabel = Label;
                                break;
                            }
                    }
                }
                return m_StatesLabel.Value;
            }
            set { m_StatesLabel.Value = value; }
        }

        public bool IsEnabled
        {
            get { return m_IsEnabled.Value; }
            set { m_IsEnabled.Value = value; }
        }

        public bool IsHighlighted
        {
            get { return m_IsHighlighted.Value; }
            set { m_IsHighlighted.Value = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Anim needs a detail in the character's style for this animation ID whose StateID equals
        /// the current state, and Random needs any item in this category with such a detail. For
        /// example, with current state 3 and details for Index in states {1, 3}, Anim gives true.
        /// File and State are always playable, while None and a null character are not.
        /// </summary>
        public bool CanPlay(Character character)
        {
            if (character == null)
                return false;

            switch (Action)
            {
                case Actions.Anim:
                    {
                        var state = character.GetCurrentAnimationState();
                        var details = character.Style.AnimationDetails.Where(d => d.AnimationID == Index);
                        if ((state != null) && (details != null))
                        {
                            foreach (var detail in details)
                            {
                                if ((detail != null) && (detail.StateID == state.ID))
                                {
                                    return true;
                                }
                            }
                        }
                        return false;
                    }
                case Actions.Random:
                    {
                        var state = character.GetCurrentAnimationState();
                        var items = character.Style.AnimationItems.Where(i => i.CategoryID == Index);
                        if ((state != null) && (items != null))
                        {
                            foreach (var item in items)
                            {
                                foreach (var detail in item.Details)
                                {
                                    if (detail.StateID == state.ID)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        return false;
                    }
                case Actions.File:
                case Actions.State:
                    {
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Compares Index with what the character is doing now: the current detail's AnimationID
        /// for Anim, the current category ID for Random and the current state ID for State. File
        /// and None give false.
        /// </summary>
        public bool IsPlaying(Character character)
        {
            if (character == null)
                return false;

            switch (Action)
            {
                case Actions.Anim:
                    {
                        var detail = character.CurrentAnimationDetail;
                        return (detail != null) && (detail.AnimationID == Index);
                    }
                case Actions.Random:
                    {
                        var category = character.GetCurrentAnimationCategory();
                        return (category != null) && (category.ID == Index);
                    }
                case Actions.State:
                    {
                        var state = character.GetCurrentAnimationState();
                        return (state != null) && (state.ID == Index);
                    }
            }
            return false;
        }

        /// <summary>
        /// Collects the states used by every detail of animation item id, sorts them by name with
        /// String.Compare and joins them with ", ". For example, details in states "Stand", "Sit"
        /// and "Stand" give "Sit, Stand". An item with no details gives an empty string.
        /// </summary>
        public static string GetStateLabelByAnimID(int id)
        {
            var details = GetAnimationDetailsByItemID(id);
            var states = new List<Garvelix.Services.Data.Animation.State>();
            foreach (var detail in details)
            {
                var state = GetAnimationState(detail.StateID);
                // Skips repeats, since many details can share one state. An unknown StateID gives
                // null, which is skipped.
                if ((state != null) && !states.Contains(state))
                {
                    states.Add(state);
                }
            }
            states.Sort((x, y) => String.Compare(x.Name, y.Name));
            var builder = new StringBuilder();
            foreach (var state in states)
            {
                if (builder.Length > 0)
                {
                    builder.Append(", ");
                }
                builder.Append(state.Name);
            }
            return builder.ToString();
        }

        #endregion

        #region Static

        /// <summary>
        /// None marks a string that did not parse to a known kind, and ID returns null for it.
        /// </summary>
        public enum Actions
        {
            None,
            Anim,
            State,
            Random,
            File,
        }

        /// <summary>
        /// Each lookup scans the service collection on every call and returns null when no entry
        /// has the ID.
        /// </summary>
        private static Mood GetAnimationMood(int id)
        {
            return ServiceManager.Service.AnimationMoods.FirstOrDefault(m => m.ID == id);
        }

        private static Category GetAnimationCategory(int id)
        {
            return ServiceManager.Service.AnimationCategories.FirstOrDefault(c => c.ID == id);
        }

        private static Item GetAnimationItem(int id)
        {
            return ServiceManager.Service.AnimationItems.FirstOrDefault(i => i.ID == id);
        }

        private static Garvelix.Services.Data.Animation.State GetAnimationState(int id)
        {
            return ServiceManager.Service.AnimationStates.FirstOrDefault(s => s.ID == id);
        }

        private static IEnumerable<ItemDetail> GetAnimationDetailsByItemID(int id)
        {
            return ServiceManager.Service.AnimationItemDetails.Where(d => d.AnimationID == id);
        }

        /// <summary>
        /// Shared by all Parse calls. The action group may be empty, as in ":5", but id needs at
        /// least one character.
        /// </summary>
        private static Regex ms_Expression = new Regex(@"^(?<action>.*):(?<id>.+)$", RegexOptions.Compiled);

        #endregion

        #region Private

        /// <summary>
        /// Backing stores for the bindable properties, each created once in the constructor.
        /// </summary>
        private NotifyMember<string> m_CategoryLabel;
        private NotifyMember<string> m_MoodLabel;
        private NotifyMember<bool> m_ShowMoodLabel;
        private NotifyMember<string> m_StatesLabel;
        private NotifyMember<bool> m_IsEnabled;
        private NotifyMember<bool> m_IsHighlighted;

        #endregion
    }
}
