/*
 * Starts and bridges the native Garvelix.dll engine from managed code. The host first registers
 * its service implementations, which sets the single Service of each ServiceManager, then calls
 * Initialise to store the module handle and register the API. Run starts an STA thread, which
 * initialises the UI service and calls into the native engine, passing the UI window as parent
 * when one exists. Meanwhile the calling thread runs the WinForms message loop. When the native
 * launch returns, the engine thread ends the loop, and Run then tells the data service to exit.
 * The version strings are read from the native side once and cached.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using Garvelix.Services;
using Garvelix.Services.Api;

namespace Garvelix
{
    static public class Engine
    {

		#region Native Interface
		[DllImport("Garvelix.dll", EntryPoint = "Launch", CallingConvention = CallingConvention.Cdecl)]
		static extern void Launch(IntPtr hInstance);
		[DllImport("Garvelix.dll", EntryPoint = "LaunchWithParent", CallingConvention = CallingConvention.Cdecl)]
		static extern void LaunchWithParent(IntPtr hInstance, IntPtr hWnd);

		[DllImport("Garvelix.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		static extern void PIBLaunch( IntPtr hInstance, IntPtr hParentWindow, string CommandLine );

		[DllImport("Garvelix.dll", CallingConvention = CallingConvention.Cdecl)]
		static extern void PIBTick( );

		/// <summary>
		/// Returns a pointer to a null-terminated UTF-16 string, which Version converts.
		/// </summary>
		[DllImport("Garvelix.dll", EntryPoint = "appGetVersion", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr appGetVersion( );

		[DllImport("Garvelix.dll", EntryPoint = "appGetBaseVersion", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr appGetBaseVersion( );

		[DllImport("Garvelix.dll", CallingConvention = CallingConvention.Cdecl, CharSet=CharSet.Unicode)]
        public static extern void ConsoleCommand(string pString);
        
        #endregion

        #region Interface
		/// <summary>
		/// Set by Initialise and passed to the native launch in Run, so Initialise must come first
		/// or IntPtr.Zero is passed.
		/// </summary>
		static IntPtr	ms_hInstance = IntPtr.Zero;
		/// <summary>
		/// Both version fields stay null until their property is first read.
		/// </summary>
		static String	ms_Version = null;
		static String	ms_BaseVersion = null;

        /// <summary>
        /// Each Register method replaces the single service held by its ServiceManager, so a later
        /// call wins.
        /// </summary>
        public static void RegisterLegacyUIService(Services.LegacyUI.ILegacyUIService service){
            Services.LegacyUI.ServiceManager.Service = service;
        }

        public static void RegisterUIService(Services.UI.IUIService service){
            Services.UI.ServiceManager.Service = service;
        }

        public static void RegisterDataService(Services.Data.IDataService service)
        {
            Services.Data.ServiceManager.Service = service;
        }

        public static void RegisterFileService(Services.File.IFileService service){
            Services.File.ServiceManager.Service = service;
        }

        public static void RegisterImageService(Services.Image.IImageService service)
        {
			Services.Image.ServiceManager.Service = service;
        }
        
        public static void RegisterVideoUploadService(Services.VideoUpload.IVideoUploadService service){
			Services.VideoUpload.ServiceManager.Service = service;
        }

		public static void RegisterWebsiteService(Services.Website.IWebsiteService service) {
			Services.Website.ServiceManager.Service = service;
		}

        
        public static void Initialise(IntPtr hInstance)
        {
            ms_hInstance = hInstance;

            // That should be enough - instantiating these object should start their static constructors.
            ApiManager.Register();
        }

        public static void Run()
        {
            // Create an STA thread for Winforms support.
            Thread thread = new Thread(() =>
                {
                    // The UI service must be registered before Run, because it is used here on the
                    // engine thread with no null check.
                    Garvelix.Services.UI.ServiceManager.Service.Initialise();

                    // With a nonzero handle, the engine is launched as a child of the UI window;
                    // with a zero handle, it is launched on its own.
                    IntPtr hWnd = Garvelix.Services.UI.ServiceManager.Service.GetUE3WindowHandle();
                    if (hWnd != IntPtr.Zero)
                        LaunchWithParent(ms_hInstance, hWnd);
                    else
                        Launch(ms_hInstance);

                    // Once the native code returns we should close the UI.
                    System.Windows.Forms.Application.Exit();
                },
                5000000);
            // The thread was built with a maximum stack size of 5,000,000 bytes, and
            // SetApartmentState must come before Start, because it throws once the thread is
            // running.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Name = "GarvelixEngineThread";
            thread.Start();
            
            // Blocks until the UI thread shuts down.
            System.Windows.Forms.Application.Run();
            
            // The data service is optional, so Run finishes without error when none is registered.
            if (Services.Data.ServiceManager.Service != null)
            {
                Services.Data.ServiceManager.Service.OnExit();
            }
        }

        public static String Version
        {
            get
            {
                if (ms_Version == null)
                {
                    // PtrToStringUni copies characters up to the first null, and the result is
                    // kept so the native call happens only once.
                    IntPtr cStr = Engine.appGetVersion();
                    ms_Version = Marshal.PtrToStringUni(cStr);
                }
                return ms_Version;
            }
        }

        public static String BaseVersion
        {
            get
            {
                if (ms_BaseVersion == null)
                {
                    IntPtr cStr = Engine.appGetBaseVersion();
                    ms_BaseVersion = Marshal.PtrToStringUni(cStr);
                }
                return ms_BaseVersion;
            }
        }

        /// <summary>
        /// Accepts an optional "v", the major number, a dot, the minor number and letters only,
        /// e.g. "v2.13b" gives 2, 13 and beta true, "2.13" and "2.13rc" give beta false, and
        /// "2.13.1" returns false. Outputs start at 0 and false; if the minor part fails to parse,
        /// major may already hold its value when false is returned. A null baseVersion makes
        /// Regex.Match throw ArgumentNullException.
        /// </summary>
        public static Boolean ParseVersion(String baseVersion, out int major, out int minor, out Boolean isBeta)
        {
            major = 0;
            minor = 0;
            isBeta = false;

            // regexp pattern: (v?)(?<Major>\d+)\.(?<Minor>\d+)(?<Suffix>[a-zA-Z]*)
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^(v?)(?<Major>\d+)\.(?<Minor>\d+)(?<Suffix>[a-zA-Z]*)$");

            System.Text.RegularExpressions.Match m = regex.Match(baseVersion);
            if(!m.Success)
                return false;

            // \d+ can match more digits than an int holds, e.g. "99999999999.1", so TryParse
            // guards against overflow by returning false.
            if(!int.TryParse(m.Groups["Major"].Value, out major) || !int.TryParse(m.Groups["Minor"].Value, out minor))
                return false;

            isBeta = m.Groups["Suffix"].Value == "b" ? true : false;
            return true;
        }
        
        public static Boolean IsAnotherInstanceRunning
        {
            get
            {
                // The process name is the entry assembly's file name without its extension, e.g.
                // Garvelix.exe gives "Garvelix".
                string location = System.Reflection.Assembly.GetEntryAssembly().Location;
                string processName = System.IO.Path.GetFileNameWithoutExtension(location);
                // The current process is in the list too, so more than one match means another
                // process with that name is running.
                if (System.Diagnostics.Process.GetProcessesByName(processName).Length > 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion
    }
}
