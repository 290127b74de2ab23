/*
 * Shows a Texture and supports dragging it out and dropping one in, with DragHelper handling the
 * mouse tracking and the data format. Preview mouse-down and move events go to DragHelper only
 * while AllowDrag is true. Once the pointer moves past the system drag distance with the left
 * button held, DragHelper raises DragStarted, and the handler here starts a copy drag of the
 * current Texture. A drop that carries texture data is written to the Texture property, which
 * binds two way by default, so a bound source receives the dropped texture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Garvelix.UI.View.Helpers;
using Garvelix.UI.View.WindowPanes;
using Garvelix.UI.ViewModel.Media;

namespace Garvelix.UI.View.Controls
{
    /// <summary>
    /// Provides a visual view of the texture and drag/drop facility
    /// </summary>
    public class TextureBox : Control
    {
        DragHelper m_DragHelper;

        public TextureBox()
        {
            m_DragHelper = new DragHelper(this);
            m_DragHelper.DragStarted += new EventHandler(DragHelper_DragStarted);

            // Without AllowDrop, WPF would not raise OnDragOver and OnDrop for this control.
            AllowDrop = true;
            AllowDrag = true;
        }

        /// <summary>
        /// Gets or sets the texture
        /// </summary>
        public Texture Texture
        {
            get { return (Texture)GetValue(TextureProperty); }
            set { SetValue(TextureProperty, value); }
        }
        public static readonly DependencyProperty TextureProperty =
            DependencyProperty.Register("Texture", typeof(Texture), typeof(TextureBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }
        public static readonly DependencyProperty ClickCommandProperty =
            DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(TextureBox), new PropertyMetadata(null));

        public bool AllowDrag
        {
            get { return (bool)GetValue(AllowDragProperty); }
            set { SetValue(AllowDragProperty, value); }
        }
        public static readonly DependencyProperty AllowDragProperty =
            DependencyProperty.Register("AllowDrag", typeof(bool), typeof(TextureBox), new UIPropertyMetadata(true));

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            if (AllowDrag)
            {
                m_DragHelper.MouseDown(e);
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);

            if (AllowDrag)
            {
                m_DragHelper.MouseMove(e);
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            // Only DragHelper's texture format is accepted. Colour data or foreign data gets the
            // no-drop effect.
            if (!m_DragHelper.IsTexturePresent(e.Data))
            {
                e.Effects = DragDropEffects.None;
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);

            if (m_DragHelper.IsTexturePresent(e.Data))
            {
                Texture texture = m_DragHelper.GetTexture(e.Data);
                // Writing through SetValue updates the bound source as well, because of the
                // two-way default on TextureProperty.
                SetValue(TextureProperty, texture);
            }
        }

        void DragHelper_DragStarted(object sender, EventArgs e)
        {
            // StartDragTexture starts the drag only if mouse capture succeeds. Otherwise nothing
            // happens, and a later mouse move can raise DragStarted again.
            m_DragHelper.StartDragTexture(Texture);
        }
    }
}
