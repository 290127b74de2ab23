using System.Diagnostics;
using Garvelix.UI.Library;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.State
{
    /// <summary>
    /// Represents an application performance error.
    /// </summary>
    [DebuggerDisplay("ID = {ID}, Message = {Message}")]
    public class Error : BaseNotify
    {
        /// <summary>
        /// Gets or sets the unique identifier of the error.
        /// </summary>
        /// <value>The unique identifier of the error.</value>
        public ErrorID ID
        { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string Message
        { get; set; }

        /// <summary>
        /// Gets or sets the user string for non-fatal errors.
        /// </summary>
        /// <value>The user string to display to end users.</value>
        public string UserString
        { get; set; }

        /// <summary>
        /// Gets or sets the file associated with the error.
        /// </summary>
        /// <value>The file name.</value>
        public string FileName
        { get; set; }

        /// <summary>
        /// Gets or sets the line number of the error.
        /// </summary>
        /// <value>The line number.</value>
        public int LineNo
        { get; set; }

        /// <summary>
        /// Gets or sets the developer string.
        /// </summary>
        /// <value>The developer string.</value>
        public string DeveloperString
        { get; set; }

        /// <summary>
        /// Gets whether or not the error has developer info.
        /// </summary>
        /// <value><c>true</c> if the error has developer info; otherwise, <c>false</c>.</value>
        public bool HasDeveloperInfo
        {
            // Always false, whatever the developer fields hold.
            get { return false; }
        }

        /// <summary>
        /// Gets the icon to display for the error.
        /// </summary>
        /// <value>The icon to display.</value>
        public string Icon
        {
            // The icon path is built from the ErrorID's name, so every ID needs a matching .png
            // under /Resources/Dialogs/Error.
            get { return string.Format("/Resources/Dialogs/Error/{0}.png", ID); }
        }
    }
}
