/*
 * Coordinates the main photo-shrinking window: it turns drops, file picks and button presses into
 * requests to the photo manager, and it marshals that manager's background events back onto the
 * WPF dispatcher to drive a set of display states, the preview image, the animated progress value
 * and the persisted running total of bytes saved. A run normally moves from the initialize state
 * to processing, may fall back to a preflight state while files are still being gathered, and
 * after completion alternates every three seconds between processing and ratio displays. Trial and
 * activated editions differ in when the overwrite warning appears and whether drops are accepted
 * mid-run. Modal dialogs for warnings, tips, activation, about and updates set IsAppDisabled,
 * which also turns window drops off, and clear it when they close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using System.Diagnostics;
using System.Windows.Threading;
using JALRIVIO.IxriNix.UI.Commands;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using JALRIVIO.IxriNix.UI.Constants;
using Microsoft.Win32;
using System.IO;
using JALRIVIO.IxriNix.UI.Views;
using System.Reflection;
using JALRIVIO.IxriNix.Common;
using JALRIVIO.IxriNix.UI.ProcessStates;
using JALRIVIO.IxriNix.UI.Controls.RollingCounter;
using JALRIVIO.IxriNix.UI.Models;
using JALRIVIO.IxriNix.Common.Entities;
using System.Drawing;
using System.Windows.Media;
using System.Xml.Linq;
using JALRIVIO.IxriNix.UI.Utils;
using System.Threading;


namespace JALRIVIO.IxriNix.UI.ViewModels
{
    /// <summary>
    /// View model bound to the main window; it owns every state object and subscribes to the photo
    /// manager and activation manager for its whole lifetime.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        #region Consts

        /// <summary>
        /// Number of rendering frames a single forward progress jump is spread across in
        /// OnProcessingProgressChanged.
        /// </summary>
        private const int ProgressUpdateFramesCount = 50;

        #endregion

        #region Private members

        #region Commands
        private ICommand _navigateFacebookCmd;
        private ICommand _navigateTwitterCmd;
        private ICommand _respondButtonClickedCmd;
        private ICommand _swapBetweenStateCommand;
        private ICommand _beforeExitApplicationCommand;
        private ICommand _resetWarningsCommand;
        private ICommand _openFileFolderCommand;
        private ICommand _helpAboutCommand;
        private ICommand _helpTipsCommand;
        private ICommand _helpLicenseCommand;
        private ICommand _helpCheckUpdatesCommand;
        private ICommand _testExceptionCmd;

        private bool _isShowWarning;
        private IWarningViewModel _warningViewModel;

        /// <summary>
        /// Backing field of IsAppDisabled; true means input and drops are blocked.
        /// </summary>
        private bool _isAppDisabled;
        #endregion
        // AboutControl for showing ones about the dialog and destroying it from memory 
        private AboutControl _aboutControl;
        private GeneralMessageViewModel _generalMessageViewModel = new GeneralMessageViewModel();
        private string _assemblyVersion;
        private string _totalSpaceSavedDisplay;
        /// <summary>
        /// Cumulative bytes saved across all sessions, loaded from and written back to
        /// ApplicationStateManager.
        /// </summary>
        private ulong _totalSpaceSaved;
        private Units _totalSavedUnit;
        /// <summary>
        /// Bytes saved so far in the running operation, summed from OnImageProcessed; reset to zero
        /// when a new run starts.
        /// </summary>
        private ulong _currentSavedSpace;
        /// <summary>
        /// Set one second after a run completes and read when the social sharing query string is
        /// built.
        /// </summary>
        private ulong _totalSpaceSavedInCurrentOparation;
        private BitmapSource _resultImage;
        private WarningProcessor _warningProcessor;
        private CheckUpdatesControl _chkUpdateControl;
        private CheckUpdatesViewModel _chkUpdateViewModel = new CheckUpdatesViewModel();

        /// <summary>
        /// Drives the three-second alternation between the processing and ratio displays once a run
        /// has finished.
        /// </summary>
        private DispatcherTimer _swapStatesTimer = new DispatcherTimer();

        private ProcessingState _processingState;
        /// <summary>
        /// Points at either _ratioState or _expandRatioState, depending on the ratio of the most
        /// recently processed image.
        /// </summary>
        private BaseRatioState _baseRatioState;
        private PreFlightState _preFlightState = new PreFlightState();
        private RatioState _ratioState = new RatioState();
        private ExpandedRatioState _expandRatioState = new ExpandedRatioState();
        private BaseState _currentState;
        private ActivationManager _activationManager = ActivationManager.Current;
        private IPhotoManager _photoManager = DIC.Resolve<IPhotoManager>();
        /// <summary>
        /// Set only by OnProcessingCompleted and cleared by DoProcessFile; it decides whether the
        /// main button opens the file picker or stops the run.
        /// </summary>
        private bool _isProcessCompleted = false;
        private string _errorMsgTitle;
        private string _errorMsg;
        private bool _isShowErrorDialog;
        private string _beforeStartMsg;
        private bool _isShowStartMsg;
        /// <summary>
        /// Value bound to the progress display; during an animation it trails the real progress
        /// reported by the photo manager.
        /// </summary>
        private double _processingProgress = 0;
        private double _totalDelta;
        private double _singleFrameDelta;
        private double _currentProgress;
        private bool _isAnimating;
        private double _progressChanged;
        private bool _notInProcess = true;
        /// <summary>
        /// Per-frame handler attached to CompositionTarget.Rendering while a progress animation
        /// runs; kept in a field so it can be detached from either branch.
        /// </summary>
        private EventHandler _renderingHandler;
        /// <summary>
        /// Volatile guard so only one preview decode runs at a time; images that arrive while it is
        /// set get no preview.
        /// </summary>
        private volatile bool _isBuildingPreviewImage;
        #endregion

        /// <summary>
        /// Initialize all properties.
        /// </summary>
        public MainWindowViewModel()
        {
            // load and validate a certification
            if (!CertificationValidator.Validate())
            {
                // The process is ended before any event wiring when certificate validation fails,
                // so the window never becomes usable.
                ProcessHelper.KillCurrentProcess();
            }

            // The photo manager raises these events from its own work, so each handler below posts
            // or invokes onto the application dispatcher before touching bound properties.
            _photoManager.ProcessingCompleted += new Action<ProcessResult>(OnProcessingCompleted);
            _photoManager.ImageFound += new Action(OnImageFound);
            _photoManager.ImageProcessed += new Action<double, long, byte[]>(OnImageProcessed);
            _photoManager.ProcessingProgressChanged += new Action<double>(OnProcessingProgressChanged);
            _photoManager.ProcessingStarted += new Action(OnProcessingStarted);
            _photoManager.ProcessingStarting += new Action<CancelationArgs>(OnProcessingStarting);

            // Needs _photoManager, so it is built here instead of in a field initializer.
            _processingState = new ProcessingState(_photoManager);

            // InitializeProperties sets IsAppDisabled, which writes to
            // Application.Current.MainWindow, so the main window must already exist when this
            // constructor runs.
            InitializeProperties();

            InitializeApplicationState();

            // Only a trial listens for activation and the daily limit; once activation fires it
            // re-enables the app and stops listening for the limit, on the dispatcher thread.
            IsActivated = _activationManager.IsActivated;
            if (!IsActivated)
            {
                _activationManager.Activated += () => Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    IsActivated = true;
                    IsAppDisabled = false;
                    _activationManager.DailyLimitReached -= OnDailyLimitReached;
                }));
                _activationManager.DailyLimitReached += OnDailyLimitReached;
            }

            // Drop starts processing, and DragOver decides per drag whether the cursor shows a
            // copy or a refusal.
            Application.Current.MainWindow.Drop += HandleDrag;
            Application.Current.MainWindow.DragOver += OnWindowDragOver;
        }

        /// <summary>
        /// Called by the activation manager from a thread that is not known here, so the warning is
        /// posted to the dispatcher.
        /// </summary>
        private void OnDailyLimitReached()
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                NotifyAboutDailyLimitReached()));
        }

        /// <summary>
        /// Shows the trial limit warning without a "don't show again" box; choosing Upgrade opens
        /// the purchase page after the overlay hides.
        /// </summary>
        private void NotifyAboutDailyLimitReached()
        {
            var notifyVM = new WarningViewModel("This Version is limited to 20 photos per day. \nWould you like to upgrade to the full version?",
                "Too many photos",
                "No Thanks",
                "Upgrade");
            notifyVM.IsDontShowAgainVisible = false;
            notifyVM.ButtonPressed += () =>
            {
                HideWarning();
                if (notifyVM.ShouldContinue)
                {
                    ProcessUpgradeRequest();
                }
            };
            ShowWarning(notifyVM);
        }

        /// <summary>
        /// Forwarded live from the photo manager, so it is never cached here.
        /// </summary>
        public bool IsProcessing
        {
            get { return _photoManager.IsProcessing; }
        }

        #region Commands

        /// <summary>
        /// Each command below is created on first read and reused on every later read.
        /// </summary>
        public ICommand RespondButtonClickedCmd
        {
            get
            {
                if (_respondButtonClickedCmd == null)
                {
                    _respondButtonClickedCmd = new RelayCommand<object>((param) => this.RespondButtonClicked());
                }
                return _respondButtonClickedCmd;
            }
        }

        public ICommand SwapBetweenStatesCommand
        {
            get
            {
                if (_swapBetweenStateCommand == null)
                {
                    _swapBetweenStateCommand = new RelayCommand<object>((param) => this.SwapBetweenStates());
                }
                return _swapBetweenStateCommand;
            }
        }

        public ICommand NavigateFacebookCommand
        {
            get
            {
                if (_navigateFacebookCmd == null)
                {
                    _navigateFacebookCmd = new RelayCommand<object>((param) => this.NavigateFacebookPage());
                }
                return _navigateFacebookCmd;
            }
        }

        public ICommand NavigateTwitterCommand
        {
            get
            {
                if (_navigateTwitterCmd == null)
                {
                    _navigateTwitterCmd = new RelayCommand<object>((param) => this.NavigateTwitterPage());
                }
                return _navigateTwitterCmd;
            }
        }

        public ICommand BeforeExitApplicationCommand
        {
            get
            {
                if (_beforeExitApplicationCommand == null)
                {
                    _beforeExitApplicationCommand = new RelayCommand<object>((param) => this.BeforeExitApplication());
                }
                return _beforeExitApplicationCommand;
            }
        }

        public ICommand ResetWarningsCommands
        {
            get
            {
                if (_resetWarningsCommand == null)
                {
                    _resetWarningsCommand = new RelayCommand<object>((param) => this.ResetWarnings());
                }
                return _resetWarningsCommand;
            }
        }

        public ICommand OpenFileFolderCommand
        {
            get
            {
                if (_openFileFolderCommand == null)
                {
                    _openFileFolderCommand = new RelayCommand<object>((param) => this.OpenFileDialog());
                }
                return _openFileFolderCommand;
            }
        }

        public ICommand HelpAboutCommand
        {
            get
            {
                if (_helpAboutCommand == null)
                {
                    _helpAboutCommand = new RelayCommand<object>((param) => this.ShowHelpAbout());
                }
                return _helpAboutCommand;
            }
        }

        public ICommand HelpTipsCommand
        {
            get
            {
                if (_helpTipsCommand == null)
                {
                    _helpTipsCommand = new RelayCommand<object>((param) => this.ShowHelpTips());
                }
                return _helpTipsCommand;
            }
        }

        public ICommand HelpLicenseCommand
        {
            get
            {
                if (_helpLicenseCommand == null)
                {
                    _helpLicenseCommand = new RelayCommand<object>((param) => this.ShowHelpLicense());
                }
                return _helpLicenseCommand;
            }
        }

        #endregion

        #region Commands

        public ICommand TestExceptionCmd
        {
            get
            {
                if(_testExceptionCmd == null)
                {                    
                    _testExceptionCmd = new RelayCommand<object>((param) => this.TestException());
                }
                return _testExceptionCmd;
            }
        }

        /// <summary>
        /// A new command object is returned on every read of this property.
        /// </summary>
        public ICommand BuyFullCommand
        {
            get
            {
                return new RelayCommand<object>((param) => 
                    {
                        ProcessUpgradeRequest();
                    });
            }
        }

        private void ProcessUpgradeRequest()
        {
            BrowserHelper.NavigateTo(UiStringValues.BuyFullUrl);
        }

        private void TestException()
        {
            throw new NotImplementedException();
        }

        #endregion

        public ICommand MinimizeCommand
        {
            get
            {
                return new RelayCommand<Action>((param) =>
                    {
                        Application.Current.MainWindow.WindowState = WindowState.Minimized;
                    });
            }
        }

        /// <summary>
        /// This function Handle The Draging
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HandleDrag(object sender, DragEventArgs e)
        {
            // GetData with autoconvert returns null for data that is not a file drop, so non-file
            // drags are ignored.
            if (e != null)
            {
                var objects = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                if (objects != null && objects.Length > 0)
                {
                    StartProceesFile(objects);
                }
            }
        }

        #region Public Properties

        public IWarningViewModel WarningsViewModel
        {
            get
            {
                return _warningViewModel;
            }

            set
            {
                _warningViewModel = value;
                OnPropertyChanged("WarningsViewModel");
            }
        }

        public GeneralMessageViewModel GeneralMessageViewModel
        {
            get
            {
                return _generalMessageViewModel;
            }

            set
            {
                _generalMessageViewModel = value;
                OnPropertyChanged("GeneralMessageViewModel");
            }
        }

        public bool NotInProcess
        {
            get
            {
                return _notInProcess;
            }
            set
            {
                _notInProcess = value;
                OnPropertyChanged("NotInProcess");
            }
        }

        public bool IsShowWarning
        {
            get
            {
                return _isShowWarning;
            }
            set
            {
                _isShowWarning = value;
                OnPropertyChanged("IsShowWarning");
            }
        }

        /// <summary>
        /// Setting true also turns off AllowDrop on the main window, so overlays and dialogs block
        /// drag and drop too.
        /// </summary>
        public bool IsAppDisabled
        {
            get
            {
                return _isAppDisabled;
            }
            set
            {
                Application.Current.MainWindow.AllowDrop = !value;
                _isAppDisabled = value;
                OnPropertyChanged("IsAppDisabled");
            }
        }

        public BaseState CurrentState
        {
            get
            {
                return _currentState;
            }

            set
            {
                _currentState = value;
                OnPropertyChanged("CurrentState");
            }
        }

        public Units TotalSavedUnit
        {
            get
            {
                return _totalSavedUnit;
            }

            set
            {
                _totalSavedUnit = value;
                OnPropertyChanged("TotalSavedUnit");
            }
        }

        public string TotalSpaceSavedDisplay
        {
            get
            {
                return _totalSpaceSavedDisplay;
            }
            set
            {
                _totalSpaceSavedDisplay = value;
                OnPropertyChanged("TotalSpaceSavedDisplay");
            }
        }

        public BitmapSource ResultImage
        {
            get
            {
                return _resultImage;
            }
            set
            {
                _resultImage = value;
                OnPropertyChanged("ResultImage");
            }
        }

        public string ErrorMessageTitle
        {
            get { return _errorMsgTitle; }
            set
            {
                _errorMsgTitle = value;
                OnPropertyChanged("ErrorMessageTitle");
            }
        }

        public string ErrorMessage
        {
            get { return _errorMsg; }
            set
            {
                _errorMsg = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        public bool IsShowErrorDialog
        {
            get { return _isShowErrorDialog; }
            set
            {
                _isShowErrorDialog = value;
                OnPropertyChanged("IsShowErrorDialog");
            }
        }

        public string BeforeStartMessage
        {
            get
            {
                return _beforeStartMsg;
            }
            set
            {
                _beforeStartMsg = value;
                OnPropertyChanged("BeforeStartMessage");
            }
        }

        public bool IsShowStartMessage
        {
            get
            {
                return _isShowStartMsg;
            }
            set
            {
                _isShowStartMsg = value;
                OnPropertyChanged("IsShowStartMessage");
            }
        }

        private bool _isActivated;
        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                _isActivated = value;
                OnPropertyChanged("IsActivated");
            }
        }

        public ICommand EnterActivationCommand
        {
            get
            {
                return new RelayCommand<object>(arg =>
                {
                    ShowActivation(false, null);
                });
            }
        }

        /// <summary>
        /// Shows the full or partial activation window as a modal dialog; ShowDialog blocks until
        /// the window closes, and doneCallback runs only when the user leaves through success or
        /// the non-full path.
        /// </summary>
        public void ShowActivation(bool isFull, Action doneCallback)
        {
            var activationVM = new ActivationViewModel();

            Window activationControl = null;
            if (isFull)
            {
                activationControl = new ActivationControl(activationVM);                
            }
            else
            {
                activationControl = new PartialActivationControl(activationVM);
            }

            activationControl.Owner = Application.Current.MainWindow;
            activationControl.DataContext = activationVM;
            activationVM.AssemblyVersion = _assemblyVersion;

            // When the full option is chosen, the code goes to the activation manager and the
            // result arrives on an unspecified thread, so the reply is posted back to the
            // dispatcher before any window or property is touched.
            activationVM.ButtonPressed += delegate
            {
                if (activationVM.IsFullSelected)
                {
                    // Marked not complete while the request is pending; on failure it is set back
                    // to true and the window stays open with an error message box.
                    activationVM.IsActivationComplited = false;
                    _activationManager.ProcessActivation(activationVM.ActivationCode, (ActivationProcessResult)=> 
                        {
                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            if (ActivationProcessResult.ProcessSucceed)
                            {
                                activationControl.Close();
                                IsAppDisabled = false;
                                if (doneCallback != null)
                                {
                                    doneCallback();
                                }                                
                            }
                            else
                            {
                                activationVM.IsActivationComplited = true;
                                MessageBox.Show(ActivationProcessResult.ErrorMessage,
                                                ActivationProcessResult.ErrorTitle,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Asterisk);
                            }
                        }));
                    });
                }
                else
                {
                    activationControl.Close();
                    IsAppDisabled = false;
                    if (doneCallback != null)
                    {
                        doneCallback();
                    }                    
                }
            };


            activationControl.ShowInTaskbar = false;
            activationControl.Owner = Application.Current.MainWindow;
            activationControl.ShowDialog();
        }

        /// <summary>
        /// Shows the general tip, or the trial tip, as a modal dialog; it saves the current
        /// disabled flag and restores it afterwards, so a caller that was already disabled stays
        /// disabled.
        /// </summary>
        internal void ShowTipDialog(Action doneCallback)
        {
            var wasAppDisabled = IsAppDisabled;
            IsAppDisabled = true;
            var tipType = IsActivated ? Warning.GeneralTip : Warning.GeneralTrialTip;
            var warningViewModel = _warningProcessor.BuildWarningViewModel(tipType);
            // A null view model means the warning processor has nothing to show, in which case the
            // callback still runs immediately.
            if (warningViewModel != null)
            {
                var tipDialog = new TipDialog();
                tipDialog.Owner = Application.Current.MainWindow;
                tipDialog.DataContext = warningViewModel;
                warningViewModel.ButtonPressed += () =>
                {
                    tipDialog.Close();
                    // "Don't show again" is recorded whichever button was pressed; ShouldContinue
                    // additionally opens the tips web page.
                    if (warningViewModel.DontShowAgain)
                    {
                        _warningProcessor.SetUserResponse(tipType, true);
                    }
                    if (warningViewModel.ShouldContinue)
                    {
                        ShowHelpTips();
                    }
                    IsAppDisabled = wasAppDisabled;
                    if (doneCallback != null)
                    {
                        doneCallback();
                    }
                };
                tipDialog.ShowDialog();
            }
            else
            {
                IsAppDisabled = wasAppDisabled;
                if (doneCallback != null)
                {
                    doneCallback();
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Puts the window in its idle look: initialize state, ratio display by default, start
        /// message shown, and the "Drop Photos Here" prompt.
        /// </summary>
        private void InitializeProperties()
        {
            IsAppDisabled = false;
            SetInitializeState();
            _baseRatioState = _ratioState;
            IsShowStartMessage = true;
            IsShowErrorDialog = false;
            _currentSavedSpace = 0;
            _assemblyVersion = VersionProvider.CurrentVersion.ToString();
            GeneralMessageViewModel.UpdateContent("Drop Photos Here", "");
        }

        private void InitializeApplicationState()
        {
            // The warning processor is seeded with the persisted list of ignored warnings, and the
            // saved total is shown at once.
            _warningProcessor = new WarningProcessor(ApplicationStateManager.CurrentState.IgnoreWarnings);
            _totalSpaceSaved = ApplicationStateManager.CurrentState.TotalSpaceSaved;
            SetTotalSpaceSavedDisplayValues(_totalSpaceSaved);
        }

        //State machine:
        private void SetInitializeState()
        {
            CurrentState = new InitializeState();
        }

        /// <summary>
        /// The button label depends on _isProcessCompleted, so that flag must be set before this is
        /// called.
        /// </summary>
        private void SetProcessingState()
        {
            CurrentState = _processingState;
            _processingState.UpdateButtonContent(_isProcessCompleted);
        }

        private void SetPreflightState()
        {
            CurrentState = _preFlightState;
        }

        private void SetBaseRatioState()
        {
            CurrentState = _baseRatioState;
            _baseRatioState.UpdateButtonContent(_isProcessCompleted);
        }

        /// <summary>
        /// Swaps only between processing and whichever ratio state is current; in the initialize or
        /// preflight state it does nothing.
        /// </summary>
        private void SwapBetweenStates()
        {
            if (CurrentState is ProcessingState)
            {
                SetBaseRatioState();
            }
            else if (CurrentState is BaseRatioState)
            {
                SetProcessingState();
            }
        }

        //States' methods
        private void RespondButtonClicked()
        {
            // Clicks are swallowed while an overlay or dialog disables the app.
            if(IsAppDisabled)
            {
                return;
            }
            // Initialize opens the picker and preflight stops the scan; in the other states the
            // same button means "pick more" after completion and "stop" during a run.
            if (_currentState is InitializeState)
            {
                OpenFileDialog();
            }
            else if (_currentState is PreFlightState)
            {
                StopOperation();
            }
            else
            {
                if (_isProcessCompleted)
                {
                    OpenFileDialog();
                }
                else
                {
                    StopOperation();
                }
            }
        }

        private void StopOperation()
        {
            // stop the logic
            _photoManager.StopProcessing();
        }

        private void OpenFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();            
            openFileDialog.Filter = "JPEG|*.jpeg; *.jpg;*.jpe;*.jfif";
            openFileDialog.Multiselect = true;
            // Windows[0] is used as the owner; ShowDialog returns a nullable bool whose Value is
            // false on cancel.
            if (openFileDialog.ShowDialog(Application.Current.Windows[0]).Value)
            {
                StartProceesFile(openFileDialog.FileNames);
            }
        }

        /// <summary>
        /// The DontShowAgain box is cleared every time, so a previous answer never carries over to
        /// a new warning.
        /// </summary>
        private void ShowWarning(IWarningViewModel warningViewModel)
        {
            IsAppDisabled = true;
            WarningsViewModel = warningViewModel;
            WarningsViewModel.DontShowAgain = false;
            IsShowWarning = true;
        }

        private void HideWarning()
        {
            IsShowWarning = false;
            IsAppDisabled = false;
        }

        /// <summary>
        /// When a run or preflight is already active the paths are handed straight to the photo
        /// manager and no counters or states are reset.
        /// </summary>
        private void DoProcessFile(IList<string> paths)
        {
            if (_photoManager.IsProcessing || _photoManager.IsPreflighting)
            {
                _photoManager.ProcessPath(paths);
                return;
            }

            // A fresh run stops the swap timer from the previous completion, resets the three
            // state objects and zeroes the per-run saving and progress before starting.
            _isProcessCompleted = false;
            StopSwapBetweenStates();
            GeneralMessageViewModel.IsVisible = false;
            ResetStates();
            _currentSavedSpace = 0;
            ProcessingProgress = 0;
            
            _photoManager.ProcessPath(paths);

            NotInProcess = true;
            SetProcessingState();

            // After one second, if processing has not begun and the run has not completed, the
            // display falls back to the preflight state while files are still being found.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(1000);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (!_photoManager.IsProcessing && !_isProcessCompleted)
                    {
                        SetPreflightState();
                    }
                }));
            });
        }

        /// <summary>
        /// Entry point for both drop and file picker: a trial with no photos left today gets the
        /// limit notice and nothing is processed.
        /// </summary>
        private void StartProceesFile(IList<string> paths)
        {
            if (!IsActivated && _activationManager.RemindedDailyLimit == 0)
            {
                NotifyAboutDailyLimitReached();
                return;
            }

            // A trial skips the warning here because it is asked later, from OnProcessingStarting;
            // an activated copy asks before anything starts.
            if (!IsActivated)
            {
                DoProcessFile(paths);
            }
            else
            {
                ShowOverWriteWarning((bool shouldContinue) =>
                {
                    if (shouldContinue)
                    {
                        DoProcessFile(paths);
                    }
                });
            }
        }

        /// <summary>
        /// Runs on the thread that raises ProcessingStarting and blocks it on the AutoResetEvent
        /// until the user answers the overwrite warning on the dispatcher; this only works when
        /// that event is raised off the dispatcher thread. Setting Cancel tells the photo manager
        /// to abandon the start.
        /// </summary>
        private void OnProcessingStarting(CancelationArgs args)
        {
            if (!IsActivated)
            {
                var waiter = new AutoResetEvent(false);
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ShowOverWriteWarning((bool shouldContinue) =>
                    {
                        if (!shouldContinue)
                        {
                            args.Cancel = true;
                        }
                        waiter.Set();
                    });
                }));
                waiter.WaitOne();
            }
        }

        private void ShowOverWriteWarning(Action<bool> continueCallback)
        {
            // An activated copy adding files to a run that is already active is not asked again.
            if(IsActivated && (_photoManager.IsPreflighting || _photoManager.IsProcessing))
            {
                continueCallback(true);
                return;
            }

            var warningViewModel = _warningProcessor.BuildWarningViewModel(
                                        Warning.GeneralOverwrite);
            if (warningViewModel != null)
            {
                warningViewModel.ButtonPressed += () =>
                {
                    HideWarning();
                    if (warningViewModel.ShouldContinue)
                    {
                        // "Don't show again" is saved only when the user chose to continue;
                        // declining never suppresses future warnings.
                        if (warningViewModel.DontShowAgain)
                        {
                            _warningProcessor.SetUserResponse(Warning.GeneralOverwrite, true);
                        }
                        continueCallback(true);
                    }
                    else
                    {
                        continueCallback(false);
                    }
                };
                ShowWarning(warningViewModel);
            }
            else
            {
                continueCallback(true);
            }
        }

        /// <summary>
        /// Resets the state object currently held in _baseRatioState, which may be either the
        /// normal or expanded ratio state.
        /// </summary>
        private void ResetStates()
        {
            _preFlightState.Reset();
            _processingState.Reset();
            _baseRatioState.Reset();
        }

        private void SwapStatesTimerTick(object sender, EventArgs e)
        {
            SwapBetweenStates();
        }

        private void NavigateFacebookPage()
        {
            string navigationUrl = GetSocialNvigatorUrl(UiStringValues.FacebookUrl);

            BrowserHelper.NavigateTo(navigationUrl);
        }

        private void NavigateTwitterPage()
        {
            string navigationUrl = GetSocialNvigatorUrl(UiStringValues.TwitterUrl);

            BrowserHelper.NavigateTo(navigationUrl);
        }

        /// <summary>
        /// Builds the share query; after a run with savings it adds megabytes reduced and the
        /// multiplier. Example: 2,500,000 bytes saved gives 2500000 / 1000000 = 2.5 as reduction.
        /// The result is appended directly to baseUrl, so baseUrl must end where a query string may
        /// begin.
        /// </summary>
        private string GetSocialNvigatorUrl(string baseUrl)
        {
            var assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName();

            string navigationUrl = string.Empty;

            if (_totalSpaceSavedInCurrentOparation > 0)
            {
                double MBReduced = 1.0 * _totalSpaceSavedInCurrentOparation / (1000 * 1000);

                navigationUrl = string.Format("client={0}&version={1}&reduction={2}&multipier={3}", assemblyName.Name, VersionProvider.CurrentVersion.ToString(), MBReduced, _baseRatioState.ReducedNum);
            }
            else
            {
                navigationUrl = string.Format("client={0}&version={1}", assemblyName.Name, VersionProvider.CurrentVersion.ToString());
            }

            return baseUrl + navigationUrl;
        }

        /// <summary>
        /// The exit warning appears only when the warning processor supplies one and a run is in
        /// progress; otherwise state is saved and the process ends at once.
        /// </summary>
        internal void BeforeExitApplication()
        {
            var warningViewModel = _warningProcessor.BuildWarningViewModel(Warning.Exit);
            if (warningViewModel != null && _photoManager.IsProcessing)
            {
                // The window is restored so the overlay is visible if exit was requested while
                // minimized.
                if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
                {
                    Application.Current.MainWindow.WindowState = WindowState.Normal;
                }
                // Declining only hides the overlay and the app keeps running; confirming folds the
                // current run's savings into the persisted total before the process is killed.
                warningViewModel.ButtonPressed += () =>
                {
                    HideWarning();
                    if (warningViewModel.ShouldContinue)
                    {
                        if (warningViewModel.DontShowAgain)
                        {
                            _warningProcessor.SetUserResponse(Warning.Exit, true);            
                        }
                        _totalSpaceSaved += _currentSavedSpace;
                        ApplicationStateManager.CurrentState.TotalSpaceSaved = _totalSpaceSaved;
                        ApplicationStateManager.Save();
                        ProcessHelper.KillCurrentProcess();
                    }
                };

                ShowWarning(warningViewModel);
            }
            else
            {
                ApplicationStateManager.Save();
                ProcessHelper.KillCurrentProcess();
            }
        }

        private void ResetWarnings()
        {
            _warningProcessor.ResetWarnings();
        }

        /// <summary>
        /// Only one About window may exist; _aboutControl stays non-null while it is open and
        /// ShowDialog blocks until it closes.
        /// </summary>
        private void ShowHelpAbout()
        {
            // Create and show the dialog 
            if (_aboutControl == null)
            {
                var aboutViewModel = AboutViewModel.Instance;
                aboutViewModel.AssemblyVersion = _assemblyVersion;
                _aboutControl = new AboutControl();
                _aboutControl.Owner = Application.Current.MainWindow;
             
                _aboutControl.DataContext = aboutViewModel;
                aboutViewModel.ButtonPressed += OnAboutButtonPressed;
                _aboutControl.ShowDialog();
                
            }
        }

        /// <summary>
        /// Unsubscribes from the shared AboutViewModel so handlers do not pile up across repeated
        /// openings, then clears the field so About can open again.
        /// </summary>
        private void OnAboutButtonPressed()
        {
            var aboutViewModel = AboutViewModel.Instance;
            aboutViewModel.ButtonPressed -= OnAboutButtonPressed;
            _aboutControl.Close();
            _aboutControl = null;
        }

        private void ShowHelpTips()
        {
            // The tips page is told whether this is the retail or the retail trial edition.
            var client = IsActivated ? "retail" : "retail-trial";
            string tipsUrl = string.Format("client={0}&version={1}", client, 
                                            VersionProvider.CurrentVersion.ToString());
            string totalUrl = UiStringValues.TipsUrl + tipsUrl;

            BrowserHelper.NavigateTo(totalUrl);
        }

        private void ShowHelpLicense()
        {
            Process.Start(UiStringValues.LicenseUrl);
        }

        /// <summary>
        /// Handling CheckUpdate
        /// </summary>        
        public void CheckUpdates()
        {            
            // Declared before assignment so the lambda can remove itself from CheckUpdateComplited
            // after the first result.
            Action<bool, XDocument> checkUpdates = null;
            checkUpdates = (isSucceed, updatesXML) =>
            {
                _chkUpdateViewModel.CheckUpdateComplited -= checkUpdates;
                
                if (isSucceed)
                {
                    // The update prompt is not shown mid-run; instead a one-shot handler waits for
                    // the next ProcessingCompleted and asks then.
                    if(!_photoManager.IsPreflighting && !_photoManager.IsProcessing)
                    {
                        AskUserAboutUpdate(updatesXML);
                    }
                    else
                    {
                        Action<ProcessResult> askAfterRun = null;

                        askAfterRun = (ProcessResult result) =>
                        {
                            _photoManager.ProcessingCompleted -= askAfterRun;
                            AskUserAboutUpdate(updatesXML);
                        };
                        _photoManager.ProcessingCompleted += askAfterRun;
                        
                    }
                    
                }
            };

            _chkUpdateViewModel.CheckUpdateComplited += checkUpdates;
            _chkUpdateViewModel.CheckUpdates();
            
        }

        /// <summary>
        /// Reads Version and IsMandatory from the root, and one Description attribute per child
        /// element; a missing attribute throws a NullReferenceException and an IsMandatory value
        /// other than true or false makes Boolean.Parse throw FormatException.
        /// </summary>
        private void AskUserAboutUpdate(XDocument updateXml)
        {
            var root = updateXml.Root;
            var latestVersion = root.Attribute("Version").Value;
            var isMandatory = Boolean.Parse(root.Attribute("IsMandatory").Value);
            var desriptions = new List<string>();
            foreach (XElement desc in root.Elements())
            {
                desriptions.Add(desc.Attribute("Description").Value);
            }
            
            var view = new NewVersionDialogView();
            view.Owner = Application.Current.MainWindow;
            // The dialog callback closes the prompt and, only when the user agrees to update,
            // opens the update progress window with the mandatory flag.
            var newVerDialogView = new NewVersionDialogViewModel(latestVersion, desriptions,
                isMandatory, (bool doUpdate) =>
                {
                    view.Close();
                    if (doUpdate)
                    {
                        OpenCheckUpdatesView(isMandatory);
                    }
                });
            view.DataContext = newVerDialogView;
            view.ShowDialog();                                    
        }
        
        /// <summary>
        /// Starts downloading the update and shows the progress window modally; the handler decides
        /// what each button does once the work finishes.
        /// </summary>
        private void OpenCheckUpdatesView(bool isMandatory)
        {
            // A closed window can't be shown again, so each update gets a new one.
            _chkUpdateControl = new CheckUpdatesControl();
            _chkUpdateControl.DataContext = _chkUpdateViewModel;
            _chkUpdateControl.Owner = Application.Current.MainWindow;

            Action<ChkUpdatesButtons> buttonPressed = (ChkUpdatesButtons pressedBtn) =>
            {
                if (_chkUpdateViewModel.ShouldContinue)
                {
                    if (pressedBtn == ChkUpdatesButtons.UpdateLater || pressedBtn == ChkUpdatesButtons.Close)
                    {

                        // For a mandatory update, choosing Later or Close ends the process rather
                        // than letting the old version keep running.
                        if (isMandatory)
                        {
                            //Kill process and exit                            
                            ProcessHelper.KillCurrentProcess();
                        }
                        _chkUpdateControl.Close();
                        IsAppDisabled = false;
                    }
                    else if (pressedBtn == ChkUpdatesButtons.Relaunch)
                    {
                        //Launchn app again and exit
                        _chkUpdateControl.Close();
                        IsAppDisabled = false;
                        RestartApp();
                    }
                }
                else //continue clicked => close without action
                {
                    IsAppDisabled = false;
                    _chkUpdateControl.Close();
                }              
            };
            _chkUpdateViewModel.ButtonPressed += buttonPressed;

            // Removing before adding keeps exactly one visibility handler however many times this
            // method runs; that handler mirrors the window's visibility into IsAppDisabled.
            _chkUpdateControl.IsVisibleChanged -= OnCheckUpdateControlIsVisibleChanged;
            _chkUpdateControl.IsVisibleChanged += OnCheckUpdateControlIsVisibleChanged;
            _chkUpdateViewModel.BeginUpdate();
            _chkUpdateControl.ShowDialog();            
            // The dialog has closed, and its button handler goes with it.
            _chkUpdateViewModel.ButtonPressed -= buttonPressed;
        }

        private void OnCheckUpdateControlIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IsAppDisabled = _chkUpdateControl.IsVisible;
        }

        private void RestartApp()
        {
            ProcessHelper.RestartProcess();
        }

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        #region StartSwapBetweenStates
        /// <summary>
        /// Every call adds the Tick handler again; StopSwapBetweenStates removes one, so the two
        /// must stay paired for ticks not to double.
        /// </summary>
        private void StartSwapBetweenStates()
        {
            _swapStatesTimer.IsEnabled = true;
            _swapStatesTimer.Interval = TimeSpan.FromMilliseconds(3000);
            _swapStatesTimer.Tick += SwapStatesTimerTick;
            _swapStatesTimer.Start();
        }
        #endregion

        #region StopSwapBetweenStates
        private void StopSwapBetweenStates()
        {
            _swapStatesTimer.IsEnabled = false;
            _swapStatesTimer.Tick -= SwapStatesTimerTick;
            _swapStatesTimer.Stop();
        }
        #endregion

        #region ProcessCompleted
        public event Action ProcessCompleted;
        private void OnProcessCompleted()
        {
            if (ProcessCompleted != null)
            {
                ProcessCompleted();
            }
        }
        #endregion
              
        /// <summary>
        /// Posted to the dispatcher: marks completion before SetProcessingState so the button shows
        /// its completed label, then persists the new total only when this run saved something.
        /// </summary>
        private void OnProcessingCompleted(ProcessResult result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                _isProcessCompleted = true;
                SetProcessingState();

                if (result.TotalSpaceSavedInCurrentOparation > 0)
                {
                    _totalSpaceSaved += result.TotalSpaceSavedInCurrentOparation;
                    ApplicationStateManager.CurrentState.TotalSpaceSaved = _totalSpaceSaved;
                    ApplicationStateManager.Save();
                    SetTotalSpaceSavedDisplayValues(_totalSpaceSaved);
                }

                StartSwapBetweenStates();

                // After one second the saving is kept for sharing, and if no new run has started
                // meanwhile, the status text shows the error title and message or, if there is
                // none, the drop prompt.
                Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(1000);
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                _totalSpaceSavedInCurrentOparation = result.TotalSpaceSavedInCurrentOparation;

                                if (!_photoManager.IsProcessing && !_photoManager.IsPreflighting)
                                {
                                    if (!result.ProcessSucceed && (result.ErrorMessage != String.Empty) &&
                                        (result.ErrorMessage != null))
                                    {
                                        GeneralMessageViewModel.UpdateContent(result.ErrorTitle, result.ErrorMessage);
                                    }
                                    else
                                    {
                                        GeneralMessageViewModel.UpdateContent("Drop Photos Here", String.Empty);
                                    }
                                }
                            }));
                    });
                
                // Observers of ProcessCompleted are notified last, after all state for the
                // finished run has been updated.
                NotInProcess = false;
                OnProcessCompleted();
            }));
        }     
      
        /// <summary>
        /// Splits the byte count into a whole number, a fraction and a unit through UnitConvertor,
        /// then pads to three integer digits. Example: number 7 and fraction 0.25 display as
        /// "007.25".
        /// </summary>
        private void SetTotalSpaceSavedDisplayValues(ulong totalBytes)
        {
            Units unit;
            int number;
            double fraction;
            UnitConvertor.ConvertBytesTo(totalBytes, 2, out number, out fraction, out unit);
            TotalSpaceSavedDisplay = string.Format("{0:000.00}", number + fraction);
            TotalSavedUnit = unit;
        }

        /// <summary>
        /// Each file found during the scan bumps the preflight counter on the dispatcher thread.
        /// </summary>
        private void OnImageFound()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(
                ()=> _preFlightState.IncrementPendingResult()));
        }

        private void OnImageProcessed(double ratio, long currentSpaceSaved, byte[] data)
        {
            // Invoke is synchronous, so the raising thread waits until the total, the preview
            // request and the ratio display are updated.
            Application.Current.Dispatcher.Invoke(new Action(
                () =>
                {
                    _currentSavedSpace += (ulong)currentSpaceSaved;
                    _processingState.UpdateCurrentSavedSpace(_currentSavedSpace);
                    SetImage(data);
                    // A ratio above 9.99 switches to the expanded display. Example: 10.5 uses
                    // _expandRatioState, while 3.2 uses _ratioState. The choice also determines
                    // which state the swap timer and ResetStates use later.
                    if (ratio > 9.99) //If ratio is 999% -> show in the expanded bucket
                    {
                        _baseRatioState = _expandRatioState;
                    }
                    else
                    {
                        _baseRatioState = _ratioState;
                    }

                    _baseRatioState.UpdateReducedBy(ratio);
                }));            
        }

        /// <summary>
        /// Called on the dispatcher thread, so the check and set of the flag do not race; while a
        /// decode runs, newer images are dropped rather than queued.
        /// </summary>
        private void SetImage(byte[] imageData)
        {
            if ((imageData == null) || (imageData.Length == 0)) return;

            if (!_isBuildingPreviewImage)
            {
                _isBuildingPreviewImage = true;

                Task.Factory.StartNew(() =>
                {
                    JpegBitmapDecoder decoder = null;

                    BitmapSource bitmapImage = null;
                    try
                    {
                        // A decode failure is swallowed and leaves bitmapImage null, which resets
                        // the flag below so later images can still produce previews. OnLoad reads
                        // the whole stream during construction.
                        decoder = new JpegBitmapDecoder(CreatePreviewImageStream(imageData), BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.OnLoad);
                        bitmapImage = decoder.Frames[0];
                        // Frozen, so the UI thread can use the frame decoded here.
                        bitmapImage.Freeze();
                    }
                    catch
                    {
                    }     

                    // The flag is cleared on every path, both after the dispatcher assigns the
                    // image and when decoding gave nothing.
                    if (bitmapImage != null)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                ResultImage = bitmapImage;
                                _isBuildingPreviewImage = false;
                            }
                            catch
                            {
                                _isBuildingPreviewImage = false;
                            }
                        }));
                    }
                    else
                    {
                        _isBuildingPreviewImage = false;
                    }
                });
            }
        }

        /// <summary>
        /// Decodes the JPEG bytes with System.Drawing, redraws them at preview size with bicubic
        /// interpolation, and re-encodes as JPEG into a new stream rewound to position 0. The
        /// caller receives that stream; the source stream and both bitmaps are disposed here.
        /// </summary>
        private MemoryStream CreatePreviewImageStream(byte[] imageBytes)
        {
            using (var originalImageStream = new MemoryStream(imageBytes))
            {
                Bitmap resizedImage = null;

                using (var imageSource = (Bitmap)Image.FromStream(originalImageStream))
                {
                    var resizeTo = NormalizeImageSize(imageSource);
                    resizedImage = new Bitmap((int)resizeTo.Width, (int)resizeTo.Height);

                    using (var graphics = Graphics.FromImage(resizedImage))
                    {
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.DrawImage(imageSource, 0, 0, (int)resizeTo.Width, (int)resizeTo.Height);
                    }
                }

                var resultStream = new MemoryStream();
                using (resizedImage)
                {
                    resizedImage.Save(resultStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                }

                resultStream.Position = 0;
                return resultStream;
            }
        }

        /// <summary>
        /// The width is capped at 600 and the height at 400, both scaled by the same ratio.
        /// Example: 800x1200 becomes 600x900 after the first cap, then about 266.7x400 after the
        /// second.
        /// </summary>
        private System.Windows.Size NormalizeImageSize(Bitmap imageSource)
        {
            double maxImageHeight = 400;
            double maxImageWidth = 600;
            double resultImageWidth = imageSource.Width;
            double resultImageHeight = imageSource.Height;

            if (resultImageWidth > maxImageWidth)
            {
                double ratio = maxImageWidth / resultImageWidth;
                resultImageWidth *= ratio;
                resultImageHeight *= ratio;
            }

            if (resultImageHeight > maxImageHeight)
            {
                double ratio = maxImageHeight / resultImageHeight;
                resultImageWidth *= ratio;
                resultImageHeight *= ratio;
            }

            return new System.Windows.Size(resultImageWidth, resultImageHeight);
        }

        public double ProcessingProgress
        {
            get { return _processingProgress; }
            set
            {
                _processingProgress = value;
                OnPropertyChanged("ProcessingProgress");
            }
        }

        /// <summary>
        /// Spreads each forward jump over 50 rendering frames. Example: at 20 with an update of 70,
        /// the step is 50 / 50 = 1, so frames show 21, 22 and so on until the value reaches 70,
        /// where the target is set exactly. A lower value is applied at once and any running
        /// animation stops.
        /// </summary>
        private void OnProcessingProgressChanged(double progressUpdate)
        {
            Application.Current
                       .Dispatcher
                       .BeginInvoke(new Action(() =>
                               {
                                   if (ProcessingProgress == progressUpdate) return;
                                   if (progressUpdate < ProcessingProgress)
                                   {
                                       ProcessingProgress = progressUpdate;
                                       if (_isAnimating)
                                       {
                                           CompositionTarget.Rendering -= _renderingHandler;
                                           _isAnimating = false;
                                       }
                                       return;
                                   }
                                   // If an animation is already running, only the target, step and
                                   // next value change here; the attached handler picks them up on
                                   // its next frame, so no second handler is added.
                                   _progressChanged = progressUpdate;
                                   LoggerService.Current.LogDebug(string.Format("_progressChanged = [{0}]", _progressChanged));

                                   _totalDelta = _progressChanged - ProcessingProgress;
                                   LoggerService.Current.LogDebug(string.Format("_totalDelta = [{0}]", _totalDelta));

                                   _singleFrameDelta = _totalDelta/ProgressUpdateFramesCount;
                                   LoggerService.Current.LogDebug(string.Format("_singleFrameDelta = [{0}]", _singleFrameDelta));

                                   _currentProgress = ProcessingProgress + _singleFrameDelta;
                                   LoggerService.Current.LogDebug(string.Format("_currentProgress = [{0}]", _currentProgress));
                                   
                                   if (!_isAnimating)
                                   {
                                       _isAnimating = true;
                                       // Runs once per WPF render frame; when the next value
                                       // reaches the target it detaches itself and snaps to the
                                       // exact target.
                                       _renderingHandler = (sender, args) =>
                                           {
                                               if (_currentProgress < _progressChanged)
                                               {
                                                   ProcessingProgress = _currentProgress;
                                                   _currentProgress += _singleFrameDelta;
                                               }
                                               else
                                               {
                                                   // stop animating
                                                   CompositionTarget.Rendering -= _renderingHandler;

                                                   if (_currentProgress != _progressChanged)
                                                   {
                                                       ProcessingProgress = _progressChanged;
                                                   }

                                                   _isAnimating = false;
                                               }
                                           };

                                       CompositionTarget.Rendering += _renderingHandler;
                                   }
                               }));
        }

        /// <summary>
        /// No dispatcher hop is made here, so it must be raised on the UI thread to update the
        /// bound properties safely.
        /// </summary>
        private void OnProcessingStarted()
        {
            SetProcessingState();

            // init UI variables
            GeneralMessageViewModel.IsVisible = false;
            IsShowErrorDialog = false;
            IsShowStartMessage = false;            
        }

        private void OnWindowDragOver(object sender, DragEventArgs e)
        {
            bool dropEnabled = false;
            // An activated copy accepts drops at any time, since the paths are added to the
            // running job; a trial refuses drops while a scan or run is active.
            if (IsActivated || (!_photoManager.IsPreflighting && !_photoManager.IsProcessing))
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
                {
                    string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop, true);
                    // One directory or one JPEG among the dragged items is enough to show the copy
                    // cursor.
                    foreach (string item in filenames)
                    {
                        if(IsDirectory(item) 
                            || PhotoValidator.IsFileJpegType(item))
                        {
                            dropEnabled = true;
                            break;
                        }
                    }
                }
                else
                {
                    dropEnabled = false;
                }
            }

            if (!dropEnabled)
            {
                e.Effects = DragDropEffects.None;
            }
            else
            {
                e.Effects = DragDropEffects.Copy;
            }

            e.Handled = true;
        }

        /// <summary>
        /// File.GetAttributes throws for a path that does not exist, so an unreadable dragged item
        /// ends the DragOver handler with an exception.
        /// </summary>
        private bool IsDirectory(string path)
        {
            var attr = File.GetAttributes(path);
            return (attr & FileAttributes.Directory) == FileAttributes.Directory;
        }
    }
}
