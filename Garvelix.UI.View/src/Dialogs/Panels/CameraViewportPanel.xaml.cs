/*
 * Keeps a native viewport size registration with ApiManager in step with the panel. The width
 * inside InnerBorder's borders is registered for the bound Camera's ID and ViewportImage's handle,
 * and is checked again when the data context, the visibility or an image's width changes.
 * m_RegisteredWidth records what is registered, so registering a new width first unregisters the
 * old one. The image height follows the camera's render aspect ratio, and paint messages for the
 * image are handed to ApiManager to draw.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using Garvelix.Services.Api;
using Garvelix.UI.View.Controls;
using Garvelix.UI.ViewModel.Actors;


namespace Garvelix.UI.View.Dialogs.Panels
{
    /// <summary>
    /// Interaction logic for CameraViewportPanel.xaml
    /// </summary>
    public partial class CameraViewportPanel : UserControl
    {
        private const int WM_PAINT = 0x000F;

        /// <summary>
        /// A value of -1 means no size is registered, and a width is registered only when it is
        /// above 0.
        /// </summary>
        private int m_RegisteredWidth = -1;

        public CameraViewportPanel()
        {
            this.InitializeComponent();
            this.ViewportImage.MessageHook += ViewportImage_MessageHook;
        }

        /// <summary>
        /// Backing data for the control.
        /// </summary>
        public Camera Camera
        {
            get { return this.DataContext as Camera; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Registers the viewport size for Garvelix.
        /// </summary>
        private void RegisterViewportSize()
        {
            if (ApiManager.IsInitialised)
            {
                Camera camera = this.Camera;

                if (camera != null)
                {
                    // The width is the outer border's actual width minus the inner border's left
                    // and right thickness, rounded up: 200.5 with borders of 2 and 2 gives 197.
                    int width = (int)Math.Ceiling(
                        this.OuterBorder.ActualWidth - (this.InnerBorder.BorderThickness.Left + this.InnerBorder.BorderThickness.Right));

                    // An unchanged width does nothing, so repeated events don't re-register; a
                    // changed width unregisters the old one first, and a width of 0 or less leaves
                    // the panel unregistered.
                    if (m_RegisteredWidth != width)
                    {
                        this.UnregisterViewportSize(camera);

                        m_RegisteredWidth = width;

                        if (m_RegisteredWidth > 0)
                            ApiManager.RegisterCameraViewportSize(
                                camera.ID, m_RegisteredWidth, false, this.ViewportImage.Handle);
                    }
                }
            }
        }

        /// <summary>
        /// Unregisters the viewport size for Garvelix.
        /// </summary>
        private void UnregisterViewportSize(Camera camera)
        {
            if (ApiManager.IsInitialised)
            {
                if (camera != null && m_RegisteredWidth > 0)
                    ApiManager.UnregisterCameraViewportSize(
                        camera.ID, m_RegisteredWidth, false, this.ViewportImage.Handle);

                // This reset happens only while the API is initialised, and it lets the next
                // RegisterViewportSize register again even if the width is the same.
                m_RegisteredWidth = -1;
            }
        }

        /// <summary>
        /// Registers/unregisters the viewport size as appropriate.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Camera oldCamera = e.OldValue as Camera;
            Camera newCamera = e.NewValue as Camera;

            if (oldCamera != null)
            {
                // Uses the camera passed in, because by the time this handler runs, DataContext
                // and therefore this.Camera already hold the new value.
                this.UnregisterViewportSize(oldCamera);
                oldCamera.RenderSizeChanged -= this.Camera_RenderSizeChanged;
            }

            if (newCamera != null)
            {
                this.RegisterViewportSize();
                newCamera.RenderSizeChanged += this.Camera_RenderSizeChanged;
            }
        }

        /// <summary>
        /// Registers/unregisters the viewport size as appropriate.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the panel unregisters its size; showing it registers the current width and
            // resizes the image.
            if ((bool)e.NewValue)
            {
                this.RegisterViewportSize();
                this.SyncHeight();
            }
            else
                this.UnregisterViewportSize(this.Camera);
        }

        /// <summary>
        /// Registers viewport size if width changes.
        /// </summary>
        private void Image_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                this.RegisterViewportSize();
                this.SyncHeight();
            }
        }

        /// <summary>
        /// Handles messages from the viewport image.
        /// </summary>
        private IntPtr ViewportImage_MessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WM_PAINT is handled by having ApiManager render the camera viewport into the image's
            // window; message 20 is also marked handled, and every message returns zero.
            if (msg == WM_PAINT)
            {
                ApiManager.RenderCameraViewport(hwnd, this.ViewportImage.Handle);
                handled = true;
            }
            else if (msg == 20) 
                handled = true;

            return IntPtr.Zero;
        }

        private void Camera_RenderSizeChanged(object sender, EventArgs e)
        {
            this.SyncHeight();
        }

        private void SyncHeight()
        {
            Camera camera = this.Camera;

            if (camera != null)
            {
                // The height follows the camera's render aspect ratio: a 1920 by 1080 render at an
                // actual width of 400 gives 400 * 0.5625 = 225.
                double ratio = camera.RenderSize.Height / camera.RenderSize.Width;
                this.ViewportImage.Height = this.ViewportImage.ActualWidth * ratio;
            }
        }
    }
}
