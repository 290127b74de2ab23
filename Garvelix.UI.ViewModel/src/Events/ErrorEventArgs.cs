using System;
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.ViewModel.Events
{
    /// <summary>
    /// Represents event args relating to an application performance error.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorEventArgs"/> class.
        /// </summary>
        /// <param name="error">The error to initialise with.</param>
        public ErrorEventArgs(Error error)
        {
            // The error is stored as given; a null value is not checked here.
            Error = error;
        }

        /// <summary>
        /// Gets or sets the performance error in the event args.
        /// </summary>
        /// <value>The performance error.</value>
        public Error Error
        { get; set; }
    }
}
