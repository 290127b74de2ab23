namespace Garvelix.UI.View.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Data;

	using Converters;

	using Garvelix.UI.ViewModel.Dialogs;

	/// <summary>
	/// A control containing child controls with labels attached.
	/// </summary>
	public class LabelledItemsControl : ItemsControl
	{
		/// <summary>
		/// Initializes static members of the <see cref="LabelledItemsControl" /> class.
		/// </summary>
		static LabelledItemsControl()
		{
			// Without this override the control would use the plain ItemsControl style rather than
			// a theme style keyed to LabelledItemsControl.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LabelledItemsControl), new FrameworkPropertyMetadata(typeof(LabelledItemsControl)));
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new LabelledControl();
		}

        /// <summary>
        /// Items that are already LabelledControls are used directly instead of being wrapped in a
        /// second container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is LabelledControl;
        }

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
            // The paths are relative to the container's DataContext, which is the item, so each
            // item needs Label and HasLabel members. Label also passes through LocalisationConverter.
            if(element is LabelledControl && element != item)
            {
                LabelledControl container = element as LabelledControl;

                Binding binding = new Binding("Label");
                binding.Converter = LocalisationConverter.Instance;

                container.SetBinding(LabelledControl.LabelProperty, binding);
                container.SetBinding(LabelledControl.HasLabelProperty, new Binding("HasLabel"));
            }

            // The bindings are set before the base call, so they are already in place when the
            // item becomes the container's context.
            base.PrepareContainerForItemOverride(element, item);
		}
	}
}
