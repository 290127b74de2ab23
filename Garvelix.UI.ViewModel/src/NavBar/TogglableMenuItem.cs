/*
 * Wraps two menu items and shows whichever one is active as a single IMenuItem. Its own Command
 * chooses the active item inside CanExecute: the second item is chosen when its command can run,
 * otherwise the first. Execute is then passed on to the active item's command. Property and
 * CanExecuteChanged events from both wrapped items are raised again on this object. Switching Item
 * goes through a NotifyMember that was given the names of every forwarded property.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.ComponentModel;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;

namespace Garvelix.UI.ViewModel.NavBar
{
    [System.Diagnostics.DebuggerDisplay("Label = {Label}")]
    public class TogglableMenuItem : BaseNotify, IMenuItem
    {
        private IMenuItem m_Item1;
        private IMenuItem m_Item2;
        private NotifyMember<IMenuItem> m_Item;

        public TogglableMenuItem(IMenuItem item1, IMenuItem item2)
        {
            m_Item1 = item1;
            m_Item2 = item2;
            // Both items are subscribed, not only the active one, so a change on the inactive item
            // is also raised again under the same property name.
            m_Item1.PropertyChanged += new PropertyChangedEventHandler(Item_PropertyChanged);
            m_Item2.PropertyChanged += new PropertyChangedEventHandler(Item_PropertyChanged);

            // Either command changing state renotifies Command, which leads bindings to query
            // CanExecuteCommand again and so to choose the active item again.
            m_Item1.Command.CanExecuteChanged += new EventHandler(Item_CanExecuteChanged);
            m_Item2.Command.CanExecuteChanged += new EventHandler(Item_CanExecuteChanged);

            // m_Item1 is the starting active item; the names after it are the forwarded
            // properties, registered alongside "Item" so they can be notified when the active item
            // switches.
            m_Item = new NotifyMember<IMenuItem>(this, "Item", m_Item1,
                "Label",
                "NormalImage",
                "HighlightImage",
                "ImageWidth",
                "ImageHeight",
                "Keys",
                "IsSelected",
                "IsCheckable",
                "IsChecked",
                "Command",
                "IsRightAligned",
                "IsSeparator",
                "RequiresPlayPlus");

            // This wrapper is not either item's command, so choosing the item happens inside its
            // CanExecute.
            Command = new DelegateCommand(ExecuteCommand, CanExecuteCommand);
        }

        public string Label
        {
            get { return Item.Label; }
        }

        public string NormalImage
        {
            get { return Item.NormalImage; }
        }

        public string HighlightImage
        {
            get { return Item.HighlightImage; }
        }

        public double ImageWidth
        {
            get { return Item.ImageWidth; }
        }

        public double ImageHeight
        {
            get { return Item.ImageHeight; }
        }

        public string Keys
        {
            get { return Item.Keys; }
        }

        public bool IsSelected
        {
            get { return Item.IsSelected; }
        }

        public bool IsCheckable
        {
            get { return Item.IsCheckable; }
        }

        public bool IsChecked
        {
            get { return Item.IsChecked; }
            // Writes only to the active item; the other item keeps its own IsChecked.
            set { Item.IsChecked = value; }
        }

        public ICommand Command { get; private set; }

        public bool IsRightAligned
        {
            get { return Item.IsRightAligned;}
        }

        public bool IsSeparator
        {
            get { return Item.IsSeparator; }
        }

        public IMenuItem Item
        {
            get { return m_Item.Value; }
            private set { m_Item.Value = value; }
        }

        public bool RequiresPlayPlus
        {
            get { return Item.RequiresPlayPlus; }
        }

        /// <summary>
        /// Always null, whichever item is active.
        /// </summary>
        public virtual ObservableCollection<IMenuItem> Items
        {
            get { return null; }
        }

        /// <summary>
        /// This query sets Item as a side effect. If m_Item2 can execute, Item becomes m_Item2 and
        /// the result is true. If only m_Item1 can, Item becomes m_Item1 and the result is true. If
        /// neither can, Item falls back to m_Item1 and the result is false.
        /// </summary>
        bool CanExecuteCommand(object parameter)
        {
            if (m_Item2.Command.CanExecute(parameter))
            {
                Item = m_Item2;
                return true;
            }

            if (m_Item1.Command.CanExecute(parameter))
            {
                Item = m_Item1;
                return true;
            }

            Item = m_Item1;
            return false;
        }

        /// <summary>
        /// Runs the command of the item chosen by the latest CanExecuteCommand call, or m_Item1 if
        /// none has been made yet.
        /// </summary>
        void ExecuteCommand(object parameter)
        {
            var item = Item;
            if (item != null)
            {
                Item.Command.Execute(parameter);
            }
        }

        void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyChanged(e.PropertyName);
        }

        /// <summary>
        /// Reported as "Command" because bindings see this class's own wrapping Command.
        /// </summary>
        void Item_CanExecuteChanged(object sender, EventArgs e)
        {
            NotifyChanged("Command");
        }
    }
}
