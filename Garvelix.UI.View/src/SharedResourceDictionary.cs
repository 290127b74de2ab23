using System;
using System.Collections.Generic;
using System.Windows;


namespace Garvelix.UI.View
{
    /// <summary>
    /// Derives from ResourceDictionary and adds the ability to cache resource dictionaries,
    /// so loading a xaml file that is pointed to multiple times will only ever be loaded once.
    /// </summary>
    public class SharedResourceDictionary : ResourceDictionary
    {
        #region Static Data members

        /// <summary>
        /// Maps each source URI to the first instance that loaded it; weak references let unused
        /// dictionaries be collected, after which the next instance loads the file again.
        /// </summary>
        private static Dictionary<Uri, WeakReference> ms_Cache;

        static SharedResourceDictionary()
        {
            ms_Cache = new Dictionary<Uri, WeakReference>();
        }

        #endregion // Static Data Members

        #region Private Data Members

        private Uri m_Source;

        #endregion // Private Data Members

        #region Public Members

        /// <summary>
        /// Gets or sets the uniform resource identifier (URI) to load resources from.
        /// </summary>
        public new Uri Source
        {
            get { return m_Source; }
            set
            {
                m_Source = value;

                // If we are in design mode then bypass the cache to avoid any designer issues.
                // This can be removed if your custom controls do not go into the Visual Studio
                // toolbox, as the designer will not load the control if it tries to load a file
                // that does not exist. Loading the resource dictionary here only determines if
                // the file to load exists or not. Removing it will bypass this check and only
                // load the dictionary if it exists at runtime.
                if (Library.Utilities.IsInDesignMode)
                {
                    try
                    {
                        base.Source = value;
                    }
                    catch
                    {
                    }

                    return;
                }

                // If the dictionary is not yet cached, then load it
                WeakReference wr = null;
                // TryGetValue leaves wr null when the URI has no entry, which the next check
                // treats like a collected entry.
                ms_Cache.TryGetValue(m_Source, out wr);
                if (wr == null || !wr.IsAlive)
                {
                    // We specifically use the base class here, to avoid re-entrancy into
                    // this property (setter gets called again with the same value). We
                    // do this only when the cached value has expired. The end result is the
                    // same, base.Source is set and then we cache this instance.
                    base.Source = m_Source;

                    // A weak reference whose resurrection tracking is off, so IsAlive turns false
                    // once the instance is collected.
                    ms_Cache[m_Source] = new WeakReference(this, false);
                }
                // If the dictionary was cached and is still alive, get ourselves a copy
                // of it so as to not have to keep a back reference to it for shutdown time.
                else if (wr.IsAlive)
                {
                    // The live instance is merged in instead of reloading the file, so every later
                    // user shares its resources.
                    MergedDictionaries.Add((wr.Target as ResourceDictionary));
                }
            }
        }

        #endregion // Public Members
    }
}
