/*
 * Turns a binding value into something an Image can show. Image sources pass through unchanged,
 * and textures give their image. Strings starting with http or https stay as strings, paths with a
 * leading slash are loaded through the resource manager, and any other text is looked up as a
 * texture.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using Garvelix.UI.Library.Resources;
using Garvelix.UI.ViewModel.Media;
namespace Garvelix.UI.View.Converters
{
    public class BitmapSourceConverter : IValueConverter
    {
        public static BitmapSourceConverter Converter = new BitmapSourceConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            if (value is ImageSource)
            {
                return value;
            }

            if (value is Texture)
            {
                return ((Texture)value).Image;
            }

            // Any other object is matched by its ToString text.
            var path = value.ToString();

            if (path.StartsWith("http:/") || path.StartsWith("https:/"))
            {
                return path;
            }

            if (path.StartsWith("/"))
            {
                return ResourceManager.LoadBitmap(path);
            }

            var texture = TextureManager.GetTexture(path);

            if (texture != null)
            {
                return texture.Image;
            }

            // Returning UnsetValue instead of null tells the binding the conversion failed, so its
            // fallback value is used.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
