/*
 * Wraps another ICommand with presentation settings (a label and the default, cancel, primary and
 * visible flags), all stored as dependency properties so they can be bound or styled. CanExecute
 * and Execute forward to the wrapped Command, treating a missing command as not executable and as
 * a no-op. Nothing here raises CanExecuteChanged, not even when Command is replaced, so refreshing
 * availability is left to WPF's CommandManager.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Garvelix.UI.Library.Commands
{
    [System.Diagnostics.DebuggerDisplay("Label = {Label}, IsDefault = {IsDefault}, IsCancel = {IsCancel}, IsPrimary = {IsPrimary}, IsVisible = {IsVisible}")]
    public class ButtonCommand : DependencyObject, ICommand
    {
        #region Constructors

        public ButtonCommand()
        {
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Subscribers are handed straight to CommandManager.RequerySuggested, so they are notified
        /// whenever WPF suggests a general requery rather than when this object changes.
        /// CommandManager keeps only weak references to these handlers, so the subscriber has to
        /// keep its delegate alive.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns false while Command is unset; otherwise the wrapped command answers for the same
        /// parameter.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return (null != Command && Command.CanExecute(parameter));
        }

        /// <summary>
        /// Without a wrapped command the call is ignored instead of throwing.
        /// </summary>
        public void Execute(object parameter)
        {
            if (null != Command)
            {
                Command.Execute(parameter);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Replacing this value fires no notification of its own; bound controls pick up the new
        /// command's state at the next requery.
        /// </summary>
        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        public string Label
        {
            get
            {
                return (string)GetValue(LabelProperty);
            }
            set
            {
                SetValue(LabelProperty, value);
            }
        }

        public bool IsDefault
        {
            get
            {
                return (bool)GetValue(IsDefaultProperty);
            }
            set
            {
                SetValue(IsDefaultProperty, value);
            }
        }

        public bool IsCancel
        {
            get
            {
                return (bool)GetValue(IsCancelProperty);
            }
            set
            {
                SetValue(IsCancelProperty, value);
            }
        }

        public bool IsPrimary
        {
            get
            {
                return (bool)GetValue(IsPrimaryProperty);
            }
            set
            {
                SetValue(IsPrimaryProperty, value);
            }
        }

        public bool IsVisible
        {
            get
            {
                return (bool)GetValue(IsVisibleProperty);
            }
            set
            {
                SetValue(IsVisibleProperty, value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the label, which is null until one is set because the Label metadata defaults to
        /// null.
        /// </summary>
        public override string ToString()
        {
            return Label;
        }

        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty CommandProperty =
           DependencyProperty.Register(
                "Command",
                typeof(ICommand),
                typeof(ButtonCommand),
                new PropertyMetadata(null));

        public static readonly DependencyProperty LabelProperty =
           DependencyProperty.Register(
                "Label",
                typeof(string),
                typeof(ButtonCommand),
                new PropertyMetadata(null));

        public static readonly DependencyProperty IsDefaultProperty =
           DependencyProperty.Register(
                "IsDefault",
                typeof(bool),
                typeof(ButtonCommand),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsCancelProperty =
           DependencyProperty.Register(
                "IsCancel",
                typeof(bool),
                typeof(ButtonCommand),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsPrimaryProperty =
           DependencyProperty.Register(
                "IsPrimary",
                typeof(bool),
                typeof(ButtonCommand),
                new PropertyMetadata(false));

        /// <summary>
        /// IsVisible is the only flag that defaults to true, so a newly created command is visible
        /// but is neither default, cancel nor primary.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty =
           DependencyProperty.Register(
                "IsVisible",
                typeof(bool),
                typeof(ButtonCommand),
                new PropertyMetadata(true));

        #endregion
    }
}
