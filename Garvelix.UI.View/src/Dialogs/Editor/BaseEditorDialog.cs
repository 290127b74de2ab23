using System;

using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.Library;

namespace Garvelix.UI.View.Dialogs.Editor
{
    /// <summary>
    /// Base for editor dialogs that report actor changes.
    /// </summary>
    public class BaseEditorDialog : BaseDialog
    {
        /// <summary>
        /// Raised when an actor is changed (a command has been executed).
        /// </summary>
        public event EventHandler Changed = delegate { };

        /// <summary>
        /// Raises the Changed event.
        /// </summary>
        protected void RaiseChanged()
        {
            this.Changed(this, EventArgs.Empty);
        }
    }
}
