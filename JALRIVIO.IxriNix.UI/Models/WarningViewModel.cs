/*
 * Backs a two-button warning dialog. The constructor fills the header, message and button
 * captions, and every setter raises PropertyChanged so bound views refresh. The two commands are
 * built on first read and cached. Pressing left sets ShouldContinue to false and pressing right
 * sets it to true; either press then raises ButtonPressed. The event carries no arguments, so a
 * listener reads the choice from ShouldContinue and the check-box state from DontShowAgain.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using JALRIVIO.IxriNix.UI.Commands;

namespace JALRIVIO.IxriNix.UI.Models
{
    public class WarningViewModel : IWarningViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so the don't-show-again option is shown unless a caller hides it.
        /// </summary>
        private bool _isDontShowAgainVisible = true;

        #region Fields

        //Fields
        private bool   _dontShowAgain;
        private string _messageText;
        private string _headerText;
        private string _leftBtnContent;
        private string _rightBtnContent;

        private ICommand _leftBtnPressedCmd;
        private ICommand _rightBtnPressedCmd;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Parameterless and raised only after ShouldContinue is set, so handlers see which button
        /// was pressed. It is null while nobody subscribes, which both raise sites check.
        /// </summary>
        public event Action ButtonPressed; 
        #region Properties

        /// <summary>
        /// Assigns through the property setters. PropertyChanged fires but can have no subscribers
        /// yet, so in effect this only fills the backing fields.
        /// </summary>
        public WarningViewModel(string warning,string title,string leftContent,string rightConten)
        {
            Header          = title;
            Message         = warning;
            LeftButtonText  = leftContent;
            RightButtonText = rightConten;
        }

        public bool IsDontShowAgainVisible
        {
            get { return _isDontShowAgainVisible; }
            set
            {
                _isDontShowAgainVisible = value;
                OnPropertyChanged("IsDontShowAgainVisible");
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification. The button handlers below write it, and
        /// it stays false until the right button is pressed.
        /// </summary>
        public bool ShouldContinue { get; set; }

        public bool DontShowAgain
        {
            get { return _dontShowAgain; }
            set
            {
                _dontShowAgain = value;
                OnPropertyChanged("DontShowAgain");
            }
        }

        public string LeftButtonText
        {
            get { return _leftBtnContent; }
            set
            {
                _leftBtnContent = value;
                OnPropertyChanged("LeftButtonText");
            }
        }

        public string RightButtonText
        {
            get { return _rightBtnContent; }
            set
            {
                _rightBtnContent = value;
                OnPropertyChanged("RightButtonText");
            }
        }

        public string Header
        {
            get { return _headerText; }
            set
            {
                _headerText = value;
                OnPropertyChanged("Header");
            }
        }

        public string Message
        {
            get { return _messageText; }
            set
            {
                _messageText = value;
                OnPropertyChanged("Message");
            }
        }

        public ICommand LeftButtonCmd
        {
            // Created on first read and then cached, so every binding gets the same command
            // instance. The command parameter is ignored.
            get { return _leftBtnPressedCmd ?? (_leftBtnPressedCmd = new RelayCommand<object>(param => OnLeftButtonPressed())); }
        }

        public ICommand RightButtonCmd
        {
            get { return _rightBtnPressedCmd ?? (_rightBtnPressedCmd = new RelayCommand<object>(param => OnRightButtonPressed())); }
        }

        #endregion Properties

        #region Methods (Actions)

        private void OnLeftButtonPressed()
        {
            // Set before raising the event so the handler reads the left-button choice.
            ShouldContinue = false;
            if(ButtonPressed!=null)
                ButtonPressed();
        }

        private void OnRightButtonPressed()
        {
            ShouldContinue = true;
            if (ButtonPressed != null)
                ButtonPressed();
        }

        /// <summary>
        /// Raises PropertyChanged only when someone is subscribed. The name passed in must match
        /// the property name exactly, or WPF bindings will not refresh.
        /// </summary>
        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion Methods (Actions)
    }
}
