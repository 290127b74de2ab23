/*
 * Dialog state for editing one render layer, held in a change-notifying member. It closes itself
 * as soon as the UI mode is neither preparing nor directing. The dialog view itself comes from the
 * view model's dialog factory in CreateDialog.
 */
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.RenderLayers;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs.Editor
{
    public class EditRenderLayerDialogData : BaseDialogData
    {
        private readonly NotifyMember<RenderLayer> m_RenderLayer;

        public EditRenderLayerDialogData()
        {
            m_RenderLayer = new NotifyMember<RenderLayer>(this, () => RenderLayer);
        }

        public RenderLayer RenderLayer
        {
            get { return m_RenderLayer.Value; }
            set { m_RenderLayer.Value = value; }
        }

        #region UIMode Handling

        protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
        {
            // Base handling runs first. After that, any mode other than preparing or directing,
            // such as a switch out of both, closes the dialog.
            base.OnUIModeChanged(oldMode, newMode, mode);

            if (!(mode.IsPreparing || mode.IsDirecting))
            {
                CloseDialog();
            }
        }

        #endregion

        #region Dialog Members

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateEditRenderLayerDialog(this);
        }

        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();
        }

        #endregion
    }
}
