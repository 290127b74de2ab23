/*
 * Holds two integer identifiers for a database item. Each is stored in a Library.NotifyMember that
 * is created with this object, the property's name and -1, and each property reads and writes that
 * member's Value.
 */
namespace Garvelix.UI.ViewModel.Data
{
    public class AnimationItemDetail : BaseDatabaseItem
    {
        private Library.NotifyMember<int> m_AnimationID = null;
        private Library.NotifyMember<int> m_StateID = null;

        public AnimationItemDetail()
        {
            m_AnimationID = new Library.NotifyMember<int>(this, "AnimationID", -1);
            m_StateID = new Library.NotifyMember<int>(this, "StateID", -1);
        }

        public int AnimationID
        {
            get { return m_AnimationID.Value; }
            set { m_AnimationID.Value = value; }
        }

        public int StateID
        {
            get { return m_StateID.Value; }
            set { m_StateID.Value = value; }
        }
    }
}
