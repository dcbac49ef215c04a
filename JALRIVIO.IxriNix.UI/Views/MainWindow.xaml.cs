/*
 * Code-behind for the main window; it orders the startup steps and switches between free and full
 * layouts. On load it disables the app, picks a layout from the activation state, and demands EULA
 * acceptance whenever the current EULA version is newer than the accepted one. Declining ends the
 * process. Next, an unactivated app shows activation with a listener that switches to the full
 * layout. An activated app goes straight to the post-activation stage, which shows the tip dialog
 * and, once that finishes, re-enables the app and checks for updates. Closing is always cancelled
 * and handed to the view model.
 */
namespace JALRIVIO.IxriNix.UI.Views
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using JALRIVIO.IxriNix.UI.ViewModels;
    using System.Windows.Input;
    using System.Threading;
    using System.Windows.Interop;
    using System.Threading.Tasks;
    using JALRIVIO.IxriNix.Common;
    using JALRIVIO.IxriNix.Common.Entities;
    using JALRIVIO.IxriNix.UI.Utils;

    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // This window is Application.Current.MainWindow from the Window constructor on, as the view model needs.
            DataContext = new MainWindowViewModel();

            OperatingSystem osVersion = Environment.OSVersion;
            
            // ProcessRenderMode is process-wide, so on Windows versions older than Vista (major
            // version below 6) all WPF rendering falls back to software.
            if (osVersion.Version.Major < 6)
            {
                RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }
        }

        /// <summary>
        /// This is the first point where the window has its native handle, and it is where the
        /// maximise buttons are hidden.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            this.HideMaximizeButtons();
        }

        /// <summary>
        /// Lets the user drag the window by any area whose child doesn't handle the press itself.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = (MainWindowViewModel)DataContext;
            // The app stays disabled through the EULA and activation steps. It is re-enabled only
            // in a tip dialog callback, here in AfterActivationStage or in the activation window's
            // Closed handler.
            vm.IsAppDisabled = true;
            
            if (vm.IsActivated == false)
            {
                SetFreeLayout();
            }
            else
            {
                SetFullLayout();
            }

            // The dialog appears only when the current version is greater than the accepted one.
            // For example, with 2 accepted and 3 current it is shown; with 3 accepted it is
            // skipped. Acceptance is saved so the same version isn't asked for again.
            if (VersionProvider.CurrentEulaVersion > ApplicationStateManager.CurrentState.AcceptedEulaVersion)
            {
                var eulaDialog = new EulaView();
                eulaDialog.Owner = this;
                var userAccepted = eulaDialog.ShowDialog();
                if (userAccepted == false)
                {
                    ProcessHelper.KillCurrentProcess();
                }
                else
                {
                    ApplicationStateManager.ApplyUserAcceptedEULA(VersionProvider.CurrentEulaVersion);
                    ApplicationStateManager.Save();
                }
            }

            if (!vm.IsActivated)
            {
                // The layout change touches UI elements, so it is queued on the application
                // dispatcher whichever thread raises Activated. SetFullLayout resets everything
                // SetFreeLayout set, so it can run over the free layout.
                ActivationManager.Current.Activated += () =>
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => { SetFullLayout(); }));
                    };

                vm.ShowActivation(true, AfterActivationStage);
            }
            else
            {
                AfterActivationStage();
            }
        }

        /// <summary>
        ///  actions which is performed after registration stage
        /// </summary>
        private void AfterActivationStage()
        {
            // The tip dialog is posted back from a task, so it opens after Window_Loaded has
            // returned rather than nested inside it.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(1);

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var vm = (MainWindowViewModel)DataContext;

                    // Updates are checked only after the tip dialog's callback has re-enabled the
                    // app.
                    vm.ShowTipDialog(() =>
                    {
                        vm.IsAppDisabled = false;
                        vm.CheckUpdates();
                    });
                }));
            });
        }

        private void SetFreeLayout()
        {
            // Positions are canvas coordinates on ForegroundCanvas. The free layout places the
            // caption and counter further left to leave room for the upgrade button.
            Canvas.SetLeft(this.TotalSavedCaption, 137);
            Canvas.SetTop(this.TotalSavedCaption, 55);
            this.TotalSavedCaption.Visibility = Visibility.Visible;
            Canvas.SetLeft(this.upgradeButton, 507);
            Canvas.SetTop(this.upgradeButton, 39);
            this.upgradeButton.Visibility = Visibility.Visible;
            this.ForegroundCanvas.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Resources/FreeVersion/free_top.png", UriKind.Absolute)));
            this.BackgroundGrid.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Resources/FreeVersion/background_win_app_free.png", UriKind.Absolute)));
            Canvas.SetLeft(this.Rolling, 310);
            Canvas.SetTop(this.Rolling, 40);
            this.Rolling.Visibility = Visibility.Visible;
        }

        private void SetFullLayout()
        {
            // The caption moves right from x 137 to 228 and the counter from x 310 to 400, and the
            // upgrade button is hidden.
            Canvas.SetLeft(this.TotalSavedCaption, 228);
            Canvas.SetTop(this.TotalSavedCaption, 55);
            this.TotalSavedCaption.Visibility = Visibility.Visible;
            this.ForegroundCanvas.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Resources/tab_view/foreground.png", UriKind.Absolute)));
            this.BackgroundGrid.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Resources/tab_view/background_test.png", UriKind.Absolute)));
            Canvas.SetLeft(this.Rolling, 400);
            Canvas.SetTop(this.Rolling, 40);
            this.Rolling.Visibility = Visibility.Visible;
            this.upgradeButton.Visibility = Visibility.Hidden;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Every close request is cancelled, so the window itself is never closed by this path;
            // BeforeExitApplication in the view model decides how the app exits.
            e.Cancel = true;
            var vm = (MainWindowViewModel)DataContext;
            vm.BeforeExitApplication();
        }

    }
}
