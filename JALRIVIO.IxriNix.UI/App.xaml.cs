/*
 * Lets only one instance run and sends every unhandled exception, whether raised on the WPF
 * dispatcher or on any other thread, into one crash handler. Startup logs the version and server
 * type, loads saved state after base startup, then registers the photo manager. The handler runs
 * once. It prompts on a separate task while the failing thread waits, then logs the error and
 * kills the process.
 */
using JALRIVIO.IxriNix.Common;
using JALRIVIO.IxriNix.Common.Utils;
using JALRIVIO.IxriNix.BL;
using IPhotoManager = JALRIVIO.IxriNix.Common.IPhotoManager;
using JALRIVIO.IxriNix.Common.Entities;
using JALRIVIO.IxriNix.UI.Utils;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace JALRIVIO.IxriNix.UI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Set by the first crash, so a later exception from either event returns at once instead
        /// of showing a second prompt.
        /// </summary>
        private bool _isErrorReported;

        public App()
        {
            // Runs before any handler is attached, so a duplicate instance ends without reaching
            // the crash dialog.
            if (!ProcessHelper.CanExecuteApplicationInstance())
                ProcessHelper.KillCurrentProcess();

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            AddRemoveIconFixer.SetAddRemoveProgramsIcon();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            string serverType = ServerInfo.IsStaging ? "Staging" : "Production";
            LoggerService.Current.LogInfo(string.Format("Starting IxriNix version {0}, {1}", VersionProvider.CurrentVersion.ToString(), serverType));
            base.OnStartup(e);
            ApplicationStateManager.Load();
            DIC.Inject(typeof(IPhotoManager), new PhotoManager());
        }

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            OnUnhandledException(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            OnUnhandledException(e.ExceptionObject);
        }

        private void OnUnhandledException(object exception)
        {
            if (_isErrorReported)
                return;

            _isErrorReported = true;

            // Blocks the crashing thread until the prompt task finishes, so the log write and
            // process kill happen only after the user answers. The event is set when the task ends
            // after either answer, even when reading the log or sending the report throws.
            AutoResetEvent waiter = new AutoResetEvent(false);

            Task.Factory.StartNew(() =>
                                      {
                                          var result = MessageBox.Show("IxriNix experienced an unexpected error and had to close.\nDo you want to send an anonymous error report to help us improve the app?", "Oops! Something unexpected happened", MessageBoxButton.YesNo, MessageBoxImage.Hand);
                                          if (result == MessageBoxResult.Yes)
                                          {
                                              string lastLogLines = string.Empty;
                                              // If the log file is missing, the report is sent
                                              // with an empty string instead of log text.
                                              if (File.Exists("IxriNix.log"))
                                                  lastLogLines = File.ReadAllText("IxriNix.log");

                                              ReportProvider.CreateReport(exception, VersionProvider.CurrentVersion.ToString(), lastLogLines);
                                          }
                                      }).ContinueWith(prompt => waiter.Set());

            waiter.WaitOne();


            LoggerService.Current.LogFatal(exception.ToString());
            ProcessHelper.KillCurrentProcess();
        }
    }
}
