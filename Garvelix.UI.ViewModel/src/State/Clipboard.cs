using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.Services.Api;


namespace Garvelix.UI.ViewModel.State
{
    /// <summary>
    /// The Clipboard manages the cut, copy and paste of Actors.
    /// </summary>
    public class Clipboard : BaseNotify
    {
        public Clipboard()
        {
            m_CanPaste = new NotifyMember<bool>(this, "CanPaste");
            // Subscribes to a static event that is never detached in this class, so the engine's
            // clipboard event keeps each instance alive.
            ApiManager.OnClipboardChanged += new ApiManager.OnClipboardChangedDelegate(Api_OnClipboardChanged);
        }

        #region Public methods

        /// <summary>
        /// Cut command.
        /// </summary>
        public void Cut(Actor actor)
        {
            // A null actor, an actor that refuses cutting, or an API that is not ready all make
            // this a no-op.
            if (actor != null && actor.CanCut && ApiManager.IsInitialised)
            {
                ApiManager.CutActor(actor.ID);
            }
        }


        /// <summary>
        /// Copy command.
        /// </summary>
        public void Copy(Actor actor)
        {
            if (actor != null && actor.CanCopy && ApiManager.IsInitialised)
            {
                ApiManager.CopyActor(actor.ID);
            }
        }


        /// <summary>
        /// Paste command.
        /// </summary>
        public void Paste()
        {
            // Whether there is anything to paste is left to the engine; CanPaste is only the UI's
            // mirror of it.
            if (ApiManager.IsInitialised)
            {
                ApiManager.Paste();
            }
        }


        /// <summary>
        /// Indicates whether an Actor can be cut.
        /// </summary>
        public bool CanCut(Actor actor)
        {
            // Unlike Cut, this ignores whether the API is ready, so it can return true while Cut
            // would still do nothing.
            if (actor != null && actor.CanCut)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Indicates whether an Actor can be copied.
        /// </summary>
        public bool CanCopy(Actor actor)
        {
            if (actor != null && actor.CanCopy)
            {
                return true;
            }
            return false;
        }


        public bool CanPaste
        {
            get { return m_CanPaste.Value; }
            private set { m_CanPaste.Value = value; }
        }
        private readonly NotifyMember<bool> m_CanPaste;
        #endregion

        /// <summary>
        /// Only the paste state is kept; cut and copy availability are worked out per actor by
        /// CanCut and CanCopy.
        /// </summary>
        private void Api_OnClipboardChanged(bool canCut, bool canCopy, bool canPaste)
        {
            CanPaste = canPaste;
        }
    }
}
