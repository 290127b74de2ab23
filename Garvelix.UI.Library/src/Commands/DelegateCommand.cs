/*
 * Adapts plain delegates to ICommand, in an untyped form that receives the raw parameter and a
 * generic form that converts it to T. Both keep every CanExecuteChanged subscriber in a private
 * delegate chain. When automatic requery is on, they also register the same handlers with
 * CommandManager.RequerySuggested, so subscribers hear about both manual and WPF-driven refreshes.
 * Switching AutoCanExecuteRequery later moves the subscribers already collected onto or off that
 * global event. RaiseCanExecuteChanged notifies only the private chain, and only when a
 * can-execute delegate exists.
 */
using System;
using System.Windows.Input;

namespace Garvelix.UI.Library.Commands
{
    public class DelegateCommand : ICommand
    {
        #region Constructors

        /// <summary>
        /// Overloads without a can-execute delegate pass false for automatic requery, because an
        /// always-true answer never needs refreshing; the overloads that take one pass true.
        /// </summary>
        public DelegateCommand(Action executeHandler)
            : this(executeHandler, null, false)
        {
        }

        public DelegateCommand(Action<object> executeHandler)
            : this(executeHandler, null, false)
        {
        }

        public DelegateCommand(Action executeHandler, Func<bool> canExecuteHandler)
            : this(executeHandler, canExecuteHandler, true)
        {
        }

        public DelegateCommand(Action<object> executeHandler, Func<object, bool> canExecuteHandler)
            : this(executeHandler, canExecuteHandler, true)
        {
        }

        public DelegateCommand(Action executeHandler, Func<bool> canExecuteHandler, bool autoCanExecuteRequery)
        {
            // The parameterless action is wrapped into an Action<object> that discards the
            // parameter, so Execute has one calling shape for both overload families.
            m_ExecuteHandler = delegate { executeHandler(); };

            // When no can-execute delegate is given, the handler stays null and automatic requery
            // stays false whatever the caller asked for.
            if (canExecuteHandler != null)
            {
                m_CanExecuteHandler = delegate { return canExecuteHandler(); };
                m_AutoCanExecuteRequery = autoCanExecuteRequery;
            }
        }

        public DelegateCommand(Action<object> executeHandler, Func<object, bool> canExecuteHandler, bool autoCanExecuteRequery)
        {
            m_ExecuteHandler = executeHandler;
            m_CanExecuteHandler = canExecuteHandler;
            // Same rule as the parameterless overload: requery is only enabled when there is a
            // can-execute delegate to ask again.
            m_AutoCanExecuteRequery = ((canExecuteHandler == null) ? false : autoCanExecuteRequery);
        }

        #endregion

        #region Public Properties

        public bool AutoCanExecuteRequery
        {
            get
            {
                return m_AutoCanExecuteRequery;
            }
            set
            {
                // The equality check stops subscribers from being added to RequerySuggested twice
                // when the value is set to true again.
                if (m_AutoCanExecuteRequery != value)
                {
                    m_AutoCanExecuteRequery = value;

                    // Subscribers that joined before the switch sit only in the private chain, so
                    // each one is added to or removed from RequerySuggested individually to match
                    // the new mode.
                    var handler = m_InternalCanExecuteChanged;
                    if (handler != null)
                    {
                        if (m_AutoCanExecuteRequery)
                        {
                            foreach (var del in handler.GetInvocationList())
                            {
                                var execHandler = (EventHandler)del;
                                CommandManager.RequerySuggested += execHandler;
                            }
                        }
                        else
                        {
                            foreach (var del in handler.GetInvocationList())
                            {
                                var execHandler = (EventHandler)del;
                                CommandManager.RequerySuggested -= execHandler;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Every handler goes into the private chain so that RaiseCanExecuteChanged and later mode
        /// switches can reach it; it is added to RequerySuggested only while automatic requery is
        /// on.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                m_InternalCanExecuteChanged += value;
                if (m_AutoCanExecuteRequery)
                {
                    CommandManager.RequerySuggested += value;
                }
            }
            // Removal mirrors add under the current mode, which the setter keeps consistent by
            // moving existing subscribers whenever the mode changes.
            remove
            {
                m_InternalCanExecuteChanged -= value;
                if (m_AutoCanExecuteRequery)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A command without an execute delegate, such as NullCommand, is never executable; one
        /// with no can-execute delegate always is.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (m_ExecuteHandler == null)
            {
                return false;
            }

            if (m_CanExecuteHandler == null)
            {
                return true;
            }

            return m_CanExecuteHandler(parameter);
        }

        /// <summary>
        /// Calling Execute without an execute delegate does nothing rather than throwing.
        /// </summary>
        public void Execute(object parameter)
        {
            if (m_ExecuteHandler != null)
            {
                m_ExecuteHandler(parameter);
            }
        }

        /// <summary>
        /// Without a can-execute delegate, CanExecute can never change its answer, so no event is
        /// raised.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (m_CanExecuteHandler != null)
            {
                OnCanExecuteChanged();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The chain is copied to a local before the null check, so a concurrent unsubscribe cannot
        /// empty it between the check and the call.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            EventHandler handler = m_InternalCanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Private Constructors

        /// <summary>
        /// Leaves both delegates null; it is used for NullCommand.
        /// </summary>
        private DelegateCommand() { }

        #endregion

        #region Private Fields

        private readonly Action<object> m_ExecuteHandler = null;
        private readonly Func<object, bool> m_CanExecuteHandler = null;
        private bool m_AutoCanExecuteRequery = false;
        /// <summary>
        /// Holds every CanExecuteChanged subscriber regardless of mode, so they can be moved onto
        /// or off RequerySuggested later.
        /// </summary>
        private EventHandler m_InternalCanExecuteChanged;

        #endregion

        #region Public Static Fields

        /// <summary>
        /// A shared command that is never executable and whose Execute does nothing.
        /// </summary>
        public static readonly DelegateCommand NullCommand = new DelegateCommand();

        #endregion
    }

    #region DelegateCommand<T>

    /// <summary>
    /// Typed counterpart of DelegateCommand with the same subscription and requery rules, except
    /// that the parameter is converted to T before it reaches the delegates.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        #region Constructors

        public DelegateCommand(Action<T> executeHandler)
            : this(executeHandler, null, false)
        {
        }

        public DelegateCommand(Action<T> executeHandler, Func<T, bool> canExecuteHandler)
            : this(executeHandler, canExecuteHandler, true)
        {
        }

        public DelegateCommand(Action<T> executeHandler, Func<T, bool> canExecuteHandler, bool autoCanExecuteRequery)
        {
            m_ExecuteHandler = executeHandler;
            m_CanExecuteHandler = canExecuteHandler;
            m_AutoCanExecuteRequery = ((canExecuteHandler == null) ? false : autoCanExecuteRequery);
        }

        #endregion

        #region Public Properties

        public bool AutoCanExecuteRequery
        {
            get
            {
                return m_AutoCanExecuteRequery;
            }
            set
            {
                if (m_AutoCanExecuteRequery != value)
                {
                    m_AutoCanExecuteRequery = value;

                    var handler = m_InternalCanExecuteChanged;
                    if (handler != null)
                    {
                        if (m_AutoCanExecuteRequery)
                        {
                            foreach (var del in handler.GetInvocationList())
                            {
                                var execHandler = (EventHandler)del;
                                CommandManager.RequerySuggested += execHandler;
                            }
                        }
                        else
                        {
                            foreach (var del in handler.GetInvocationList())
                            {
                                var execHandler = (EventHandler)del;
                                CommandManager.RequerySuggested -= execHandler;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Public Events

        public event EventHandler CanExecuteChanged
        {
            add
            {
                m_InternalCanExecuteChanged += value;
                if (m_AutoCanExecuteRequery)
                {
                    CommandManager.RequerySuggested += value;
                }
            }
            remove
            {
                m_InternalCanExecuteChanged -= value;
                if (m_AutoCanExecuteRequery)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }

        #endregion

        #region Public Methods

        public bool CanExecute(object parameter)
        {
            if (m_ExecuteHandler == null)
            {
                return false;
            }

            if (m_CanExecuteHandler == null)
            {
                return true;
            }

            // A parameter that is not a T, including null, is replaced by default(T); with T as
            // int, a string "5" reaches the delegate as 0.
            if (parameter is T)
            {
                return m_CanExecuteHandler((T)parameter);
            }
            else
            {
                return m_CanExecuteHandler(default(T));
            }
        }

        public void Execute(object parameter)
        {
            if (m_ExecuteHandler != null)
            {
                // Execute applies the same conversion, so a mismatched parameter runs the action
                // with default(T) instead of failing the cast.
                if (parameter is T)
                {
                    m_ExecuteHandler((T)parameter);
                }
                else
                {
                    m_ExecuteHandler(default(T));
                }
            }
        }

        /// <summary>
        /// As in the untyped class, only commands with a can-execute delegate raise the event.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (m_CanExecuteHandler != null)
            {
                OnCanExecuteChanged();
            }
        }

        #endregion

        #region Protected Methods

        protected virtual void OnCanExecuteChanged()
        {
            EventHandler handler = m_InternalCanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        private readonly Action<T> m_ExecuteHandler = null;
        private readonly Func<T, bool> m_CanExecuteHandler = null;
        private bool m_AutoCanExecuteRequery = false;
        private EventHandler m_InternalCanExecuteChanged;
    }

    #endregion
}
