/*
 * Animation mood data item holding a skeleton ID (−1 until set), a collection of animation
 * categories, and expanded and selected flags for tree-style display, all starting false.
 */
using System.Collections.ObjectModel;

using Garvelix.Services.Api;
using Garvelix.UI.Library;

namespace Garvelix.UI.ViewModel.Data
{
    public class AnimationMood : BaseDatabaseItem
    {
        #region Construction

        public AnimationMood()
        {
            m_SkeletonID = new NotifyMember<int>(this, "SkeletonID", -1);

            // The collection is created once, and its setter is private, so bindings to Categories
            // keep the same instance; contents change only by adding or removing items.
            Categories = new ObservableCollection<AnimationCategory>();

            m_IsExpanded = new NotifyMember<bool>(this, "IsExpanded", false);
            m_IsSelected = new NotifyMember<bool>(this, "IsSelected", false);
        }

        #endregion

        #region Properties
        
        public int SkeletonID { get { return m_SkeletonID.Value; } set { m_SkeletonID.Value = value; } }

        public ObservableCollection<AnimationCategory> Categories { get; private set; }

        #endregion

        #region UI properties

        public bool IsExpanded { get { return m_IsExpanded.Value; } set { m_IsExpanded.Value = value; } }

        public bool IsSelected { get { return m_IsSelected.Value; } set { m_IsSelected.Value = value; } }

        #endregion

        #region Member variables

        NotifyMember<int> m_SkeletonID;
        NotifyMember<bool> m_IsExpanded, m_IsSelected;

        #endregion
    }
}
