/*
 * View-model for the character editing dialog. It loads the attachment categories for the
 * character's style and tracks the selected category and item. A new item choice is sent to the
 * API, but choosing a category only picks the item that matches the character's current
 * attachment, without echoing it back. A synthetic import entry opens a file dialog for ASE
 * models, or FBX models when that feature is licensed. A secondary item dialog follows the main
 * dialog's visibility, the appearance toggle and attachment changes; its show and hide calls are
 * deferred through the dispatcher. Attachment and licence subscriptions are made when the dialog
 * is created and removed when it closes.
 */
namespace Garvelix.UI.ViewModel.Dialogs.Editor
{
    using Library;
    using Library.Commands;
    using Library.Extensions;
    using Services.Api;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Input;
    using System.Windows.Data;
    using Actors;
    using Dialogs;
    using Data;
    using Dialogs.File;
    using CharacterItem = Data.CharacterItem;

    /// <summary>
    /// Works on the base class's Actor, which the Character property casts to Character, giving
    /// null for any other actor type.
    /// </summary>
    public class EditCharacterDialogData
        :
        EditActorDialogData
    {
        #region Constructor and Fields

        private NotifyMember<bool> m_IsShowingAppearance;
        private NotifyMember<CharacterItemCategory> m_Category;
        private NotifyMember<CharacterItem> m_Item;
        /// <summary>
        /// Synthetic entry with ID -1 offered in categories that have a socket name. Reference
        /// equality with it marks an import choice, and an attachment whose ItemID is -1 maps back
        /// to it.
        /// </summary>
        private CharacterItem m_ImportItem;
        private CollectionViewSource m_BodyProperties;
        private CollectionViewSource m_DecalProperties;
        /// <summary>
        /// True only while the Category setter selects the item matching the existing attachment,
        /// so the Item setter does not send that selection back to the API.
        /// </summary>
        private bool m_IsSyncingCategory;

        public EditCharacterDialogData(Character character)
            :
            base(character)
        {
            // Starts false; every change re-runs SyncItemDialog, which shows the item dialog only
            // while this is true.
            m_IsShowingAppearance = new NotifyMember<bool>(this, "IsShowingAppearance", false);
            m_IsShowingAppearance.Changed += IsShowingAppearance_Changed;

            // Categories depend on the character's style, so characters of different styles get
            // different trees.
            Categories = GarvelixViewModel.Instance.Database.GetCharacterItemCategories(character.Style.ID);
            // Without the UnknownCharacter feature, every item in categories 58 and 59 under
            // category 104, except the first item of each, is marked RequiresPlayPlus. The
            // first item is left as it is.
            if (!ApiManager.IsFeatureLicenced(FeatureTypeID.UnknownCharacter))
            {
                var morph = Category<CharacterItem>.GetCategoryByID(Categories, 104);
                if (morph != null)
                {
                    var unknowns = Category<CharacterItem>.GetCategoryByID(morph.Categories, 58);
                    var vampires = Category<CharacterItem>.GetCategoryByID(morph.Categories, 59);
                    CharacterItem first;
                    if (unknowns != null)
                    {
                        // On an empty category first is null and the loop has nothing to mark.
                        first = unknowns.Items.ElementAtOrDefault(0);
                        foreach (var item in unknowns.Items)
                        {
                            if (item != first)
                            {
                                item.NotifyLicenceType(ContentPackLicence.RequiresPlayPlus);
                            }
                        }
                    }
                    if (vampires != null)
                    {
                        foreach (var item in vampires.Items)
                        {
                            first = vampires.Items.ElementAtOrDefault(0);
                            if (item != first)
                            {
                                item.NotifyLicenceType(ContentPackLicence.RequiresPlayPlus);
                            }
                        }
                    }
                }
            }

            // Items is computed from Category, so its name is passed here alongside Category's.
            m_Category = new NotifyMember<CharacterItemCategory>(this, "Category", null, "Items");
            m_Item = new NotifyMember<CharacterItem>(this, "Item");

            // ID -1 matches the ItemID that the Category setter treats as an imported attachment.
            m_ImportItem = new CharacterItem
            {
                ID = -1,
                Label = "[UIEditCharacterDialog]LABEL_IMPORT",
                Icon = "/Resources/ActorTypes/ImportedAttachment.png",
            };
            // On a Play licence the import entry is marked RequiresPlayPlus, as the locked morph items are.
            if (GarvelixViewModel.Instance.Licence.IsPlay)
            {
                m_ImportItem.NotifyLicenceType(ContentPackLicence.RequiresPlayPlus);
            }

            if (!Categories.IsEmpty())
            {
                // Only the first category's IsSelected flag is set; the constructor itself never
                // assigns Category, which stays null until something sets it.
                Categories[0].IsSelected = true;
            }

            AppearanceItemClickCommand = new DelegateCommand<object>(OnAppearanceItemClicked);
            DownloadTemplateCommand = new DelegateCommand(DownloadTemplate);
            // The import command is enabled only through CanShowImportItemDialog, which needs a
            // category with a socket name.
            ShowImportItemDialogCommand = new DelegateCommand(OnShowImportItemDialog, CanShowImportItemDialog);
        }

        #endregion

        #region Properties

        public Character Character
        {
            get
            {
                return Actor as Character;
            }
        }

        public EditCharacterItemDialogData ItemDialog
        {
            get;
            private set;
        }

        public Boolean IsShowingAppearance
        {
            get
            {
                return m_IsShowingAppearance.Value;
            }
            set
            {
                m_IsShowingAppearance.Value = value;
            }
        }

        public ObservableCollection<CharacterItemCategory> Categories
        {
            get;
            private set;
        }

        public CharacterItemCategory Category
        {
            get
            {
                return m_Category.Value;
            }
            set
            {
                // Every Item assignment below runs with the sync flag set, so the API is not
                // called; the unavailable-item and import branches of the Item setter still run.
                m_IsSyncingCategory = true;

                m_Category.Value = value;

                if (m_Category.Value != null)
                {
                    // Only the first attachment whose CategoryID matches is used, if several
                    // match.
                    var selectedItem = Character.Attachments.FirstOrDefault(i => i.CategoryID == m_Category.Value.ID);
                    if (selectedItem != null)
                    {
                        if (selectedItem.ItemID == -1)
                        {
                            Item = m_ImportItem;
                        }
                        else
                        {
                            Item = Category.Items.FirstOrDefault(i => i.ID == selectedItem.ItemID);
                        }
                    }
                    else
                    {
                        // With no attachment in this category the none item is chosen; Item
                        // becomes null when no item has NoneItemID.
                        Item = Category.Items.FirstOrDefault(i => i.ID == Category.NoneItemID);
                    }
                }
                else
                {
                    // Writes the field directly, so the Item setter's licence, import, API and
                    // dialog-sync steps are all skipped.
                    m_Item.Value = null;
                }

                m_IsSyncingCategory = false;
            }
        }

        /// <summary>
        /// Yields the none item first, then the import entry, then the rest. Example: NoneItemID 0,
        /// items with IDs 5, 0 and 7, and a socket name give 0, import, 5, 7. Without a socket name
        /// the result is 0, 5, 7.
        /// </summary>
        public IEnumerable<CharacterItem> Items
        {
            get
            {
                var category = Category;
                if (category != null)
                {
                    // A negative NoneItemID means the category has no leading none item.
                    if (category.NoneItemID >= 0)
                    {
                        var noneItem = category.Items.FirstOrDefault(i => i.ID == category.NoneItemID);
                        if (noneItem != null)
                        {
                            yield return noneItem;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(category.SocketName))
                    {
                        yield return m_ImportItem;
                    }

                    foreach (var item in category.Items)
                    {
                        // Skips the none item so it appears only once, at the head.
                        if (item.ID == category.NoneItemID)
                        {
                            continue;
                        }

                        yield return item;
                    }
                }
            }
        }

        public CharacterItem Item
        {
            get
            {
                return m_Item.Value;
            }
            set
            {
                // The value is stored before any check, so even an unavailable item stays selected
                // while the licence dialog opens.
                m_Item.Value = value;

                if (value != null && value.IsUnavailable)
                {
                    GetVM().DialogStates.LicenseActivation.ShowDialog(true);
                }
                else if (value == m_ImportItem)
                {
                    // Opens the import dialog when the category has no attachment yet or its
                    // attachment has an Item; otherwise the import entry is only selected.
                    var attachment = GetCharacterItemActor();
                    if (attachment == null || attachment.Item != null)
                    {
                        OnShowImportItemDialog();
                    }
                }
                else if (!m_IsSyncingCategory && value != null && !ApiManager.IsInHandler)
                {
                    ApiManager.SetCharacterAttachmentItem(Character.ID, value.ID);
                }

                // Runs on every branch, so the item dialog always follows the new selection.
                SyncItemDialog();
            }
        }

        /// <summary>
        /// Returns the character's attachment for the current category, or null when no item is
        /// selected; it reads Category.ID, so Category must be set whenever Item is.
        /// </summary>
        public Actors.CharacterItem GetCharacterItemActor()
        {
            var item = Item;
            if (item != null)
            {
                return Character.Attachments.FirstOrDefault(i => i.CategoryID == Category.ID);
            }
            return null;
        }

        public ICollectionView BodyProperties
        {
            get
            {
                // Built once on first access; later reads reuse the same view over
                // Character.Properties.
                if (m_BodyProperties == null)
                {
                    m_BodyProperties = new CollectionViewSource();
                    m_BodyProperties.Source = Character.Properties;
                    m_BodyProperties.Filter += BodyProperties_Filter;
                    // Sorted by GroupOrder, then TypeID, then Label, and grouped by Group.
                    m_BodyProperties.SortDescriptions.Add(new SortDescription("GroupOrder", ListSortDirection.Ascending));
                    m_BodyProperties.SortDescriptions.Add(new SortDescription("TypeID", ListSortDirection.Ascending));
                    m_BodyProperties.SortDescriptions.Add(new SortDescription("Label", ListSortDirection.Ascending));
                    m_BodyProperties.GroupDescriptions.Add(new PropertyGroupDescription("Group"));
                }

                return m_BodyProperties.View;
            }
        }

        public ICollectionView DecalProperties
        {
            get
            {
                if (m_DecalProperties == null)
                {
                    m_DecalProperties = new CollectionViewSource();
                    m_DecalProperties.Source = Character.Properties;
                    // Unsorted and ungrouped; the filter keeps only visible texture properties,
                    // the ones excluded from BodyProperties.
                    m_DecalProperties.Filter += DecalProperties_Filter;
                }
                return m_DecalProperties.View;
            }
        }

        public Boolean IsPlayPlus
        {
            get
            {
                return GetVM().Licence.IsPlayPlus;
            }
        }

        public ICommand AppearanceItemClickCommand
        {
            get;
            private set;
        }

        public ICommand DownloadTemplateCommand
        {
            get;
            private set;
        }

        public ICommand ShowImportItemDialogCommand
        {
            get;
            private set;
        }

        #endregion

        #region Events

        private void OnAppearanceItemClicked(object parameter)
        {
            // Only the import entry reacts to a click here; other items are selected through the
            // Item setter.
            if (parameter == m_ImportItem)
            {
                OnShowImportItemDialog();
            }
        }

        private void DownloadTemplate()
        {
            // Picks the help page for the Chinese locale or the default one.
            if (GarvelixViewModel.Instance.IsChinese)
            {
                Process.Start("http://cn.animator.example/Info/custom-textures");
            }
            else
            {
                Process.Start("http://www.animator.example/Info/98/Custom-textures");
            }
        }

        private bool CanShowImportItemDialog()
        {
            var category = this.Category;
            // Same test that decides whether Items lists the import entry.
            if (category != null && !string.IsNullOrWhiteSpace(category.SocketName))
            {
                return true;
            }
            return false;
        }

        private void OnShowImportItemDialog()
        {
            // Without the customisation feature the licence activation dialog opens instead of the
            // file dialog.
            if (ApiManager.IsFeatureLicenced(FeatureTypeID.CharacterCustomisation))
            {
                // When FBX import is not licensed the FBX pattern becomes an empty string in the
                // model filter.
                var isFbx = ApiManager.IsFeatureLicenced(FeatureTypeID.FbxImport);
                var dialog = new OpenFileDialogData
                {
                    Filters = new[] 
                    { 
                            FileDialogData.GetLocalisedFilter("UIEditCharacterDialog", "FILEFILTER_MODEL", new[] { "*.ase", (isFbx) ? "*.fbx" : "" }),
                            FileDialogData.GetLocalisedFilter("UIEditCharacterDialog", "FILEFILTER_ALL", new[] { "*.*" })
					}, 
                    OpenCommand = new DelegateCommand<string>(OnImportAttachment) 
                };
                dialog.ShowDialog();
            }
            else
            {
                GetVM().DialogStates.LicenseActivation.ShowDialog(true);
            }
        }

        /// <summary>
        /// Imports into the current Category, so Category must be non-null; empty or whitespace
        /// names are ignored.
        /// </summary>
        private void OnImportAttachment(string fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                // Lower-cased so that, for example, "Model.ASE" matches the ".ase" case.
                var fileExtension = Path.GetExtension(fileName).ToLowerInvariant();
                var isFbx = ApiManager.IsFeatureLicenced(FeatureTypeID.FbxImport);
                var importedAttachment = false;
                switch (fileExtension)
                {
                    case ".ase":
                        ApiManager.ImportAseCharacterAttachment(Character.ID, Category.ID, fileName);
                        importedAttachment = true;
                        break;
                    case ".fbx":
                        if (isFbx)
                        {
                            ApiManager.ImportFbxCharacterAttachment(Character.ID, Category.ID, fileName);
                            importedAttachment = true;
                        }
                        break;
                }
                // An unlicensed .fbx file and any other extension both end here with the
                // unknown-format error.
                if (!importedAttachment)
                {
                    GarvelixViewModel.Instance.ShowErrorDialog(ApiManager.Localise("ErrorCodes", "ECC_UnknownFormat"), ErrorID.ENCODER);
                }
            }
        }

        #endregion

        #region UI

        /// <summary>
        /// Decides both flags now and defers the actual show and hide. The item dialog is shown
        /// only when the main dialog is visible, appearance is on and the category has an
        /// attachment; in every other case it is hidden.
        /// </summary>
        private void SyncItemDialog()
        {
            var dialog = Dialog;
            bool showCharacterDialog = false;
            bool showItemDialog = false;
            if (dialog != null && dialog.IsVisible)
            {
                if (IsShowingAppearance)
                {
                    var itemDialog = ItemDialog;
                    if (itemDialog == null)
                    {
                        // The item dialog is created once and then reused for each new attachment.
                        itemDialog = new EditCharacterItemDialogData();
                        ItemDialog = itemDialog;
                    }

                    var attachment = GetCharacterItemActor();
                    itemDialog.Item = attachment;

                    showCharacterDialog = true;
                    showItemDialog = (attachment != null);
                }
            }

            // BeginInvoke queues the calls on the dialogs' dispatcher, so they run after the
            // current handler returns.
            GetVM().Dialogs.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (showItemDialog) ShowItemDialog(); else HideItemDialog();
                // The main dialog is shown again after the item dialog whenever appearance is
                // showing.
                if (showCharacterDialog) ShowDialog();
            }));
        }

        private void ShowItemDialog()
        {
            var dialog = ItemDialog;
            if (dialog != null)
            {
                dialog.ShowDialog(true);
            }
        }

        private void HideItemDialog()
        { 
            var dialog = ItemDialog;
            // Hides only a visible item dialog, so repeated syncs do not hide it twice.
            if (dialog != null && dialog.IsDialogVisible)
            {
                dialog.HideDialog();
            }
        }

        private void CloseItemDialog()
        {
            var dialog = ItemDialog;
            if (dialog != null)
            {
                dialog.CloseDialog();
            }
        }

        #endregion

        #region Overrides / Events

        private void CharacterItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncItemDialog();
        }

        private void Licence_LicenceChanged(object sender, EventArgs e)
        {
            // The licence may change while the dialog is open, so bindings on IsPlayPlus are
            // refreshed.
            NotifyChanged(() => IsPlayPlus);
        }

        private void IsShowingAppearance_Changed(object sender, ChangedEventArgs<bool> e)
        {
            SyncItemDialog();
        }

        private void BodyProperties_Filter(object sender, FilterEventArgs e)
        {
            // Rejected by default; texture properties are left out here because DecalProperties
            // shows them.
            e.Accepted = false;
            var property = e.Item as Props.BaseProperty;
            if (property != null)
            {
                if (property is Props.TextureProperty)
                {
                    return;
                }
                e.Accepted = property.IsVisible;
            }
        }

        private void DecalProperties_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = false;
            var property = e.Item as Props.TextureProperty;
            if (property != null)
            {
                e.Accepted = property.IsVisible;
            }
        }

        protected override View.IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateEditCharacterDialog(this);
        }

        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();
            // Paired with the removals in OnDialogClosed, so handlers live only as long as the
            // dialog.
            Character.Attachments.CollectionChanged += CharacterItems_CollectionChanged;
            GetVM().Licence.LicenceChanged += Licence_LicenceChanged;
        }

        protected override void OnDialogShown()
        {
            base.OnDialogShown();
            // Reapplies the item dialog state each time the main dialog appears.
            SyncItemDialog();
        }

        protected override void OnDialogHidden()
        {
            base.OnDialogHidden();
            HideItemDialog();
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();
            // The item dialog is closed before the handlers are detached, so it does not outlive
            // the main dialog.
            CloseItemDialog();
            Character.Attachments.CollectionChanged -= CharacterItems_CollectionChanged;
            GetVM().Licence.LicenceChanged -= Licence_LicenceChanged;
        }

        #endregion
    }
}
