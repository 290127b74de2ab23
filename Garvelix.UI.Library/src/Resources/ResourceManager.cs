/*
 * Resource names are turned into pack URIs for the GarvelixUIView assembly, and both loaders read
 * through the absolute form, so bitmaps and cursors resolve against that assembly whichever caller
 * asks.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Garvelix.UI.Library.Resources
{
    /// <summary>
    /// Builds pack URIs into the GarvelixUIView assembly and loads images and cursors from it; the
    /// loaders return null instead of throwing when a resource is missing or unreadable.
    /// </summary>
    public static class ResourceManager
    {
        private const string UIViewDll = "GarvelixUIView";

        public static Uri BuildRelativeUri(string name, Assembly assembly)
        {
            if (assembly == null)
            {
                assembly = Assembly.GetExecutingAssembly();
            }
            // Carries no pack scheme, so the result only resolves against a base URI, such as an
            // application's own pack location.
            string uriString = $"{UIViewDll};component/{name}";
            return new Uri(uriString, UriKind.Relative);
        }

        public static Uri BuildAbsoluteUri(string name, Assembly assembly)
        {
            if (assembly == null)
            {
                assembly = Assembly.GetExecutingAssembly();
            }
            string uriString = $"pack://application:,,,/{UIViewDll};component/{name}";
            return new Uri(uriString, UriKind.Absolute);
        }

        public static BitmapImage LoadBitmap(string name)
        {
            try
            {
                var bitmapImage = new BitmapImage();
                // StreamSource may only be set between BeginInit and EndInit; EndInit then decodes
                // the stream.
                bitmapImage.BeginInit();
                bitmapImage.StreamSource =
                    Application.GetResourceStream(ResourceManager.BuildAbsoluteUri(name, null)).Stream;
                bitmapImage.EndInit();
                return bitmapImage;
            }
            catch (Exception e)
            {
                // Any failure, in the resource lookup or in decoding, yields null rather than an
                // exception.
                return null;
            }
        }

        public static Cursor LoadCursor(string name)
        {
            try
            {
                // The cursor is read from the resource stream.
                Cursor cur = new Cursor(
                    Application.GetResourceStream(ResourceManager.BuildAbsoluteUri(name, null)).Stream);
                return cur;
            }
            catch (Exception e)
            {
                // Callers get null here too, so they must check before assigning the cursor.
                return null;
            }
        }
    }
}
