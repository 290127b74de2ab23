/*
 * Extends ListView with a list of alternative views and keeps the active View pointing at one of
 * them. Edits to the Views collection and replacement of the whole collection both lead to
 * SyncViews, which applies one rule: an empty or null list clears View, and a View no longer in
 * the list is replaced by the first entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Controls
{
    public class MuListView : ListView
    {
        public MuListView()
        {
            // A fresh collection gives each instance its own list instead of the one default
            // instance held in the property metadata, which WPF shares across every MuListView.
            this.Views = new ObservableCollection<ViewBase>();
            this.Views.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Views_Changed);
            this.SyncViews();
        }

        public ObservableCollection<ViewBase> Views
        {
            get { return (ObservableCollection<ViewBase>)GetValue(ViewsProperty); }
            set { SetValue(ViewsProperty, value); }
        }

        public string NoItemsWatermark
        {
            get { return (string)GetValue(NoItemsWatermarkProperty); }
            set { SetValue(NoItemsWatermarkProperty, value); }
        }

        public static readonly DependencyProperty ViewsProperty =
            DependencyProperty.Register("Views",
                typeof(ObservableCollection<ViewBase>),
                typeof(MuListView),
                new PropertyMetadata(new ObservableCollection<ViewBase>(), ViewsProperty_Changed));

        public static readonly DependencyProperty NoItemsWatermarkProperty =
            DependencyProperty.Register("NoItemsWatermark",
                typeof(string),
                typeof(MuListView),
                new PropertyMetadata(null));

        #region Private methods

        /// <summary>
        /// Runs when the whole collection is replaced. It moves the change subscription from the
        /// old collection to the new one, so edits to a discarded list no longer affect View, and
        /// then it re-selects.
        /// </summary>
        private static void ViewsProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MuListView muView = (MuListView)sender;
            ObservableCollection<ViewBase> oldViews = e.OldValue as ObservableCollection<ViewBase>;
            ObservableCollection<ViewBase> newViews = e.NewValue as ObservableCollection<ViewBase>;

            if (oldViews != null)
            {
                oldViews.CollectionChanged -= new NotifyCollectionChangedEventHandler(muView.Views_Changed);
            }

            if (newViews != null)
            {
                newViews.CollectionChanged += new NotifyCollectionChangedEventHandler(muView.Views_Changed);
            }

            muView.SyncViews();
        }

        private void Views_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SyncViews();
        }

        /// <summary>
        /// Example: with Views holding A and B and View set to B, removing B leaves View outside
        /// the list, so View becomes A. Removing A as well empties the list, and View becomes null.
        /// </summary>
        private void SyncViews()
        {
            if (this.Views == null ||
                this.Views.Count == 0)
            {
                this.View = null;
                return;
            }

            if (this.View == null ||
                !this.Views.Contains(this.View))
            {
                this.View = this.Views[0];
            }
        }

        #endregion
    }
}
