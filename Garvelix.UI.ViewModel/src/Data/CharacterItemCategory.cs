/*
 * Describes a category of character items with a style ID, a none-item ID and a socket name, each
 * held in a notifying member. It can also flatten a list of categories one level deep.
 */
using System.Collections.Generic;
using Garvelix.UI.Library;

namespace Garvelix.UI.ViewModel.Data
{
    using Services.Api;

    [System.Diagnostics.DebuggerDisplay("Label = {Label}, StyleID = {StyleID}, ID = {ID}")]
    public class CharacterItemCategory : Category<CharacterItem>
    {
        public CharacterItemCategory()
        {
            // Both IDs start at -1 and the socket name starts at null until they are assigned.
            m_StyleID = new NotifyMember<int>(this, "StyleID", -1);
            m_NoneItemID = new NotifyMember<int>(this, "NoneItemID", -1);
            m_SocketName = new NotifyMember<string>(this, "SocketName", null);
        }

        public int StyleID
        {
            get { return m_StyleID.Value; }
            set { m_StyleID.Value = value; }
        }
        private NotifyMember<int> m_StyleID;

        public int NoneItemID
        {
            get { return m_NoneItemID.Value; }
            set { m_NoneItemID.Value = value; }
        }
        NotifyMember<int> m_NoneItemID;

        public string SocketName
        {
            get { return m_SocketName.Value; }
            set { m_SocketName.Value = value; }
        }
        private NotifyMember<string> m_SocketName;

        /// <summary>
        /// Lazily yields each category followed by its direct subcategories only. For roots A (with
        /// children A1 and A2) and B it gives A, A1, A2, B, and anything below A1 is left out. A
        /// subcategory of another type throws InvalidCastException at the cast.
        /// </summary>
        public static IEnumerable<CharacterItemCategory> Flatten(IEnumerable<CharacterItemCategory> categories)
        {
            foreach (var category in categories)
            {
                yield return category;

                foreach (var subCategory in category.Categories)
                    yield return (CharacterItemCategory)subCategory;
            }
        }
    }
}
