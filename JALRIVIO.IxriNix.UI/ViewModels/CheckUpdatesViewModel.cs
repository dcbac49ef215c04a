/*
 * Drives the update window of a ClickOnce-deployed app through three stages: checking a
 * versions/latest.xml file next to the deployment for a newer version, downloading the update with
 * a progress bar, and offering install, relaunch or dismissal. CheckUpdates reports its result
 * through the CheckUpdateComplited delegate. BeginUpdate then runs ClickOnce's own update check
 * and UpdateAsync, whose progress and completion events feed the progress bar and UpdateComplited.
 * The state helper methods each set a whole group of visibility flags at once, so the view always
 * shows one consistent set of buttons. Button commands raise ButtonPressed after setting
 * ShouldContinue and ShouldRelaunch.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using JALRIVIO.IxriNix.Common;
using JALRIVIO.IxriNix.UI.Commands;
using JALRIVIO.IxriNix.UI.Utils;
using System.Deployment.Application;
using System.Threading.Tasks;

namespace JALRIVIO.IxriNix.UI.ViewModels
{
    public class CheckUpdatesViewModel : INotifyPropertyChanged
    {
        #region Data Members

        string _message;
        string _title;
        bool _isOkBtnVisibled;
        bool _isCancelBtnVisibled;
        bool _isInstallBtnVisibled;
        bool _isRelaunchBtnVisibled;
        bool _isUpdateLaterBtnVisibled;
        bool _isTitleVisibled;
        bool _isMsgVisibled;
        bool _isProgressBarVisibled;
        long _progressBarCurrentVal;
        long _progressBarMaxVal;
        ICommand _closeWinCmd;
        ICommand _cancelBtnPressedCmd;
        ICommand _installBtnPressedCmd;
        ICommand _relaunchBtnPressedCmd;
        long _totalupdateSize;
        /// <summary>
        /// Deployment whose update events are attached in BeginUpdate. It is kept so the same
        /// handlers can be detached on completion or cancel.
        /// </summary>
        ApplicationDeployment _deployment;

        #endregion

        #region Constructor

        public CheckUpdatesViewModel()
        {
            InitializeProperties();
        }

        #endregion

        #region Properties

        /// <summary>
        /// These three auto-properties raise no PropertyChanged, so bindings to them will not
        /// refresh.
        /// </summary>
        public bool IsUpdating
        {
            get;
            set;
        }

        /// <summary>
        /// True after Install or Relaunch, false after Close or Cancel. It is set just before
        /// ButtonPressed is raised.
        /// </summary>
        public bool ShouldContinue
        {
            get;
            set;
        }

        public bool ShouldRelaunch
        {
            get;
            set;
        }

        /// <summary>
        /// Each visibility flag below raises PropertyChanged on every set. They are normally
        /// changed together through the state methods near the end of the class.
        /// </summary>
        public bool IsOkBtnVisibled
        {
            get
            {
                return _isOkBtnVisibled;
            }
            set
            {
                _isOkBtnVisibled = value;
                OnPropertyChanged("IsOkBtnVisibled");
            }
        }

        public bool IsCancelBtnVisibled
        {
            get
            {
                return _isCancelBtnVisibled;
            }
            set
            {
                _isCancelBtnVisibled = value;
                OnPropertyChanged("IsCancelBtnVisibled");
            }
        }

        public bool IsInstallBtnVisibled
        {
            get
            {
                return _isInstallBtnVisibled;
            }
            set
            {
                _isInstallBtnVisibled = value;
                OnPropertyChanged("IsInstallBtnVisibled");
            }
        }

        public bool IsRelaunchBtnVisibled
        {
            get
            {
                return _isRelaunchBtnVisibled;
            }
            set
            {
                _isRelaunchBtnVisibled = value;
                OnPropertyChanged("IsRelaunchBtnVisibled");
            }
        }

        public bool IsUpdateLaterBtnVisibled
        {
            get
            {
                return _isUpdateLaterBtnVisibled;
            }
            set
            {
                _isUpdateLaterBtnVisibled = value;
                OnPropertyChanged("IsUpdateLaterBtnVisibled");
            }
        }

        public bool IsTitleVisibled
        {
            get
            {
                return _isTitleVisibled;
            }
            set
            {
                _isTitleVisibled = value;
                OnPropertyChanged("IsTitleVisibled");
            }
        }

        public bool IsMsgVisibled
        {
            get
            {
                return _isMsgVisibled;
            }
            set
            {
                _isMsgVisibled = value;
                OnPropertyChanged("IsMsgVisibled");
            }
        }

        public bool IsProgressBarVisibled
        {
            get
            {
                return _isProgressBarVisibled;
            }
            set
            {
                _isProgressBarVisibled = value;
                OnPropertyChanged("IsProgressBarVisibled");
            }
        }

        public long ProgressBarCurrentVal
        {
            get
            {
                return _progressBarCurrentVal;
            }
            set
            {
                _progressBarCurrentVal = value;
                OnPropertyChanged("ProgressBarCurrentVal");
            }
        }

        /// <summary>
        /// The notification string matches the property's spelling, so bindings must use
        /// ProgressBarMaxtVal exactly as written.
        /// </summary>
        public long ProgressBarMaxtVal
        {
            get
            {
                return _progressBarMaxVal;
            }
            set
            {
                _progressBarMaxVal = value;
                OnPropertyChanged("ProgressBarMaxtVal");
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Closing the window reports ChkUpdatesButtons.Close with ShouldContinue false. Like the
        /// other commands, it is created once and cached.
        /// </summary>
        public ICommand CloseWinCmd
        {
            get
            {
                if (_closeWinCmd == null)
                {
                    _closeWinCmd = new RelayCommand<object>(param => this.OnButtonPressed(false, ChkUpdatesButtons.Close));
                }
                return _closeWinCmd;
            }
        }

        public ICommand CancelBtnPressedCmd
        {
            get
            {
                if (_cancelBtnPressedCmd == null)
                {
                    _cancelBtnPressedCmd = new RelayCommand<object>(param => this.OnCancelButtonPressed());
                }
                return _cancelBtnPressedCmd;
            }
        }

        public ICommand InstallBtnPressedCmd
        {
            get
            {
                if (_installBtnPressedCmd == null)
                {
                    _installBtnPressedCmd = new RelayCommand<object>(param => this.OnInstallButtonPressed());
                }
                return _installBtnPressedCmd;
            }
        }

        public ICommand RelaunchBtnPressedCmd
        {
            get
            {
                if (_relaunchBtnPressedCmd == null)
                {
                    _relaunchBtnPressedCmd = new RelayCommand<object>(param => this.OnRelaunchButtonPressed());
                }
                return _relaunchBtnPressedCmd;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only logs when the app was not installed through ClickOnce network deployment. Otherwise
        /// it derives the folder of the deployment's update location and requests
        /// versions/latest.xml from it asynchronously, returning at once. The result arrives in the
        /// completion handler.
        /// </summary>
        public void CheckUpdates()
        {
            LoggerService.Current.LogDebug("Checking for updates");

            if (ApplicationDeployment.IsNetworkDeployed)
            {
                var updateLocation = ApplicationDeployment.CurrentDeployment.UpdateLocation.ToString();
                // Drops the last path segment: "a/b/c.application" splits into "a", "b" and
                // "c.application". The loop keeps the first two with a slash after each, giving
                // "a/b/", and the file name is appended to make "a/b/versions/latest.xml".
                var splitedUpdateLocation = updateLocation.Split('/');
                var updateLocationWithoutSpecificFile = string.Empty;

                for (int i = 0; i < splitedUpdateLocation.Length - 1; i++)
                {
                    updateLocationWithoutSpecificFile += splitedUpdateLocation[i];
                    updateLocationWithoutSpecificFile += "/";
                }

                updateLocationWithoutSpecificFile += "versions/latest.xml";

                using (var webClient = new WebClient())
                {
                    webClient.DownloadStringCompleted += (sender, args) =>
                    {
                        XDocument xDoc = null;

                        // args.Result is read inside this try, so a failed download also surfaces
                        // here and is logged as a parse failure, then reported as no update.
                        try
                        {
                            xDoc = XDocument.Parse(args.Result);
                        }
                        catch (Exception e)
                        {
                            LoggerService.Current.LogWarning(string.Format("Failed to parse updates XML. Error: [{0}]", e));
                            OnCheckUpdateComplited(false, null);
                        }

                        if (xDoc != null)
                        {
                            // The XML root must carry a Version attribute. Version compares
                            // component by component, so 1.2.10 counts as newer than 1.2.9, and an
                            // equal version reports no update.
                            var updateVersion = Version.Parse(xDoc.Root.Attribute("Version").Value);
                            if (updateVersion > VersionProvider.CurrentVersion)
                            {
                                // Calls the delegate directly, passing the parsed document only
                                // when an update exists.
                                CheckUpdateComplited(true, xDoc);
                            }
                            else
                            {
                                CheckUpdateComplited(false, null);
                            }
                        }
                    };

                    // This catch covers only errors raised while starting the request; errors
                    // during the download reach the completion handler instead.
                    try
                    {
                        LoggerService.Current.LogDebug(string.Format("Trying to get updates xml from [{0}]", updateLocationWithoutSpecificFile));
                        webClient.DownloadStringAsync(new System.Uri(updateLocationWithoutSpecificFile));
                    }
                    catch (Exception e)
                    {
                        LoggerService.Current.LogWarning(string.Format("Failed to download updates XML. Error: [{0}]", e));
                    }
                }
            }
            else
            {
                LoggerService.Current.LogDebug("Aborting check for updates since not network deployed");
            }
        }

        /// <summary>
        /// Switches the window to the downloading layout and attaches the progress and completion
        /// handlers. It then runs ClickOnce's detailed update check on a worker thread, since that
        /// call blocks. When an update is found, setting the size and calling UpdateAsync go back
        /// to the UI thread through the dispatcher, so bound properties change on the thread that
        /// owns the view.
        /// </summary>
        public void BeginUpdate()
        {
            Title = "Downloading Update...";

            _deployment = ApplicationDeployment.CurrentDeployment;
            _deployment.UpdateCompleted += OnUpdateCompleted;
            _deployment.UpdateProgressChanged += OnUpdateProgressChanged;

            IsUpdating = true;

            DuringUpdateState();

            // we want to see a moving progress bar even before we know what the total update size is
            ProgressBarMaxtVal = 1;
            ProgressBarCurrentVal = 0;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    LoggerService.Current.LogDebug("Calling to CheckFroDetailedUpdate");
                    var info = ApplicationDeployment.CurrentDeployment.CheckForDetailedUpdate(false);
                    LoggerService.Current.LogDebug("Finished checking for update");

                    if (info != null && info.UpdateAvailable)
                    {
                        LoggerService.Current.LogDebug("Update is available, starting update");

                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // UpdateSizeBytes becomes the bar's maximum, so BytesCompleted from
                            // the progress events maps directly onto it.
                            ProgressBarMaxtVal = info.UpdateSizeBytes;
                            ProgressBarCurrentVal = 0;

                            _deployment.UpdateAsync();
                        }));
                    }
                    else
                    {
                        // When ClickOnce sees no update, an error is logged and, as for a failed
                        // check, Cancel is reported on the UI thread.
                        LoggerService.Current.LogError("No update is available. This is not matching update data!");
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ButtonPressed(ChkUpdatesButtons.Cancel);
                        }));
                    }
                }
                catch (Exception e)
                {
                    LoggerService.Current.LogError(string.Format("Failed on 'CheckFroDetailedUpdate'. Error: [{0}]", e));
                    // A failed check reports Cancel on the UI thread. ButtonPressed is raised
                    // directly here, so ShouldContinue keeps its previous value.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ButtonPressed(ChkUpdatesButtons.Cancel);
                    }));
                }
                
            });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Example: with UpdateSizeBytes at 10,000,000 and 2,500,000 bytes completed, the bar shows
        /// a quarter.
        /// </summary>
        void OnUpdateProgressChanged(object sender, DeploymentProgressChangedEventArgs e)
        {
            ProgressBarCurrentVal = e.BytesCompleted;
        }

        /// <summary>
        /// Detaches both handlers first, so a later BeginUpdate attaches them only once. Error and
        /// cancellation both lead to the failure layout with the message and
        /// UpdateComplited(false). Success shows the title, the relaunch button and a full progress
        /// bar, then raises UpdateComplited(true).
        /// </summary>
        void OnUpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            _deployment.UpdateCompleted -= OnUpdateCompleted;
            _deployment.UpdateProgressChanged -= OnUpdateProgressChanged;

            IsUpdating = false;

            if (e.Error != null)
            {
                Message = "Couldn't Update IxriNix";
                AfterUpdateState(false);
                OnUpdateComplited(false);
                return;
            }

            if (e.Cancelled)
            {
                Message = "Couldn't Update IxriNix";
                AfterUpdateState(false);
                OnUpdateComplited(false);
                return;
            }

            Title = "Ready to Install";
            AfterUpdateState(true);
            OnUpdateComplited(true);
        }

        // should be called when user had press the cancel button
        void OnCancelButtonPressed()
        {
            // Handlers are detached right after requesting cancellation, so OnUpdateCompleted does
            // not run for this cancel and no UpdateComplited is raised. The window closes through
            // ButtonPressed instead.
            _deployment.UpdateAsyncCancel();
            _deployment.UpdateCompleted -= OnUpdateCompleted;
            _deployment.UpdateProgressChanged -= OnUpdateProgressChanged;

            OnButtonPressed(false, ChkUpdatesButtons.Cancel);
        }

        // should be called when user had press the install button
        void OnInstallButtonPressed()
        {
            // Close current process and install update from new instance
            // so we have to close parent window here
            OnButtonPressed(true, ChkUpdatesButtons.InstallUpdates);
        }

        void OnRelaunchButtonPressed()
        {
            // Set before the event, so the ButtonPressed handler can already read it.
            ShouldRelaunch = true;

            // close current process and set updated instance of App
            // so we have to close parent window here
            OnButtonPressed(true, ChkUpdatesButtons.Relaunch);
        }

        void OnButtonPressed(bool sholudContinue, ChkUpdatesButtons button)
        {
            // ShouldContinue is assigned before ButtonPressed, so handlers see the value that
            // belongs to this button.
            ShouldContinue = sholudContinue;

            if (ButtonPressed != null)
            {
                ButtonPressed(button);
            }
        }

        void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                var arg = new PropertyChangedEventArgs(property);
                PropertyChanged(this, arg);
            }
        }

        /// <summary>
        /// Initial layout: only the message is shown, with no buttons, title or progress bar.
        /// </summary>
        void InitializeProperties()
        {
            ShouldRelaunch = false;
            IsUpdating = false;
            IsOkBtnVisibled = false;
            IsCancelBtnVisibled = false;
            IsInstallBtnVisibled = false;
            IsRelaunchBtnVisibled = false;
            IsUpdateLaterBtnVisibled = false;
            IsTitleVisibled = false;
            IsMsgVisibled = true;
            IsProgressBarVisibled = false;
        }

        /// <summary>
        /// Layout after a version check: success shows Install and Update Later, failure shows only
        /// OK. The message stays visible either way.
        /// </summary>
        void AfterCheckUpdateState(bool isSucceed)
        {
            ShouldRelaunch = false;
            IsUpdating = false;
            IsOkBtnVisibled = !isSucceed;
            IsCancelBtnVisibled = false;
            IsInstallBtnVisibled = isSucceed;
            IsRelaunchBtnVisibled = false;
            IsUpdateLaterBtnVisibled = isSucceed;
            IsTitleVisibled = false;
            IsMsgVisibled = true;
            IsProgressBarVisibled = false;
        }

        /// <summary>
        /// Layout while downloading: title, progress bar and Cancel, with the message hidden.
        /// </summary>
        void DuringUpdateState()
        {
            ShouldRelaunch = false;
            IsUpdating = true;
            IsOkBtnVisibled = false;
            IsCancelBtnVisibled = true;
            IsInstallBtnVisibled = false;
            IsRelaunchBtnVisibled = false;
            IsUpdateLaterBtnVisibled = false;
            IsTitleVisibled = true;
            IsMsgVisibled = false;
            IsProgressBarVisibled = true;
        }

        /// <summary>
        /// Layout after a download: success shows the title, progress bar and Relaunch; failure
        /// shows the message and OK.
        /// </summary>
        void AfterUpdateState(bool isSucceed)
        {
            ShouldRelaunch = false;
            IsUpdating = false;
            IsOkBtnVisibled = !isSucceed;
            IsCancelBtnVisibled = false;
            IsInstallBtnVisibled = false;
            IsRelaunchBtnVisibled = isSucceed;
            IsUpdateLaterBtnVisibled = false;
            IsTitleVisibled = isSucceed;
            IsMsgVisibled = !isSucceed;
            IsProgressBarVisibled = isSucceed;
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action<ChkUpdatesButtons> ButtonPressed;
        /// <summary>
        /// These two are public delegate fields, not events. Outside code may invoke them, or
        /// replace all handlers with a plain assignment.
        /// </summary>
        public Action<bool, XDocument> CheckUpdateComplited;
        public Action<bool> UpdateComplited;

        /// <summary>
        /// Null-guarded raiser for CheckUpdateComplited, for when no delegate has been assigned.
        /// </summary>
        void OnCheckUpdateComplited(bool isSucceed, XDocument updateXML)
        {
            if (CheckUpdateComplited != null)
            {
                CheckUpdateComplited(isSucceed, updateXML);
            }
        }

        void OnUpdateComplited(bool isSucceed)
        {
            if (UpdateComplited != null)
            {
                UpdateComplited(isSucceed);
            }
        }

        #endregion
    }
}
