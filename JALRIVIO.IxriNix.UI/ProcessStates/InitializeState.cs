/*
 * Idle display state shown before any run: zero space saved as "000" and ".000" with unit MB, a
 * CHOOSE button and IsEnableState false. Every setter raises PropertyChanged through the inherited
 * helper so bound text refreshes. In this class only the constructor assigns these values.
 */
namespace JALRIVIO.IxriNix.UI.ProcessStates
{
    public class InitializeState : BaseState
    {
        #region Fields

        private string _title;

        private int _savedSpacesIntegerPart;
        private string _savedSpacesIntegerPartDisplay;

        private int _savedSpacesFractionPart;
        private string _savedSpacesFractionPartDisplay;

        private string _valueUnit;
        #endregion Fields

        #region Properties
        public InitializeState()
            : base()
        {
            Title = "SPACE SAVED";
            ValueUnit = "MB";

            _savedSpacesIntegerPart = 0;
            _savedSpacesFractionPart = 0;

            // The custom format "000" pads to three digits, so zero shows as "000".
            SavedSpacesIntegerPartDisplay = _savedSpacesIntegerPart.ToString("000");
            SavedSpacesFractionPartDisplay = string.Format(".{0}", _savedSpacesFractionPart.ToString("000"));

            ButtonContent = "CHOOSE";
            IsEnableState = false;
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
    }
}
