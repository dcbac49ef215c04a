/*
 * Counts the photos found before processing and shows the count as a seven-digit, zero-padded
 * string, with the titles FOUND and PHOTOS and a STOP button. IncrementPendingResult adds one and
 * republishes the text through the Pending setter. Reset sets the count back to zero.
 */
namespace JALRIVIO.IxriNix.UI.ProcessStates
{
    public class PreFlightState : BaseState
    {
        #region Fields
        private string _upperTitle, _lowerTitle;
        private long _pending;
        private string _pendingDisplay;
        #endregion Fields

        #region C`tors
        public PreFlightState()
        {
            _upperTitle = "FOUND";
            _lowerTitle = "PHOTOS";

            _pending = 0;
            _pendingDisplay = "0000000";
            ButtonContent = "STOP";

            IsEnableState = false;
        }
        #endregion C`tro

        #region Properties
        public string UpperTitle
        {
            get { return _upperTitle; }
            set { _upperTitle = value; OnPropertyChanged("UpperTitle"); }
        }

        public string LowerTitle
        {
            get { return _lowerTitle; }
            set { _lowerTitle = value; OnPropertyChanged("LowerTitle"); }
        }

        public string Pending
        {
            get { return _pendingDisplay; }
            set { _pendingDisplay = value; OnPropertyChanged("Pending"); }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Each call raises PropertyChanged for Pending; after 42 calls it shows "0000042".
        /// </summary>
        internal void IncrementPendingResult()
        {
            _pending++;
            SetPendingDisplay();
        }

        internal void Reset()
        {
            // After this, the next increment shows "0000001".
            _pending = 0;
            Pending = "0000000";
        }

        private void SetPendingDisplay()
        {
            // "0000000" pads to seven digits but never truncates, so 12,345,678 shows all eight
            // digits.
            Pending = _pending.ToString("0000000");
        }
        #endregion Methods
    }
}
