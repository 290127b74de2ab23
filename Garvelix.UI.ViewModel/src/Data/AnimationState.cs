using Garvelix.Services.Api;
using Garvelix.UI.Library;

namespace Garvelix.UI.ViewModel.Data
{
	/// <summary>
	/// Represents the state of an animation in an
	/// actor in the Garvelix environment.
	/// </summary>
	public class AnimationState : BaseDatabaseItem
	{
		#region Fields

		private NotifyMember<int> m_SkeletonID;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs the animation state.
		/// </summary>
		public AnimationState()
		{
			// Starts at -1 until a skeleton is assigned; bindings are told of changes through the
			// "SkeletonID" name.
			m_SkeletonID = new NotifyMember<int>(this, "SkeletonID", -1);
		}

		#endregion

		#region Properties

		/// <summary>
		/// ID of the skeleton responsible for this animation.
		/// </summary>
		public int SkeletonID
		{
			get { return m_SkeletonID.Value; }
			set { m_SkeletonID.Value = value; }
		}

		#endregion
	}
}
