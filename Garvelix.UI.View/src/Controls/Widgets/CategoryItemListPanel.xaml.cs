/*
 * A WPF user control that shows a category tree beside an item list, with a search box that
 * filters the items and switches the empty-list watermark. Typing in the search box or picking a
 * category calls RefreshView, which makes the ItemsCVS collection view source re-run
 * ItemsCVS_Filter; that method asks subscribers of the Filter event about each item, once per
 * search term. Sort descriptions given through SortDescriptions are copied into the same ItemsCVS
 * resource. Clicks and double clicks are resolved to the data item under the pointer by GetItem,
 * then raised both as a .NET event and through the matching ICommand property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Garvelix.UI.View.Helpers;

namespace Garvelix.UI.View.Controls.Widgets
{
    /// <summary>
    /// Interaction logic for CategoryItemListPanel.xaml
    /// </summary>
    public partial class CategoryItemListPanel : UserControl
    {
        /// <summary>
        /// Raises a Click event for ItemsListView, which ItemsListView_Click handles by working out
        /// the item under the mouse.
        /// </summary>
        private ClickHelper m_ClickHelper;

        public CategoryItemListPanel()
        {
            InitializeComponent();
            // Must come after InitializeComponent, because ItemsListView is only created there and
            // would still be null before it.
            m_ClickHelper = new ClickHelper(this.ItemsListView);
            m_ClickHelper.Click += ItemsListView_Click;

            // Setup empty Views collection.
            this.Views = new ObservableCollection<ViewBase>();

            // Bind ItemsWatermark Property
            Binding binding = new Binding();
            // Starts with the no-search watermark, matching what SearchTextBox_TextChanged picks
            // for an empty search box.
            binding.Source = this;
            binding.Path = new PropertyPath("NoItemsWatermark");
            binding.Mode = BindingMode.OneWay;
            // OneWay, so ItemsWatermark follows NoItemsWatermark but a value written to
            // ItemsWatermark is not pushed back. SearchTextBox_TextChanged later replaces this
            // binding.
            this.SetBinding(CategoryItemListPanel.ItemsWatermarkProperty, binding);

            // Keeps the category column from growing past half of the panel's width.
            SizeChanged += CategoryItemListPanel_SizeChanged;
        }

        public bool HasSearch
        {
            get { return (bool)GetValue(HasSearchProperty); }
            set { SetValue(HasSearchProperty, value); }
        }
        /// <summary>
        /// Defaults to true, so the search feature is on unless a caller turns it off.
        /// </summary>
        public static readonly DependencyProperty HasSearchProperty = DependencyProperty.Register("HasSearch", typeof(bool), typeof(CategoryItemListPanel), new PropertyMetadata(true));

        public string SearchWatermark
        {
            get { return (string)GetValue(SearchWatermarkProperty); }
            set { SetValue(SearchWatermarkProperty, value); }
        }
        public static readonly DependencyProperty SearchWatermarkProperty = DependencyProperty.Register("SearchWatermark", typeof(string), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public object CategoriesSource
        {
            get { return GetValue(CategoriesSourceProperty); }
            set { SetValue(CategoriesSourceProperty, value); }
        }
        /// <summary>
        /// The change callback sets a minimum width for the category column based on whether a
        /// source is present.
        /// </summary>
        public static readonly DependencyProperty CategoriesSourceProperty = DependencyProperty.Register("CategoriesSource", typeof(object), typeof(CategoryItemListPanel), new FrameworkPropertyMetadata(null, CategoriesSourceChanged));

        public DataTemplate CategoryTemplate
        {
            get { return (DataTemplate)GetValue(CategoryTemplateProperty); }
            set { SetValue(CategoryTemplateProperty, value); }
        }
        public static readonly DependencyProperty CategoryTemplateProperty = DependencyProperty.Register("CategoryTemplate", typeof(DataTemplate), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public object SelectedCategory
        {
            get { return GetValue(SelectedCategoryProperty); }
            set { SetValue(SelectedCategoryProperty, value); }
        }
        /// <summary>
        /// Written from code whenever the tree selection changes. A local SetValue removes a OneWay
        /// binding, so a caller that binds this property should use TwoWay or OneWayToSource to
        /// keep seeing updates.
        /// </summary>
        public static readonly DependencyProperty SelectedCategoryProperty = DependencyProperty.Register("SelectedCategory", typeof(object), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public string SelectedCategoryValuePath
        {
            get { return (string)GetValue(SelectedCategoryValuePathProperty); }
            set { SetValue(SelectedCategoryValuePathProperty, value); }
        }
        public static readonly DependencyProperty SelectedCategoryValuePathProperty = DependencyProperty.Register("SelectedCategoryValuePath", typeof(string), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public object SelectedCategoryValue
        {
            get { return GetValue(SelectedCategoryValueProperty); }
            set { SetValue(SelectedCategoryValueProperty, value); }
        }
        public static readonly DependencyProperty SelectedCategoryValueProperty = DependencyProperty.Register("SelectedCategoryValue", typeof(object), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public ICommand CategoryDoubleClickCommand
        {
            get { return (ICommand)GetValue(CategoryDoubleClickCommandProperty); }
            set { SetValue(CategoryDoubleClickCommandProperty, value); }
        }
        public static readonly DependencyProperty CategoryDoubleClickCommandProperty = DependencyProperty.Register("CategoryDoubleClickCommand", typeof(ICommand), typeof(CategoryItemListPanel), (PropertyMetadata)null);


        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(CategoryItemListPanel), new PropertyMetadata(null));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        /// <summary>
        /// The only selection property here that binds two-way by default, so a plain binding on it
        /// both reads and writes the caller's value.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(CategoryItemListPanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public IList SelectedItems
        {
            get { return (IList)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public object SelectedValue
        {
            get { return GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(object), typeof(CategoryItemListPanel), new PropertyMetadata(null));

        public object SelectedValuePath
        {
            get { return GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(CategoryItemListPanel), new PropertyMetadata(null));

        public bool IsSynchronizedWithCurrentItem
        {
            get { return (bool)GetValue(IsSynchronizedWithCurrentItemProperty); }
            set { SetValue(IsSynchronizedWithCurrentItemProperty, value); }
        }
        /// <summary>
        /// Defaults to true, unlike the ListBox default.
        /// </summary>
        public static readonly DependencyProperty IsSynchronizedWithCurrentItemProperty = DependencyProperty.Register("IsSynchronizedWithCurrentItem", typeof(bool), typeof(CategoryItemListPanel), new PropertyMetadata(true));

        public string NoItemsWatermark
        {
            get { return (string)GetValue(NoItemsWatermarkProperty); }
            set { SetValue(NoItemsWatermarkProperty, value); }
        }
        public static readonly DependencyProperty NoItemsWatermarkProperty = DependencyProperty.Register("NoItemsWatermark", typeof(string), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public string NoResultsWatermark
        {
            get { return (string)GetValue(NoResultsWatermarkProperty); }
            set { SetValue(NoResultsWatermarkProperty, value); }
        }
        public static readonly DependencyProperty NoResultsWatermarkProperty = DependencyProperty.Register("NoResultsWatermark", typeof(string), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public string ItemsWatermark
        {
            get { return (string)GetValue(ItemsWatermarkProperty); }
            set { SetValue(ItemsWatermarkProperty, value); }
        }
        /// <summary>
        /// The watermark actually shown; its value comes from a binding to NoItemsWatermark or
        /// NoResultsWatermark, depending on whether the search box has text.
        /// </summary>
        public static readonly DependencyProperty ItemsWatermarkProperty = DependencyProperty.Register("ItemsWatermark", typeof(string), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public ObservableCollection<ViewBase> Views
        {
            get { return (ObservableCollection<ViewBase>)GetValue(ViewsProperty); }
            set { SetValue(ViewsProperty, value); }
        }
        /// <summary>
        /// Default is null rather than a shared collection; the constructor gives each panel its
        /// own empty collection, so views added to one instance never appear in another.
        /// </summary>
        public static readonly DependencyProperty ViewsProperty = DependencyProperty.Register("Views", typeof(ObservableCollection<ViewBase>), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public ViewBase View
        {
            get { return (ViewBase)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(ViewBase), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }
        /// <summary>
        /// Defaults to single selection.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(CategoryItemListPanel), new PropertyMetadata(SelectionMode.Single));

        public ICommand ItemClickCommand
        {
            get { return (ICommand)GetValue(ItemClickCommandProperty); }
            set { SetValue(ItemClickCommandProperty, value); }
        }
        public static readonly DependencyProperty ItemClickCommandProperty = DependencyProperty.Register("ItemClickCommand", typeof(ICommand), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public ICommand ItemDoubleClickCommand
        {
            get { return (ICommand)GetValue(ItemDoubleClickCommandProperty); }
            set { SetValue(ItemDoubleClickCommandProperty, value); }
        }
        public static readonly DependencyProperty ItemDoubleClickCommandProperty = DependencyProperty.Register("ItemDoubleClickCommand", typeof(ICommand), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public ICommand ItemSelectionChangedCommand
        {
            get { return (ICommand)GetValue(ItemSelectionChangedCommandProperty); }
            set { SetValue(ItemSelectionChangedCommandProperty, value); }
        }
        public static readonly DependencyProperty ItemSelectionChangedCommandProperty = DependencyProperty.Register("ItemSelectionChangedCommand", typeof(ICommand), typeof(CategoryItemListPanel), (PropertyMetadata)null);

        public IEnumerable<SortDescription> SortDescriptions
        {
            get { return (IEnumerable<SortDescription>)GetValue(SortDescriptionsProperty); }
            set { SetValue(SortDescriptionsProperty, value); }
        }

        /// <summary>
        /// The change callback fires only when a different collection is assigned. Adding to or
        /// removing from the same collection in place does not reach ItemsCVS until the property is
        /// set again.
        /// </summary>
        public static readonly DependencyProperty SortDescriptionsProperty =
            DependencyProperty.Register("SortDescriptions", typeof (IEnumerable<SortDescription>), typeof (CategoryItemListPanel),
                new UIPropertyMetadata(null, SortDescriptionsChanged));

        /// <summary>
        /// Re-applies filtering and sorting to whatever the list view currently shows. When the
        /// list has no ItemsSource, GetDefaultView gives null and the call does nothing.
        /// </summary>
        public void RefreshView()
        {
            var view = CollectionViewSource.GetDefaultView(this.ItemsListView.ItemsSource);
            if (view != null)
            {
                view.Refresh();
            }
        }

        /// <summary>
        /// Returns true when the item matches. The filter argument is null when the search box is
        /// empty, otherwise it is one upper-cased search term.
        /// </summary>
        public delegate bool FilterEventHandler(object item, string filter);

        /// <summary>
        /// With no subscriber, ItemsCVS_Filter accepts every item and ignores the search text.
        /// </summary>
        public event FilterEventHandler Filter;

        /// <summary>
        /// Caps the category column at half the panel's current width; for example, a panel 600
        /// wide limits the column to 300.
        /// </summary>
        private void CategoryItemListPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var halfWidth = this.ActualWidth / 2;
            this.ContentGrid.ColumnDefinitions[0].MaxWidth = halfWidth;
        }

        /// <summary>
        /// Each event starts with an empty handler, so the raise calls below need no null check.
        /// </summary>
        public event EventHandler<ItemMouseEventArgs> CategoryMouseDoubleClick = (d, e) => { };
        public event EventHandler<ItemMouseEventArgs> ItemMouseClick = (d, e) => { };
        public event EventHandler<ItemMouseEventArgs> ItemMouseDoubleClick = (d, e) => { };
        public event EventHandler<SelectionChangedEventArgs> ItemSelectionChanged = (d, e) => { };


        /// <summary>
        /// A non-null source gives the category column a minimum of 100; with a null source the
        /// minimum drops to 0, so the column can shrink away.
        /// </summary>
        private static void CategoriesSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as CategoryItemListPanel;
            if (ctrl != null)
            {
                // Give the categories column a minimum width only when there are categories.
                ctrl.ContentGrid.ColumnDefinitions[0].MinWidth = e.NewValue != null ? 100 : 0;
            }
        }

        private static void SortDescriptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as CategoryItemListPanel;
            if (ctrl != null)
            {
                // Set Sorting
                ctrl.SetSortDescriptions();
            }
        }

        /// <summary>
        /// Clears the existing sort first so the sorts from earlier assignments do not pile up. A
        /// null SortDescriptions leaves ItemsCVS with no sorting. FindResource throws when no
        /// resource has the key, so the null check only covers a resource of another type.
        /// </summary>
        private void SetSortDescriptions()
        {
            var itemsSource = this.FindResource("ItemsCVS") as CollectionViewSource;
            if (itemsSource != null)
            {
                itemsSource.SortDescriptions.Clear();

                if (this.SortDescriptions != null)
                {
                    foreach (var sortDesc in this.SortDescriptions)
                    {
                        itemsSource.SortDescriptions.Add(sortDesc);
                    }
                }
            }
        }

        #region Event Handlers
        /// <summary>
        /// Replaces the ItemsWatermark binding on every keystroke, then refreshes so the filter
        /// runs again with the new text.
        /// </summary>
        protected void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(SearchTextBox.Text))
            {
                // Use NoItemsWatermark when string is empty.
                Binding binding = new Binding();
                binding.Source = this;
                binding.Path = new PropertyPath("NoItemsWatermark");
                binding.Mode = BindingMode.OneWay;
                this.SetBinding(CategoryItemListPanel.ItemsWatermarkProperty, binding);
            }
            else
            {
                // Use NoResultsWatermark when there is a search string.
                Binding binding = new Binding();
                binding.Source = this;
                binding.Path = new PropertyPath("NoResultsWatermark");
                binding.Mode = BindingMode.OneWay;
                this.SetBinding(CategoryItemListPanel.ItemsWatermarkProperty, binding);
            }

            // Refresh the view.
            this.RefreshView();
        }

        /// <summary>
        /// The category properties are set before the refresh, so a Filter handler that reads
        /// SelectedCategory or SelectedCategoryValue sees the new choice.
        /// </summary>
        protected void CategoriesTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Set properties when the category selection changes.
            SelectedCategory = CategoriesTreeView.SelectedItem;
            // Gives null when nothing is selected in the tree.
            SelectedCategoryValue = CategoriesTreeView.SelectedValue;

            // Refresh the view.
            this.RefreshView();
        }

        /// <summary>
        /// Only a double click inside a tree item container yields an item; a double click on blank
        /// space does nothing. The event is raised first, then the command runs with the item as
        /// parameter without a CanExecute check.
        /// </summary>
        void CategoriesTreeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((e.OriginalSource is FrameworkElement))
            {
                var item = GetItem(this.CategoriesTreeView, e.OriginalSource as FrameworkElement);
                if (item != null)
                {
                    CategoryMouseDoubleClick(this, new ItemMouseEventArgs(item, e));

                    if (this.CategoryDoubleClickCommand != null)
                    {
                        this.CategoryDoubleClickCommand.Execute(item);
                    }
                }
            }
        }

        /// <summary>
        /// Combines the search text with the Filter event. For the text "ab|CD|", the terms are
        /// "AB" and "CD", and the trailing empty term is skipped. An item is accepted when Filter
        /// returns true for any term, and checking stops at the first match. Terms are upper-cased,
        /// so handlers must compare without regard to case. Text made only of separators, such as
        /// "|", leaves no terms and rejects every item, whereas empty text calls Filter once with
        /// null.
        /// </summary>
        protected void ItemsCVS_Filter(object sender, FilterEventArgs e)
        {
            if (this.Filter == null)
            {
                e.Accepted = true;
                return;
            }
            e.Accepted = false;

            // Filter if search box is empty
            if (string.IsNullOrEmpty(SearchTextBox.Text))
            {
                // A null filter lets the handler apply its own rules, for example by category
                // only, when nothing is typed.
                if (Filter(e.Item, null))
                    e.Accepted = true;

                return;
            }

            // "|" adds support for multiple search terms
            foreach (var s in SearchTextBox.Text.ToUpper().Split('|'))
            {
                if (string.IsNullOrEmpty(s))
                    continue;

                if (Filter(e.Item, s))
                {
                    e.Accepted = true;
                    break;
                }
            }
        }


        /// <summary>
        /// The Click event carries no position, so the item is found by hit testing at the mouse's
        /// current spot in the list. A hit on blank space, on a scroll bar or on a disabled element
        /// raises nothing.
        /// </summary>
        private void ItemsListView_Click(object sender, EventArgs e)
        {
            var result = VisualTreeHelper.HitTest(this.ItemsListView, Mouse.GetPosition(this.ItemsListView));
            var elem = result == null ? null : result.VisualHit as FrameworkElement;
            var item = GetItem(this.ItemsListView, elem);

            if (elem != null && elem.IsEnabled && item != null)
            {
                // No mouse event arguments exist for this path, so handlers of ItemMouseClick get
                // null in place of them.
                ItemMouseClick(this, new ItemMouseEventArgs(item, null));

                var command = this.ItemClickCommand;
                if (command != null)
                {
                    command.Execute(item);
                }
            }
        }

        /// <summary>
        /// Same pattern as the tree double click: only hits inside an item container count, and the
        /// command runs without a CanExecute check.
        /// </summary>
        protected void ItemsListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if ((e.OriginalSource is FrameworkElement))
            {
                var item = GetItem(this.ItemsListView, e.OriginalSource as FrameworkElement);
                if (item != null)
                {
                    ItemMouseDoubleClick(this, new ItemMouseEventArgs(item, e));

                    if (this.ItemDoubleClickCommand != null)
                        this.ItemDoubleClickCommand.Execute(item);
                }
            }
        }

        /// <summary>
        /// The data context of an element inside one of the control's item containers. Blank
        /// space and scroll bars inherit the panel's own data context, so they give null.
        /// </summary>
        private static object GetItem(ItemsControl control, FrameworkElement element)
        {
            // Takes the DataContext of the hit element itself, so an element inside a template
            // that sets its own DataContext yields that value and not the container's item.
            return element == null || ItemsControl.ContainerFromElement(control, element) == null ? null : element.DataContext;
        }

        /// <summary>
        /// Raises the event first, then passes the whole SelectionChangedEventArgs as the command
        /// parameter. Unlike the click commands, this one runs only when CanExecute returns true
        /// for those arguments.
        /// </summary>
        protected void ItemsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Call event
            ItemSelectionChanged(this, e);

            // Call command
            var command = this.ItemSelectionChangedCommand;
            // A null command is skipped, so leaving ItemSelectionChangedCommand unset is allowed.
            if (command != null && command.CanExecute(e))
            {
                command.Execute(e);
            }
        }
        #endregion
    }
}
