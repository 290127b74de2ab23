/*
 * A single shared resource dictionary whose merged dictionaries hold at most one theme.
 */
using System;
using System.Windows;

namespace Garvelix.UI.View
{
    class ThemeSelector : ResourceDictionary
    {
        public static readonly ThemeSelector Instance = new ThemeSelector();

        /// <summary>
        /// Replaces the current theme with the dictionary at uri. A null uri clears all merged
        /// dictionaries and leaves no theme.
        /// </summary>
        public void SetCurrentTheme(Uri uri)
        {
            SharedResourceDictionary dictionary = null;
            if (uri != null)
            {
                dictionary = new SharedResourceDictionary();
                dictionary.Source = uri;
            }
            MergedDictionaries.Clear();
            if (dictionary != null)
            {
                MergedDictionaries.Add(dictionary);
            }
        }
    }
}
