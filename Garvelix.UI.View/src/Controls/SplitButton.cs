/*
 * A content control with a second content area for a popup: its content, template, template
 * selector and a height limit. It also exposes the command trio that ICommandSource requires.
 * Every member is a dependency property wrapper with no logic, so opening the popup and running
 * Command must come from the control template that the static constructor's default style key
 * selects.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Garvelix.UI.View.Controls
{
    /// <summary>
    /// ICommandSource only requires getters for Command, CommandParameter and CommandTarget. The
    /// dependency properties below satisfy it and make all three bindable from XAML.
    /// </summary>
    public class SplitButton : ContentControl, ICommandSource
    {
        /// <summary>
        /// Typed as object so any data item or element can be the popup content. It pairs with
        /// PopupContentTemplate and PopupContentTemplateSelector in the same way that Content pairs
        /// with ContentTemplate and ContentTemplateSelector on ContentControl.
        /// </summary>
        public static readonly DependencyProperty PopupContentProperty
            = DependencyProperty.Register("PopupContent",
                                          typeof(object),
                                          typeof(SplitButton),
                                          new PropertyMetadata(null));

        public static readonly DependencyProperty PopupContentTemplateProperty
            = DependencyProperty.Register("PopupContentTemplate",
                                          typeof(DataTemplate),
                                          typeof(SplitButton),
                                          new PropertyMetadata(null));

        /// <summary>
        /// Null by default. When both a template and a selector are set, which one wins depends on
        /// how the template's ContentPresenter is wired, not on this class.
        /// </summary>
        public static readonly DependencyProperty PopupContentTemplateSelectorProperty
            = DependencyProperty.Register("PopupContentTemplateSelector",
                                          typeof(DataTemplateSelector),
                                          typeof(SplitButton),
                                          new PropertyMetadata(null));

        /// <summary>
        /// Like CommandParameter and CommandTarget, this defaults to null, and nothing in this
        /// class checks CanExecute or calls Execute.
        /// </summary>
        public static readonly DependencyProperty CommandProperty
            = DependencyProperty.Register("Command",
                                          typeof(ICommand),
                                          typeof(SplitButton),
                                          new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty
            = DependencyProperty.Register("CommandParameter",
                                          typeof(object),
                                          typeof(SplitButton),
                                          new PropertyMetadata(null));

        public static readonly DependencyProperty CommandTargetProperty
            = DependencyProperty.Register("CommandTarget",
                                          typeof(IInputElement),
                                          typeof(SplitButton),
                                          new PropertyMetadata(null));

        /// <summary>
        /// Defaults to 100.0 device-independent units. The literal must be a double, because
        /// registering an int default for a double property throws when the type initializes.
        /// </summary>
        public static readonly DependencyProperty MaxPopupHeightProperty
            = DependencyProperty.Register("MaxPopupHeight",
                                          typeof(double),
                                          typeof(SplitButton),
                                          new PropertyMetadata(100.0));

        /// <summary>
        /// Points the default style key at SplitButton so its own theme style is used. Without it
        /// the control inherits ContentControl's look and has no popup part at all.
        /// </summary>
        static SplitButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
        }

        /// <summary>
        /// PopupContentProperty
        /// </summary>
        public object PopupContent
        {
            get { return GetValue(PopupContentProperty); }
            set { SetValue(PopupContentProperty, value); }
        }

        /// <summary>
        /// PopupContentTemplateProperty
        /// </summary>
        public DataTemplate PopupContentTemplate
        {
            get { return (DataTemplate)GetValue(PopupContentTemplateProperty); }
            set { SetValue(PopupContentTemplateProperty, value); }
        }

        /// <summary>
        /// PopupContentTemplateSelectorProperty
        /// </summary>
        public DataTemplateSelector PopupContentTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(PopupContentTemplateSelectorProperty); }
            set { SetValue(PopupContentTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// CommandProperty
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// CommandParameterProperty
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// CommandTargetProperty
        /// </summary>
        public IInputElement CommandTarget
        {
            get { return (IInputElement)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }

        /// <summary>
        /// MaxPopupHeightProperty
        /// </summary>
        public double MaxPopupHeight
        {
            get { return (double)GetValue(MaxPopupHeightProperty); }
            set { SetValue(MaxPopupHeightProperty, value); }
        }

    }
}
