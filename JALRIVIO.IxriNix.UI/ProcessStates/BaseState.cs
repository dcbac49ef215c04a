/*
 * Base view-model for processing steps, exposing button text, an enabled flag, activation state
 * and the remaining free daily count, and raising PropertyChanged on every set even when the value
 * is unchanged. Activation is read once at construction; if the product is not yet activated, the
 * constructor subscribes to ActivationManager events and posts their updates to the application's
 * UI dispatcher. Once activation arrives, the daily-limit subscription is dropped.
 */
using System;
using System.ComponentModel;
using System.Windows;
using JALRIVIO.IxriNix.Common;

namespace JALRIVIO.IxriNix.UI.ProcessStates
{
    public abstract class BaseState : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private ActivationManager _activationManager = ActivationManager.Current;
        private bool _isEnableState;
        private string _btnContent;
        private bool _isActivated;
        private int _remindedFreeCount;

        public BaseState()
        {
            IsActivated = _activationManager.IsActivated;
            // RemindedFreeCount is loaded only here, so for an already activated product it stays
            // 0.
            if (!IsActivated)
            {
                // BeginInvoke queues the change on the UI dispatcher instead of running it on the
                // raising thread, so bound properties change on the UI thread.
                _activationManager.Activated += () => Application.Current.Dispatcher.BeginInvoke(new Action(
                    delegate
                        {
                            IsActivated = true;
                            _activationManager.DailyLimitChanged -= OnDailyLimitChanged;
                        }));
                _activationManager.DailyLimitChanged += OnDailyLimitChanged;
                RemindedFreeCount = _activationManager.RemindedDailyLimit;
            }
        }

        public int RemindedFreeCount
        {
            get { return _remindedFreeCount; }
            set
            {
                _remindedFreeCount = value;
                OnPropertyChanged("RemindedFreeCount");
            }
        }

        public bool IsEnableState
        {
            get { return _isEnableState; }
            set
            {
                _isEnableState = value;
                OnPropertyChanged("IsEnableState");
            }
        }

        public string ButtonContent
        {
            get { return _btnContent; }
            set
            {
                _btnContent = value;
                OnPropertyChanged("ButtonContent");
            }
        }

        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                _isActivated = value;
                OnPropertyChanged("IsActivated");
            }
        }

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        private void OnDailyLimitChanged(int obj)
        {
            // Posts the new count to the UI dispatcher; it is applied later, not before this
            // method returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => RemindedFreeCount = obj));
        }
    }
}
