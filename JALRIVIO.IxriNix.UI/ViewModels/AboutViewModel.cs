/*
 * Backs an About view through one shared instance that exposes a version string and two commands.
 * Setting AssemblyVersion raises PropertyChanged, so a bound view refreshes the shown text. The OK
 * command only raises ButtonPressed and leaves any response to its subscribers. The link command
 * passes UiStringValues.DefultUrl to BrowserHelper.NavigateTo. Both commands are built on first
 * read and then reused, so bindings always get the same object.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using JALRIVIO.IxriNix.UI.Commands;
using JALRIVIO.IxriNix.UI.Constants;
using JALRIVIO.IxriNix.UI.Utils;

namespace JALRIVIO.IxriNix.UI.ViewModels
{
    public class AboutViewModel : INotifyPropertyChanged
    {
        #region Members
        private string _version;
        /// <summary>
        /// Holds the one shared instance. It is created on the first read of Instance and is never
        /// cleared here.
        /// </summary>
        private static AboutViewModel instance;

        /// <summary>
        /// Private, so the only way to get an object is through the Instance property.
        /// </summary>
        private AboutViewModel()
        {
        }

        #endregion
        #region Properties

        public string AssemblyVersion
        {
            get { return _version; }
            set
            {
                _version = value;
                // The name passed must match the property name exactly, or bindings to
                // AssemblyVersion will not update.
                OnPropertyChanged("AssemblyVersion");
            }
        }
        /// <summary>
        /// Raised when the OK command runs; with no subscriber, pressing OK does nothing.
        /// </summary>
        public event Action ButtonPressed;

        private RelayCommand<object> _okBtnPressedCmd;
        public ICommand OkBtnPressedCmd
        {
            get 
            {
                if (_okBtnPressedCmd == null)
                {
                    _okBtnPressedCmd = new RelayCommand<object>(
                        param => this.OnOkButtonPressed());
                }
                return _okBtnPressedCmd;
            }
        }

        private RelayCommand<object> _linkPressedCmd;
        public ICommand LinkCmd
        {
            get
            {
                if (_linkPressedCmd == null)
                {
                    _linkPressedCmd = new RelayCommand<object>(
                        param => this.OnLinkPressed());
                }
                return _linkPressedCmd;
            }
        }
        private void OnLinkPressed()
        {
            BrowserHelper.NavigateTo(UiStringValues.DefultUrl);
        }

        #endregion

        public static AboutViewModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AboutViewModel();
                }
                return instance;
            }
        }

        private void OnOkButtonPressed()
        {
            if (ButtonPressed != null)
                ButtonPressed();
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            // Skips raising the event when nothing has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
