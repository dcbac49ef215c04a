/*
 * Shows the running total of space saved during processing and animates it toward each new total
 * instead of jumping. New totals arrive through UpdateCurrentSavedSpace and are queued onto the UI
 * dispatcher. There a per-frame step is computed, and a CompositionTarget.Rendering handler
 * advances the shown value one step per rendered frame. It stops when it reaches the target or the
 * photo manager stops processing. UpdateSavedSpace turns a byte count into integer part, fraction
 * and unit for the bound strings. Reset returns the display to zero MB and clears the baseline.
 */
using JALRIVIO.IxriNix.Common;
using JALRIVIO.IxriNix.UI.Controls.RollingCounter;
using JALRIVIO.IxriNix.UI.Utils;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace JALRIVIO.IxriNix.UI.ProcessStates
{
    public class ProcessingState : BaseState
    {
        #region Fields
        private string _title;

        private int _savedSpacesIntegerPart;
        private string _savedSpacesIntegerPartDisplay;

        private double _savedSpacesFractionPart;
        private string _savedSpacesFractionPartDisplay;

        private string _valueUnit;

        /// <summary>
        /// These three are written by the dispatched update and read by the per-frame handler, both
        /// on the UI thread.
        /// </summary>
        private double _totalDelta;
        private ulong _singleFrameDelta;
        private ulong _currentProgress;

        /// <summary>
        /// Guards the Rendering subscription so that only one handler is attached at a time.
        /// </summary>
        private bool _isAnimating;
        /// <summary>
        /// Number of frames a single update is spread over.
        /// </summary>
        private const int SavingCounterUpdateFramesCount = 500;

        /// <summary>
        /// Target byte count of the running animation, and the baseline the next update's delta is
        /// measured from.
        /// </summary>
        private ulong _currentSpaceSaved;

        private EventHandler _renderingHandler;

        private IPhotoManager _photoManager;
        #endregion Fields

        #region Properties
        public ProcessingState(IPhotoManager photoManager)
            : base()
        {
            _title = "SPACE SAVED";
            ValueUnit = "MB";
            ButtonContent = "STOP";

            // Both parts are still zero here, so this shows "000" and ".000".
            SetSavedSpaceDisplay();
            
            IsEnableState = true;

            // The Rendering handler reads IsProcessing from this manager on every frame.
            _photoManager = photoManager;

        }

        public string Title
        {
            get { return _title; }

            set { _title = value; OnPropertyChanged("Title"); }
        }

        public string SavedSpacesIntegerPartDisplay
        {
            get { return _savedSpacesIntegerPartDisplay; }

            set
            {
                _savedSpacesIntegerPartDisplay = value;
                OnPropertyChanged("SavedSpacesIntegerPartDisplay");
            }
        }

        public string SavedSpacesFractionPartDisplay
        {
            get { return _savedSpacesFractionPartDisplay; }

            set
            {
                _savedSpacesFractionPartDisplay = value;
                OnPropertyChanged("SavedSpacesFractionPartDisplay");
            }
        }

        public string ValueUnit
        {
            get { return _valueUnit; }
            set { _valueUnit = value; OnPropertyChanged("ValueUnit"); }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Queued with BeginInvoke rather than run inline, so a caller on a worker thread returns
        /// at once and the fields shared with the Rendering handler are updated on the UI thread.
        /// </summary>
        internal void UpdateCurrentSavedSpace(ulong currentSpaceSavedUpdate)
        {
            //Dispatch to the displayer UI thread - the SavedSpaceCounter is UI element created in UI thread 
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Checking if the updateCurrentSpaceSaved is a updated value and not just the init 0 value.
                if (currentSpaceSavedUpdate == 0)
                    return;

                // Setting the increment values.
                _totalDelta = currentSpaceSavedUpdate - _currentSpaceSaved;
                LoggerService.Current.LogDebug(string.Format("_totalDelta = [{0}]", _totalDelta));

                // Truncating cast: a delta of 1,000,000 bytes gives 2,000 per frame, and 1,234
                // bytes gives 2 (2.468 cut down); at least 1, so a delta under 500 still advances.
                _singleFrameDelta = Math.Max(1UL, (ulong)(_totalDelta / SavingCounterUpdateFramesCount));
                LoggerService.Current.LogDebug(string.Format("_singleFrameDelta = [{0}]", _singleFrameDelta));

                // The next animation starts one step above the previous target, not from the value
                // last drawn.
                _currentProgress = _currentSpaceSaved + _singleFrameDelta;
                LoggerService.Current.LogDebug(string.Format("_currentProgress = [{0}]", _currentProgress));

                // Reset up the space saved update value,
                _currentSpaceSaved = currentSpaceSavedUpdate;
                LoggerService.Current.LogDebug(string.Format("_currentSpaceSaved = [{0}]", _currentSpaceSaved));
                // Start the animation
                if (!_isAnimating)
                {
                    _isAnimating = true;

                    // Runs once per rendered frame on the UI thread. An update that arrives while
                    // this handler is attached only changes the fields, and the handler picks them
                    // up on its next frame.
                    _renderingHandler = new EventHandler((sender, args) =>
                    {
                        // Advances up to the target while processing goes on. For
                        // example, a previous total of 0 and a target of 1,000,000 give steps of
                        // 2,000 over 500 frames, the last one drawing 1,000,000.
                        if (_currentProgress <= _currentSpaceSaved && _photoManager.IsProcessing)
                        {
                            UpdateSavedSpace(_currentProgress);
                            _currentProgress += _singleFrameDelta;
                        }
                        else
                        {
                            // Detaches itself through the stored field. Removing a freshly built
                            // lambda would not match this instance and would leave the handler
                            // subscribed.
                            System.Windows.Media.CompositionTarget.Rendering -= _renderingHandler;

                            // Snaps to the exact target when the last step overshot or processing
                            // stopped early, e.g. progress 1,002,000 against a target of
                            // 1,001,500.
                            if (_currentProgress != _currentSpaceSaved)
                                UpdateSavedSpace(_currentSpaceSaved);

                            // Cleared last, so the next update attaches a new handler.
                            _isAnimating = false;
                        }
                    });
                    System.Windows.Media.CompositionTarget.Rendering += _renderingHandler;
                }
            }));
        }



        /// <summary>
        /// Converts bytes into the integer part, fraction and unit returned by UnitConvertor, then
        /// refreshes both display strings and the unit.
        /// </summary>
        private void UpdateSavedSpace(ulong currentSpaceSaved)
        {
            int integer;
            double fraction;
            Units unitsType;

            UnitConvertor.ConvertBytesTo(currentSpaceSaved, 3, out integer, out fraction,
                                         out unitsType);

            _savedSpacesIntegerPart = integer;
            _savedSpacesFractionPart = fraction;
            SetSavedSpaceDisplay();

            // The unit text shown is the enum member's name.
            ValueUnit = Enum.GetName(typeof (Units), unitsType);
        }

        /// <summary>
        /// Clearing the baseline makes the next update animate from zero over the full total.
        /// </summary>
        internal void Reset()
        {
            _savedSpacesFractionPart = 0;
            _savedSpacesIntegerPart = 0;
            SetSavedSpaceDisplay();

            ValueUnit = "MB";

            _currentSpaceSaved = 0;
        }

        internal void UpdateButtonContent(bool isProcessCompleted)
        {
            ButtonContent = isProcessCompleted ? "CHOOSE" : "STOP";
        }

        private void SetSavedSpaceDisplay()
        {
            // "000" pads to three digits (7 becomes "007"), and ".000" gives three decimals (0.25
            // becomes ".250").
            SavedSpacesIntegerPartDisplay = _savedSpacesIntegerPart.ToString("000");
            SavedSpacesFractionPartDisplay = _savedSpacesFractionPart.ToString(".000");
        }
        #endregion Methods

    }
}
