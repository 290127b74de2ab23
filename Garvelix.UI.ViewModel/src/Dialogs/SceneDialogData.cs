using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Choices;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
    /// <summary>
    /// Defines all of the data for the "Scene" dialog.
    /// </summary>
    public class SceneDialogData : BaseDialogData
    {
        private ChoiceItem<ActorTypeID>[] m_Categories;
        private NotifyMember<ActorTypeID> m_Category;
        private FilteredObservableCollection<Actor> m_Actors;

        private NotifyMember<double> m_MemoryPercentage;
        private NotifyMember<double> m_UsedPhysicalMemory;
        private NotifyMember<double> m_TotalPhysicalMemory;
        private NotifyMember<double> m_UsedVirtualMemory;
        private NotifyMember<double> m_TotalVirtualMemory;

        /// <summary>
        /// Initializes a new instance of the <see cref="SceneDialogData"/> class.
        /// </summary>
        public SceneDialogData()
        {
            // The default category is Actor, which IsCompatibleWithCategory treats as "all", so
            // every listed type shows until the user picks another category.
            m_Category = new NotifyMember<ActorTypeID>(this, "Category", ActorTypeID.Actor, "Actors");
            ChosenActors = new ObservableCollection<PhysicalActor>();

            m_MemoryPercentage = new NotifyMember<double>(this, "MemoryPercentage", 0);
            m_UsedPhysicalMemory = new NotifyMember<double>(this, "UsedPhysicalMemory", 0);
            m_TotalPhysicalMemory = new NotifyMember<double>(this, "TotalPhysicalMemory", 0);
            m_UsedVirtualMemory = new NotifyMember<double>(this, "UsedVirtualMemory", 0);
            m_TotalVirtualMemory = new NotifyMember<double>(this, "TotalVirtualMemory", 0);

            // Subscribed once here and never removed, because the collection lives as long as this
            // object; engine-side subscriptions are instead tied to the dialog's lifetime.
            ChosenActors.CollectionChanged += ChosenActors_CollectionChanged;
        }

        /// <summary>
        /// Gets all of the categories for the "Categories" combo box.
        /// </summary>
        /// <value>The list of categories.</value>
        public IEnumerable<ChoiceItem<ActorTypeID>> Categories
        {
            get
            {
                // Built on first read and cached, so the combo box always gets the same item
                // instances and its selection stays stable across rebinds.
                if (m_Categories == null)
                {
                    m_Categories = new ChoiceItem<ActorTypeID>[]
                    {
                        new ChoiceItem<ActorTypeID>("CATEGORY_ALL", ActorTypeID.Actor),
                        new ChoiceItem<ActorTypeID>("CATEGORY_CHARACTERS", ActorTypeID.Character),
                        new ChoiceItem<ActorTypeID>("CATEGORY_PROPS", ActorTypeID.Prop),
                        new ChoiceItem<ActorTypeID>("CATEGORY_BACKDROPS", ActorTypeID.Backdrop),
                        new ChoiceItem<ActorTypeID>("CATEGORY_EFFECTS", ActorTypeID.Effect),
                        new ChoiceItem<ActorTypeID>("CATEGORY_CAMERAS", ActorTypeID.Camera),
                        new ChoiceItem<ActorTypeID>("CATEGORY_LIGHTS", ActorTypeID.Light),
                        new ChoiceItem<ActorTypeID>("CATEGORY_GROUPS", ActorTypeID.Group),
                    };
                }

                return m_Categories;
            }
        }

        /// <summary>
        /// Gets the bound value for the "Category" combo box.
        /// </summary>
        /// <value>The category.</value>
        public ActorTypeID Category
        {
            get { return m_Category.Value; }
            set { m_Category.Value = value; }
        }

        /// <summary>
        /// Gets all of the actors for the Actors list.
        /// </summary>
        /// <value>The actors list.</value>
        public FilteredObservableCollection<Actor> Actors
        {
            get
            {
                if (m_Actors == null)
                {
                    // Created lazily because GetVM() is needed to reach the shared actor list; the
                    // filtered view wraps that list rather than a copy, so additions and removals
                    // in the scene show up here.
                    m_Actors = new FilteredObservableCollection<Actor>(GetVM().Actors.AllActors, null);
                    // Filtering depends on Category and on group state, so the view must be
                    // refreshed when either changes; ActorGroupChanged does this for groups.
                    m_Actors.Filter += Actors_Filter;
                }

                return m_Actors;
            }
        }

        /// <summary>
        /// Gets the list of currently chosen actors.
        /// </summary>
        /// <value>The chosen actors list.</value>
        public ObservableCollection<PhysicalActor> ChosenActors
        { get; set; }

        /// <summary>
        /// Gets or sets the memory percentage.
        /// </summary>
        /// <value>The memory percentage.</value>
        public double MemoryPercentage
        {
            get { return m_MemoryPercentage.Value; }
            set { m_MemoryPercentage.Value = value; }
        }

        /// <summary>
        /// Gets or sets the amount of used physical memory.
        /// </summary>
        /// <value>The used physical memory.</value>
        public double UsedPhysicalMemory
        {
            get { return m_UsedPhysicalMemory.Value; }
            set { m_UsedPhysicalMemory.Value = value; }
        }

        /// <summary>
        /// Gets or sets the amount of total physical memory.
        /// </summary>
        /// <value>The total physical memory.</value>
        public double TotalPhysicalMemory
        {
            get { return m_TotalPhysicalMemory.Value; }
            set { m_TotalPhysicalMemory.Value = value; }
        }

        /// <summary>
        /// Gets or sets the amount of used virtual memory.
        /// </summary>
        /// <value>The used virtual memory.</value>
        public double UsedVirtualMemory
        {
            get { return m_UsedVirtualMemory.Value; }
            set { m_UsedVirtualMemory.Value = value; }
        }

        /// <summary>
        /// Gets or sets the amount of total virtual memory.
        /// </summary>
        /// <value>The total virtual memory.</value>
        public double TotalVirtualMemory
        {
            get { return m_TotalVirtualMemory.Value; }
            set { m_TotalVirtualMemory.Value = value; }
        }

        /// <summary>
        /// Gets the command to execute to display the "Edit Chosen Actor" dialog.
        /// </summary>
        /// <value>The edit command.</value>
        public ICommand EditCommand
        {
            get { return GlobalCommands.ShowEditChosenActorDialog; }
        }

        /// <summary>
        /// Gets the command to execute to delete one or more chosen actors.
        /// </summary>
        /// <value>The delete command.</value>
        public ICommand DeleteCommand
        {
            get { return GlobalCommands.DeleteChosenActor; }
        }

        /// <summary>
        /// Gets the command to execute to set the camera focus on one or more chosen actors.
        /// </summary>
        /// <value>The "Focus on" command.</value>
        public ICommand LookAtCommand
        {
            get { return GlobalCommands.LookAtChosenActor; }
        }

        /// <summary>
        /// Gets the command to execute to move stage characters to the focus point of one or more chosen actors.
        /// </summary>
        /// <value>The "Move to" command.</value>
        public ICommand MoveToCommand
        {
            get { return GlobalCommands.MoveToChosenActor; }
        }

        protected override bool RestoreAfterLoading
        {
            get { return true; }
        }

        private bool Actors_Filter(object item)
        {
            // More than one of these casts can succeed for the same item, since a Group is also an
            // Actor; each check below looks at only one aspect.
            Actor actor = item as Actor;
            Group group = item as Group;
            PhysicalActor physicalActor = item as PhysicalActor;

            // Only permanent group actors can be selected.
            if (group != null && !group.IsPermanent)
                return false;

            // Grouped physical actors are excluded.
            if (physicalActor != null && physicalActor.IsGrouped)
                return false;

            // Items that are not actors are always rejected, as are actor types not listed in
            // IsCompatibleWithCategory.
            return actor != null && IsCompatibleWithCategory(Category, actor.TypeID);
        }

        private void ChosenActors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Skipped while the engine is raising its own handler, so a selection pushed in from
            // the engine is not sent straight back to it and does not loop.
            if (ApiManager.IsInitialised && !ApiManager.IsInHandler)
            {
                // Group-typed entries are sent only when they are permanent Group instances; all
                // other types pass through unchanged.
                var selectedActors = ChosenActors.Where(a => a.TypeID != ActorTypeID.Group || a is Group && (a as Group).IsPermanent);
                ApiManager.SelectActors(selectedActors.Select(a => a.ID));
            }
        }

        private void Memory_Changed(object sender, System.EventArgs e)
        {
            // Every value is read again from the memory service on each change, so the panel shows
            // one consistent snapshot.
            TotalPhysicalMemory = GetVM().Memory.TotalPhysical.Gb;
            UsedPhysicalMemory = GetVM().Memory.UsedPhysical.Gb;

            TotalVirtualMemory = GetVM().Memory.TotalVirtual.Gb;
            UsedVirtualMemory = GetVM().Memory.UsedVirtual.Gb;

            // WorkingUsedPercentage comes from the service as it is; it is not derived from the
            // four Gb values above.
            MemoryPercentage = GetVM().Memory.WorkingUsedPercentage;
        }

        private void Actors_ChosenActorsChanged(object sender, EventArgs<IEnumerable<PhysicalActor>> e)
        {
            // Clear then AddRange raises CollectionChanged more than once; while
            // ApiManager.IsInHandler is true the handler does not push these partial states back
            // to the engine.
            ChosenActors.Clear();
            ChosenActors.AddRange(e.Value);
        }

        private void Actors_ActorGroupChanged(object sender, EventArgs<Group> e)
        {
            // Refresh so that the filter runs again.
            Actors.Refresh();
        }

        /// <summary>
        /// Tests whether or not an actor type is compatible with a given category.
        /// </summary>
        /// <param name="categoryTypeID">The id of the category to filter by.</param>
		/// <param name="typeID">The id of the type to check.</param>
		/// <returns>True if the type is compatible with the given category; otherwise, false.</returns>
        private bool IsCompatibleWithCategory(ActorTypeID categoryTypeID, ActorTypeID typeID)
        {
            // Types not listed here, including Actor itself, are never compatible with any
            // category.
            switch (typeID)
            {
                case ActorTypeID.Character:
                case ActorTypeID.Camera:
                case ActorTypeID.Prop:
                case ActorTypeID.Light:
                case ActorTypeID.Backdrop:
                case ActorTypeID.Effect:
                case ActorTypeID.Group:
                case ActorTypeID.ImportedCharacter:
                case ActorTypeID.Wall:
                    // If the category is "any", "props" or "characters" and we have an item that matches then return it.
                    if (categoryTypeID == ActorTypeID.Actor || typeID == categoryTypeID ||
                        (categoryTypeID == ActorTypeID.Prop && typeID == ActorTypeID.Wall) ||
                        (categoryTypeID == ActorTypeID.Character && typeID == ActorTypeID.ImportedCharacter))
                        return true;

                    break;
            }

            return false;
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateSceneDialog(this);
        }

        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();
            // Engine events are subscribed only while the dialog exists and are removed in
            // OnDialogClosed, so a closed dialog is not kept alive or updated by them.
            GetVM().Memory.Changed += Memory_Changed;
            GetVM().Actors.ChosenActorsChanged += Actors_ChosenActorsChanged;
            GetVM().Actors.ActorGroupChanged += Actors_ActorGroupChanged;
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();
            // These must match the subscriptions in OnDialogCreated exactly, or a later reopen
            // would attach the handlers twice.
            GetVM().Memory.Changed -= Memory_Changed;
            GetVM().Actors.ChosenActorsChanged -= Actors_ChosenActorsChanged;
            GetVM().Actors.ActorGroupChanged -= Actors_ActorGroupChanged;
        }
    }
}
