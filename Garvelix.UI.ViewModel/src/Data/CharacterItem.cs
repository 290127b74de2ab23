/*
 * Database item for a character that holds a style ID and a category ID. Each ID is stored in a
 * NotifyMember created with this item as owner, the property name and -1 as its start value. The
 * properties only read and write that member's Value.
 */
using System.Diagnostics;
using Garvelix.UI.Library;
namespace Garvelix.UI.ViewModel.Data
{
    /// <summary>
    /// The debugger shows the label, both IDs and the ID on one line.
    /// </summary>
    [DebuggerDisplay("Label = {Label}, StyleID = {StyleID}, CategoryID = {CategoryID}, ID = {ID}")]
    public class CharacterItem : BaseDatabaseItem
    {
        private NotifyMember<int> m_StyleID;

        private NotifyMember<int> m_CategoryID;


        public CharacterItem()
        {
            m_StyleID = new NotifyMember<int>(this, "StyleID", -1);
            m_CategoryID = new NotifyMember<int>(this, "CategoryID", -1);
        }


        public int StyleID
        {
            get
            {
                return m_StyleID.Value;
            }
            set
            {
                m_StyleID.Value = value;
            }
        }

        public int CategoryID
        {
            get
            {
                return m_CategoryID.Value;
            }
            set
            {
                m_CategoryID.Value = value;
            }
        }
    }
}
