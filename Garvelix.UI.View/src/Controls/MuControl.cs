namespace Garvelix.UI.View.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// A control supporting 4 states - normal, mouseover, pressed and disabled.
	/// States are controlled using a visual state manager element in the content.
	/// </summary>
	public class MuControl : Control
	{
		/// <summary>
		/// Defines the States used for a check buton with two states: on and off.
		/// </summary>
		public enum CheckTwoStates
		{
			Unchecked,
			Checked,
		}

		/// <summary>
		/// Defines the States used for a check buton with three states: on, off, and in-between.
		/// </summary>
		public enum CheckThreeStates
		{
			Unchecked,
			Checked,
			Indeterminate,
		}

		/// <summary>
		/// Defines the States used for Common state controls.
		/// </summary>
		public enum CommonStates
		{
			/// <summary>
			/// These names reach VisualStateManager through ToString, so they must match the state
			/// names in the control template. Renaming a member breaks that state without any
			/// error.
			/// </summary>
			Normal,
			MouseOver,
			Pressed,
			Disabled,
		}

		/// <summary>
		/// Defines the States used for Focusable state controls.
		/// </summary>
		public enum FocusStates
		{
			/// <summary>
			/// Also used as state names by ToString, and they form a separate group from
			/// CommonStates.
			/// </summary>
			Unfocused,
			Focused,
		}

		/// <summary>
		/// Occurs when the control is Clicked.
		/// </summary>
		public event RoutedEventHandler Click;

		/// <summary>
		/// Flag indicating the the button is pressed - so we have enough
		/// information to handle when to send a click on a mouse up event.
		/// </summary>
		private bool m_IsPressed;

		/// <summary>
		/// Initializes a new instance of the <see cref="MuControl" /> class.
		/// </summary>
		public MuControl()
		{
			// Attach to events we want to update state with
			this.IsEnabledChanged += this.MuControl_IsEnabledChanged;
			// Every input change funnels into UpdateStates, which recomputes the whole visual
			// state from scratch.
			this.MouseEnter += this.MuControl_MouseEnter;
			this.MouseLeave += this.MuControl_MouseLeave;
			this.MouseLeftButtonDown += this.MuControl_MouseLeftButtonDown;
			this.MouseLeftButtonUp += this.MuControl_MouseLeftButtonUp;
			this.IsKeyboardFocusWithinChanged += this.MuControl_IsKeyboardFocusWithinChanged;

			// Set the initial state once loaded
			this.Loaded += this.MuControl_Loaded;
		}

		/// <summary>
		/// Handles the Loaded event of the control.
		/// </summary>
		/// <param name="sender">
		/// Source of the event.
		/// </param>
		/// <param name="e">
		/// Event raised when the control is Loaded.
		/// </param>
		private void MuControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Set the initial state without transitions
			this.UpdateStates(false);
		}

		/// <summary>
		/// Handles the IsEnabledChanged event of the control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">Event raised when the enabled state changes.</param>
		private void MuControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			this.UpdateStates(true);
		}

		/// <summary>
		/// Handles the MouseEnter event of the control.
		/// </summary>
		/// <param name="sender">
		/// Source of the event.
		/// </param>
		/// <param name="e">
		/// Event raised when the mouse is over the control.
		/// </param>
		protected virtual void MuControl_MouseEnter(object sender, MouseEventArgs e)
		{
			// Ignore the event if disabled
			if (this.IsEnabled)
			{
				this.UpdateStates(true);
			}
		}

		/// <summary>
		/// Handles the MouseLeave event of the control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">Event raised when the mouse leaves the control.</param>
		protected virtual void MuControl_MouseLeave(object sender, MouseEventArgs e)
		{
			// Ignore the event if disabled
			if (this.IsEnabled)
			{
				// Clearing the pressed flag on leave means that releasing the button after
				// dragging off the control does not raise Click.
				this.m_IsPressed = false;

				this.UpdateStates(true);
			}
		}

		/// <summary>
		/// Handles the MouseButtonDown event of the control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">
		/// Event raised when the mouse button is pressed on the control.
		/// </param>
		protected virtual void MuControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Ignore the event if disabled
			if (this.IsEnabled)
			{
				// The mouse is not captured here, so an up event outside the control is never
				// seen. The leave handler resets the flag instead.
				this.m_IsPressed = true;

				this.UpdateStates(true);
			}
		}

		/// <summary>
		/// Handles the MouseButtonUp event of the control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">
		/// Event raised when the mouse button is released on the control.
		/// </param>
		protected virtual void MuControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Ignore the event if disabled
			if (this.IsEnabled)
			{
				// Click fires only when the press began on this control and the mouse stayed over
				// it until release.
				if (this.m_IsPressed)
				{
					this.m_IsPressed = false;

					if (this.Click != null)
					{
						// Click is a plain CLR event raised directly and does not route. The event
						// args carry no RoutedEvent.
						this.Click(this, new RoutedEventArgs());
					}
				}

				this.UpdateStates(true);
			}
		}

		/// <summary>
		/// Handles the IsKeyboardFocusWithinChanged event of the control.
		/// </summary>
		/// <param name="sender">Source of the event.</param>
		/// <param name="e">Event raised when the keyboard focus changes.</param>
		protected virtual void MuControl_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Ignore the event if disabled
			if (this.IsEnabled)
			{
				this.UpdateStates(true);
			}
		}

		/// <summary>
		/// Helper function to make a call to go to a specified state.
		/// </summary>
		/// <param name="stateName">The name of the state to go to.</param>
		/// <param name="useTransitions">
		/// Flag indicating if the state transition should be animated.
		/// </param>
		protected void InternalGoToState(string stateName, bool useTransitions)
		{
			// The result of GoToState is ignored, so a state the template lacks is silently
			// skipped.
			VisualStateManager.GoToState(this, stateName, useTransitions);
		}

		/// <summary>
		/// Update the visual state controller using the current state of the control.
		/// </summary>
		/// <param name="useTransitions">
		/// Flag indicating if the state transition should be animated.
		/// </param>
		protected virtual void UpdateStates(bool useTransitions)
		{
			// Set the content state
			if (!this.IsEnabled)
			{
				// The order sets precedence: Disabled beats Pressed, which beats MouseOver, which
				// beats Normal. The focus group is set independently afterwards.
				this.InternalGoToState(CommonStates.Disabled.ToString(), useTransitions);
			}
			else if (this.m_IsPressed)
			{
				this.InternalGoToState(CommonStates.Pressed.ToString(), useTransitions);
			}
			else if (this.IsMouseOver)
			{
				this.InternalGoToState(CommonStates.MouseOver.ToString(), useTransitions);
			}
			else
			{
				this.InternalGoToState(CommonStates.Normal.ToString(), useTransitions);
			}

			// Set the focusing state
			if (this.IsKeyboardFocusWithin)
			{
				this.InternalGoToState(FocusStates.Focused.ToString(), useTransitions);
			}
			else
			{
				this.InternalGoToState(FocusStates.Unfocused.ToString(), useTransitions);
			}
		}
	}
}
