using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Garvelix.UI.View.Controls;
using Garvelix.UI.ViewModel.Media;

namespace Garvelix.UI.View.Helpers
{
    /// <summary>
    /// Helper class to handle drag/drop operations
    /// </summary>
    class DragHelper
    {
        /// <summary>
        /// Every DragHelper is built for one control, whose mouse capture gates the start of a drag
        /// and is the drag source.
        /// </summary>
        private UIElement m_Control;
        private bool m_IsDragging;
        private Point m_StartPosition;

        /// <summary>
        /// Data format names for DataObject; a drop target must use the same strings to find the
        /// payload.
        /// </summary>
        readonly string m_ColourID = "garvelix.colour";
        readonly string m_TextureID = "garvelix.texture";

        public DragHelper(UIElement control)
        {
            m_Control = control;
        }

        /// <summary>
        /// Raised when dragging started
        /// </summary>
        public event EventHandler DragStarted = delegate { };

        /// <summary>
        /// Handle PreviewMouseDownEvent
        /// </summary>
        /// <param name="e"></param>
        /// <remarks>This method needs to be called from an override to PreviewMouseDownEvent in a UIElement</remarks>
        public void MouseDown(MouseButtonEventArgs e)
        {
            // Only a fresh single left click arms a drag, so double clicks and clicks made while
            // the control holds capture are ignored.
            if (m_Control.IsMouseCaptured == false && e.ChangedButton == MouseButton.Left && e.ClickCount == 1)
            {
                m_IsDragging = true;
                // Position is taken relative to the window root so later moves compare in the same
                // space.
                m_StartPosition = e.GetPosition(null);
            }
        }

        /// <summary>
        /// Handle PreviewMouseMoveEvent
        /// </summary>
        /// <param name="e"></param>
        /// <remarks>This method needs to be called from an override to PreviewMouseMoveEvent in a UIElement</remarks>
        public void MouseMove(MouseEventArgs e)
        {
            if (m_IsDragging == true)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point pos = e.GetPosition(null);
                    Vector diff = m_StartPosition - pos;

                    // The system drag thresholds keep a small jitter during a click from starting
                    // a drag; either axis reaching its threshold is enough.
                    if ((Math.Abs(diff.X) >= SystemParameters.MinimumHorizontalDragDistance) ||
                        (Math.Abs(diff.Y) >= SystemParameters.MinimumVerticalDragDistance))
                    {
                        // This can fire on every move past the threshold until a handler clears
                        // m_IsDragging by starting the drag.
                        DragStarted(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Start a drag operation for a colour
        /// </summary>
        /// <param name="colour"></param>
        /// <remarks>This method doesn't return until the drag/drop is complete</remarks>
        public void StartDragColour(System.Windows.Media.Color colour)
        {
            // Capture is taken before DoDragDrop, and the drag only starts when capture succeeds.
            if (m_Control.CaptureMouse())
            {
				// Cleared before DoDragDrop blocks, so moves seen during the drag do not raise
				// DragStarted again.
				m_IsDragging = false;
                DataObject data = new DataObject(m_ColourID, colour);
                DragDrop.DoDragDrop(m_Control, data, DragDropEffects.Copy);
                m_Control.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Start a drag operation for a texture
        /// </summary>
        /// <param name="texture"></param>
        /// <remarks>This method doesn't return until the drag/drop is complete</remarks>
        public void StartDragTexture(Texture texture)
        {
            if (m_Control.CaptureMouse())
            {
				m_IsDragging = false;
                DataObject data = new DataObject(m_TextureID, texture);
                DragDrop.DoDragDrop(m_Control, data, DragDropEffects.Copy);
                // Capture is released once the blocking drag returns, whether or not anything was
                // dropped.
                m_Control.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Check whether dragged data is a colour
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsColourPresent(IDataObject data)
        {
            bool isColour = data.GetDataPresent(m_ColourID);

            // A dragged texture also counts as a colour when it reports IsColour, so colour
            // targets accept colour textures.
            if (!isColour && data.GetDataPresent(m_TextureID))
            {
                Texture texture = GetTexture(data);
                isColour = texture.IsColour;
            }

            return isColour;
        }   

        /// <summary>
        /// Get the dragged colour
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public System.Windows.Media.Color GetColour(IDataObject data)
        {
            bool isColour = data.GetDataPresent(m_ColourID);
            if (isColour)
            {
                return (System.Windows.Media.Color)data.GetData(m_ColourID);
            }

            // Reached when no colour payload is present; the data must then hold a texture, or
            // GetTexture gives null and this throws.
            return GetTexture(data).Colour.Color;
        }

        /// <summary>
        /// Check whether dragged data is a texture
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool IsTexturePresent(IDataObject data)
        {
            return data.GetDataPresent(m_TextureID);
        }

        /// <summary>
        /// Get dragged texture
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public Texture GetTexture(IDataObject data)
        {
            // Returns null when no texture payload is present; callers check IsTexturePresent
            // first.
            return (Texture)data.GetData(m_TextureID);
        }
    }
}
