/*
 * Dialog view model listing the database's content packs, with install and uninstall commands that
 * take the pack as the command parameter. Whether each action is allowed is decided by the data
 * service's status checks, and the actions themselves go to the services API.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Garvelix.Services.Data;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
    public class ContentPacksDialogData : BaseDialogData
    {
        public IEnumerable<ContentPack> ContentPacks
        {
            get { return GetVM().Database.ContentPacks; }
        }

        /// <summary>
        /// Creates a new command on every read. A parameter that is not a ContentPack becomes null,
        /// which disables the command and makes execution do nothing.
        /// </summary>
        public ICommand InstallCommand
        {
            get
            {
                ICommand command = new DelegateCommand(
                    parameter => Install(parameter as ContentPack),
                    parameter => CanInstall(parameter as ContentPack));
                return command;
            }
        }

        public ICommand UninstallCommand
        {
            get
            {
                ICommand command = new DelegateCommand(
                    parameter => Uninstall(parameter as ContentPack),
                    parameter => CanUninstall(parameter as ContentPack));
                return command;
            }
        }

        /// <summary>
        /// Install is allowed when the pack is not installed, not already installing, and
        /// update-compatible. It is also allowed for an installed pack that is marked to be
        /// uninstalled.
        /// </summary>
        private bool CanInstall(ContentPack pack)
        {
            if (pack != null)
            {
                if (!DataService.IsContentPackInstalled(pack.ID) &&  !DataService.IsContentPackInstalling(pack.ID) && DataService.IsContentPackUpdateCompatible(pack.ID))
                {
                    return true;
                }
                else if (DataService.IsContentPackToBeUninstalled(pack.ID))
                {
                    return true;
                }
            }
            return false;
        }

        private void Install(ContentPack pack)
        {
            if (pack != null)
            {
                Services.Api.ApiManager.InstallContentPack(pack.ID);
            }
        }

        /// <summary>
        /// For a pack marked to be uninstalled, this returns false while CanInstall returns true,
        /// so only install is enabled.
        /// </summary>
        private bool CanUninstall(ContentPack pack)
        {
            if (pack != null && DataService.IsContentPackInstalled(pack.ID) && !DataService.IsContentPackToBeUninstalled(pack.ID))
            {
                return true;
            }
            return false;
        }

        private void Uninstall(ContentPack pack)
        {
            if (pack != null)
            {
                Services.Api.ApiManager.UninstallContentPack(pack.ID);
            }
        }

        private IDataService DataService
        {
            get { return ServiceManager.Service; }
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateContentPacksDialog(this);
        }
    }
}
