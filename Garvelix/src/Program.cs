using System;
using System.Runtime.InteropServices;
using System.Windows;
using Garvelix.Services;
using Garvelix.Services.Data;
using Garvelix.Services.File;
using Garvelix.Services.Image;
using Garvelix.Services.VideoUpload;
using Garvelix.Services.Website;
using Garvelix.UI.View;
using Garvelix.UI.ViewModel;

namespace Garvelix
{
    static class Program
    {
        /// <summary>
        /// Creates the view, the view-model and the services, hands them to the engine and runs it
        /// until it exits.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Gives WPF its pack URIs and application resources. This thread pumps the forms
            // message loop (Engine.Run) and the window lives on the engine thread, so Run is never
            // called.
            new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };

            GarvelixView view = GarvelixView.Instance;
            // The view-model hooks the engine's events, so it must exist before the engine starts.
            GarvelixViewModel.Create(view);
            Engine.RegisterUIService(view);

            IWebsiteService website = Config.IsChinese ? (IWebsiteService)GarvelixChinaService.Create() : WebserviceHandler.Create();
            Engine.RegisterWebsiteService(website);
            // False when the user chose not to go on without the update.
            if (!website.ValidateVersion())
            {
                return;
            }

            Engine.RegisterFileService(GenericFileService.Create());
            Engine.RegisterDataService(XmlDataService.Create());
            Engine.RegisterImageService(GenericImageService.Create());
            Engine.RegisterVideoUploadService(Config.IsChinese ? TudouService.Create() : YouTubeService.Create());

            Engine.Initialise(Marshal.GetHINSTANCE(typeof(Program).Module));
            Engine.Run();
        }
    }
}
