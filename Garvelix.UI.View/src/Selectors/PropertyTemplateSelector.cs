/*
 * Chooses a data template for a property item by the item's runtime type. It checks the types in a
 * fixed order, and the first type that matches and has a template set wins. A matching type whose
 * template is unset falls through to the later checks and then to the base selector. A null item
 * matches none of the checks.
 */
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.ViewModel.Props;

namespace Garvelix.UI.View.Selectors
{
    public class PropertyTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BoolTemplate { get; set; }
        public DataTemplate ChoiceTemplate { get; set; }
        public DataTemplate ColourTemplate { get; set; }
        public DataTemplate FloatTemplate { get; set; }
        public DataTemplate MetricTemplate { get; set; }
        public DataTemplate SoundTemplate { get; set; }
        public DataTemplate StringTemplate { get; set; }
        public DataTemplate TextureTemplate { get; set; }
        public DataTemplate TimeTemplate { get; set; }
        public DataTemplate VectorTemplate { get; set; }

        /// <summary>
        /// If one item passed more than one of these checks, the earlier check decides, so
        /// reordering them can change which template is used.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is BoolProperty && BoolTemplate != null)
                return BoolTemplate;
            if (item is ChoiceProperty && ChoiceTemplate != null)
                return ChoiceTemplate;
            if (item is ColourProperty && ColourTemplate != null)
                return ColourTemplate;
            if (item is FloatProperty && FloatTemplate != null)
                return FloatTemplate;
            if (item is MetricProperty && MetricTemplate != null)
                return MetricTemplate;
            if (item is SoundProperty && SoundTemplate != null)
                return SoundTemplate;
            if (item is StringProperty && StringTemplate != null)
                return StringTemplate;
            if (item is TextureProperty && TextureTemplate != null)
                return TextureTemplate;
            if (item is TimeProperty && TimeTemplate != null)
                return TimeTemplate;
            if (item is VectorProperty && VectorTemplate != null)
                return VectorTemplate;
            
            // Reached for unlisted types, for null items and when the matching template is unset.
            return base.SelectTemplate(item, container);
        }
    }
}
