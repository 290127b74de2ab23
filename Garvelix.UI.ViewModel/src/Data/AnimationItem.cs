/*
 * Database item for an animation that holds a style ID, a category ID and an observable list of
 * detail entries. Both IDs are kept in change-notifying members that start at -1, and the list is
 * created empty in the constructor.
 */
using System.Collections.ObjectModel;
using Garvelix.UI.Library;
namespace Garvelix.UI.ViewModel.Data
{
    public class AnimationItem : BaseDatabaseItem
    {
        private NotifyMember<int> m_StyleID;

        private NotifyMember<int> m_CategoryID;


        public AnimationItem()
        {
            // The name string given to each NotifyMember matches the property that wraps it below.
            m_StyleID = new NotifyMember<int>(this, "StyleID", -1);
            m_CategoryID = new NotifyMember<int>(this, "CategoryID", -1);
            Details = new ObservableCollection<AnimationItemDetail>();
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


        public ObservableCollection<AnimationItemDetail> Details
        {
            get;
            // The setter is private, so callers change the contents of Details but cannot swap in
            // another collection.
            private set;
        }
    }
}
