/*
 * Backs an activation screen where a code is typed into four blocks of four characters, or a free
 * option is chosen. Each block setter strips dashes, keeps at most four characters and pushes any
 * overflow into the next block, so a pasted full code spreads across all four blocks.
 * ActiveBlockChanged tells the view which block to focus next and at what text length. Every code
 * or option change re-evaluates whether the activation button is enabled. Pressing the button
 * raises ButtonPressed, and the result is shown by setting IsActivationComplited, which resets the
 * button, spinner and controls together.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using JALRIVIO.IxriNix.UI.Commands;
using JALRIVIO.IxriNix.UI.Constants;
using JALRIVIO.IxriNix.UI.Utils;

namespace JALRIVIO.IxriNix.UI.ViewModels
{
    public class ActivationViewModel : INotifyPropertyChanged
    {
        #region Data Members

        string _activationCodeP1;
        string _activationCodeP2;
        string _activationCodeP3;
        string _activationCodeP4;
        bool _isButtonEnable;
        bool _isControlEnabled;
        bool _isRollingIconVisible;
        bool _isActivationComplited;
        string _version;
        string _activationButtonContent;
        ICommand _activateBtnPressedCmd;
        ICommand _exitBtnPressedCmd;
        bool _isFreeSelected;
        bool _isFullSelected;
        static ActivationViewModel instance;

        #endregion

        #region Constructor

        /// <summary>
        /// Starts with controls enabled, no spinner and the button disabled. Setting IsFullSelected
        /// runs SetActivationButton, which keeps the button disabled because all four code blocks
        /// are still null.
        /// </summary>
        public ActivationViewModel()
        {
            IsControlsEnabled = true;
            IsRollingIconVisible = !IsControlsEnabled;
            IsActivationButtonEnable = false;
            ActivationButtonContent = "Continue";
            IsFullSelected = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Independent of IsFullSelected: nothing here clears one when the other is set. Only this
        /// flag decides, in SetActivationButton, whether a code is required.
        /// </summary>
        public bool IsFreeSelected
        {
            get
            {
                return _isFreeSelected;
            }
            set
            {
                _isFreeSelected = value;
                OnPropertyChanged("IsFreeSelected");
                SetActivationButton();
            }
        }

        public bool IsFullSelected
        {
            get
            {
                return _isFullSelected;
            }
            set
            {
                _isFullSelected = value;
                OnPropertyChanged("IsFullSelected");
                SetActivationButton();
            }
        }

        /// <summary>
        /// True re-enables the controls, hides the spinner, enables the button and restores
        /// "Continue". False shows the busy state, with "Activating..." and a disabled button.
        /// </summary>
        public bool IsActivationComplited
        {
            get
            {
                return _isActivationComplited;
            }
            set
            {
                _isActivationComplited = value;
                IsControlsEnabled = _isActivationComplited;
                IsRollingIconVisible = !IsControlsEnabled;
                IsActivationButtonEnable = _isActivationComplited;
                ActivationButtonContent = _isActivationComplited ? "Continue" : "Activating...";
                OnPropertyChanged("IsActivationComplited");
            }
        }

        public bool IsControlsEnabled
        {
            get
            {
                return _isControlEnabled;
            }
            set
            {
                _isControlEnabled = value;
                OnPropertyChanged("IsControlsEnabled");
            }
        }

        public bool IsRollingIconVisible
        {
            get
            {
                return _isRollingIconVisible;
            }
            set
            {
                _isRollingIconVisible = value;
                OnPropertyChanged("IsRollingIconVisible");
            }
        }

        public bool IsActivationButtonEnable
        {
            get
            {
                return _isButtonEnable;
            }
            set
            {
                _isButtonEnable = value;
                OnPropertyChanged("IsActivationButtonEnable");
            }
        }

        public string ActivationButtonContent
        {
            get
            {
                return _activationButtonContent;
            }
            set
            {
                _activationButtonContent = value;
                OnPropertyChanged("ActivationButtonContent");
            }
        }

        /// <summary>
        /// Concatenates the four blocks without separators, e.g. "ABCD", "EFGH", "IJKL", "MNOP"
        /// gives "ABCDEFGHIJKLMNOP". The block setters have already removed any dashes.
        /// </summary>
        public string ActivationCode
        {
            get
            {
                return String.Format("{0}{1}{2}{3}", ActivationCodeP1, ActivationCodeP2, ActivationCodeP3, ActivationCodeP4);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
                OnPropertyChanged("AssemblyVersion");
            }
        }

        /// <summary>
        /// Handles a delete in block 2, 3 or 4 (blockId is 1-based). It shortens the previous block
        /// by its last character when that block holds more than one character, stores it back, and
        /// moves focus to that block with the caret at the new length. Any other blockId leaves
        /// everything unchanged.
        /// </summary>
        public void HandleDeleteKey(int blockId)
        {
            if (blockId == 1)
            {
                // do not handle the first block because it is erased only from keyboard 
                // and therefor is not erased from here
                return;
            }

            if (blockId == 2)
            {
                var val = ActivationCodeP1 ?? string.Empty;
                if (val.Length > 1)
                {
                    val = val.Remove(val.Length - 1);
                }

                ActivationCodeP1 = val;
                FireActiveBlockChanged(1, val.Length);
                return;
            }

            if (blockId == 3)
            {
                var val = ActivationCodeP2 ?? string.Empty;
                if (val.Length > 1)
                {
                    val = val.Remove(val.Length - 1);
                }

                ActivationCodeP2 = val;
                FireActiveBlockChanged(2, val.Length);
                return;
            }

            if (blockId == 4)
            {
                var val = ActivationCodeP3 ?? string.Empty;
                if (val.Length > 1)
                {
                    val = val.Remove(val.Length - 1);
                }

                ActivationCodeP3 = val;
                FireActiveBlockChanged(3, val.Length);
                return;
            }
        }

        /// <summary>
        /// Strips dashes, then either keeps the whole value (four characters or fewer) or keeps the
        /// first four and hands the rest to ActivationCodeP2, which cascades the same way. Example:
        /// pasting "ABCD-EFGH-IJKL-MNOP" becomes 16 characters. This block keeps "ABCD", P2 gets
        /// "EFGHIJKLMNOP" and keeps "EFGH", P3 keeps "IJKL" and P4 receives "MNOP".
        /// </summary>
        public string ActivationCodeP1
        {
            get
            {
                return _activationCodeP1;
            }
            set
            {
                // Dashes are removed before the length test, so a dashed paste is measured by its
                // real characters.
                value = value == null ? value : value.Replace("-", string.Empty);

                if (value != null && value.Length > 4)
                {
                    _activationCodeP1 = value.Substring(0, 4);
                    var newVal = value.Remove(0, 4);
                    OnPropertyChanged("ActivationCodeP1");
                    ActivationCodeP2 = newVal;
                    // Focus moves to block 2 only when the overflow fits there. A longer overflow
                    // has already been pushed further, and a later block has fired its own focus
                    // change, so the last block filled keeps the focus.
                    if(newVal.Length <= 4)
                    {
                        FireActiveBlockChanged(2, newVal.Length);
                    }
                }
                else
                {
                    _activationCodeP1 = value;
                    OnPropertyChanged("ActivationCodeP1");
                    // Filling this block to exactly four characters moves focus to the start of
                    // block 2.
                    if (value.Length == 4)
                    {
                        FireActiveBlockChanged(2, 0);
                    }
                }
                SetActivationButton();
            }
        }

        public string ActivationCodeP2
        {
            get
            {
                return _activationCodeP2;
            }
            set
            {
                value = value == null ? value : value.Replace("-", string.Empty);

                // Same split as ActivationCodeP1, one block further on: overflow goes to
                // ActivationCodeP3.
                if (value != null && value.Length > 4)
                {
                    _activationCodeP2 = value.Substring(0, 4);
                    var newVal = value.Remove(0, 4);
                    OnPropertyChanged("ActivationCodeP2");
                    ActivationCodeP3 = newVal;
                    if (newVal.Length <= 4)
                    {
                        FireActiveBlockChanged(3, newVal.Length);
                    }
                }
                else
                {
                    _activationCodeP2 = value;
                    OnPropertyChanged("ActivationCodeP2");
                    if (value.Length == 4)
                    {
                        FireActiveBlockChanged(3, 0);
                    }
                }
                SetActivationButton();
            }
        }

        public string ActivationCodeP3
        {
            get
            {
                return _activationCodeP3;
            }
            set
            {
                value = value == null ? value : value.Replace("-", string.Empty);

                // Same split again; overflow goes to the last block.
                if (value != null && value.Length > 4)
                {
                    _activationCodeP3 = value.Substring(0, 4);
                    var newVal = value.Remove(0, 4);
                    OnPropertyChanged("ActivationCodeP3");
                    ActivationCodeP4 = newVal;
                    if (newVal.Length <= 4)
                    {
                        FireActiveBlockChanged(4, newVal.Length);
                    }
                }
                else
                {
                    _activationCodeP3 = value;
                    OnPropertyChanged("ActivationCodeP3");
                    if (value.Length == 4)
                    {
                        FireActiveBlockChanged(4, 0);
                    }
                }
                SetActivationButton();
            }
        }

        /// <summary>
        /// The last block has nowhere to pass overflow, so characters beyond the fourth are
        /// dropped, e.g. "MNOPQ" keeps "MNOP". It always reports block 4 with the stored length, so
        /// the caret follows the text.
        /// </summary>
        public string ActivationCodeP4
        {
            get
            {
                return _activationCodeP4;
            }
            set
            {
                value = value == null ? value : value.Replace("-", string.Empty);

                if (value != null && value.Length > 4)
                {
                    value = value.Substring(0, 4);
                }
                _activationCodeP4 = value;
                OnPropertyChanged("ActivationCodeP4");
                FireActiveBlockChanged(4, value.Length);
                SetActivationButton();
            }
        }

        #region Commands

        /// <summary>
        /// Created once and cached, so the view binds to a single command instance.
        /// </summary>
        public ICommand ActivateBtnPressedCmd
        {
            get
            {
                if (_activateBtnPressedCmd == null)
                {
                    _activateBtnPressedCmd = new RelayCommand<object>(param => this.OnActivateButtonPressed());
                }
                return _activateBtnPressedCmd;
            }
        }

        /// <summary>
        /// Builds a new command on each read. The command opens UiStringValues.BuyFullUrl through
        /// BrowserHelper.
        /// </summary>
        public ICommand BuyFullCommand
        {
            get
            {
                return new RelayCommand<object>(param => BrowserHelper.NavigateTo(UiStringValues.BuyFullUrl));
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// The button is always enabled for the free option. Otherwise every block must hold
        /// exactly four characters, so a code split 4+4+4+3 keeps it disabled. It reads the backing
        /// fields, which already have dashes stripped and overflow split off.
        /// </summary>
        private void SetActivationButton()
        {
            if (IsFreeSelected)
            {
                IsActivationButtonEnable = true;
            }
            else
            {
                IsActivationButtonEnable = !string.IsNullOrEmpty(_activationCodeP1) && (_activationCodeP1.Length == 4) && !string.IsNullOrEmpty(_activationCodeP2) && (_activationCodeP2.Length == 4) && !string.IsNullOrEmpty(_activationCodeP3) && (_activationCodeP3.Length == 4) && !string.IsNullOrEmpty(_activationCodeP4) && (_activationCodeP4.Length == 4);
            }
        }

        /// <summary>
        /// Does nothing, not even showing the busy state, unless ButtonPressed has a subscriber.
        /// The busy state is set before the handler runs, so a handler that sets
        /// IsActivationComplited synchronously overrides it.
        /// </summary>
        void OnActivateButtonPressed()
        {
            if (ButtonPressed != null)
            {
                ActivationButtonContent = "Activating...";
                IsControlsEnabled = false;
                IsRollingIconVisible = !IsControlsEnabled;
                ButtonPressed();
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                var arg = new PropertyChangedEventArgs(property);
                PropertyChanged(this, arg);
            }
        }

        /// <summary>
        /// Raised when activation is requested; its outcome is shown by setting
        /// IsActivationComplited.
        /// </summary>
        public event Action ButtonPressed;
        /// <summary>
        /// Arguments are the 1-based block to focus and the text length there, usable as the caret
        /// position.
        /// </summary>
        public event Action<int, int> ActiveBlockChanged;
        void FireActiveBlockChanged(int blockIndex, int textLength)
        {
            if (ActiveBlockChanged != null)
            {
                ActiveBlockChanged(blockIndex, textLength);
            }
        }
        #endregion
    }
}
