using System;

namespace Garvelix.UI.ViewModel.Events
{
    /// <summary>
    /// Carries either a progress init (title, text, cancel text) or a progress update (percentage,
    /// fade); the constructor used decides which fields are set, and the others keep their
    /// defaults.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Progress Init (with or without Value)
        /// </summary>
        /// <param name="title">The initial title text</param>
        /// <param name="text">The initial progress text</param>
        /// <param name="cancelText">The initial cancel text</param>
        public ProgressEventArgs(string title, string text, string cancelText)
        {
            Title = title;
            Text = text;
            CancelText = cancelText;
        }

        /// <summary>
        /// Progress Update
        /// </summary>
        /// <param name="percentage">The current progress percentage (0.0 to 100.0)</param>
        /// <param name="fade">The amount to fade (0.0 to 1.0)</param>
        public ProgressEventArgs(double percentage, double fade)
        {
            // Only percentage and fade are set here, so Title, Text and CancelText stay null for
            // an update.
            Percentage = percentage;
            Fade = fade;
        }

        /// <summary>
        /// The progress title text.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// The progress text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The cancel/okay button text.
        /// </summary>
        public string CancelText { get; set; }

        /// <summary>
        /// The progress percentage (0 to 100).
        /// </summary>
        public double Percentage { get; set; }

        /// <summary>
        /// The amount to fade (0.0 to 1.0), depending on whether this is a Progress Init or Progress Update.
        /// </summary>
        public double Fade { get; set; }
    }
}
