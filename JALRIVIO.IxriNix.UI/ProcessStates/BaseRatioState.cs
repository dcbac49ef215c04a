/*
 * Ratio display state: shows how many times smaller the run's photos became (the run's original
 * bytes over its bytes now, 3.2 shows "3.20"), under the title REDUCED BY, with the STOP or CHOOSE
 * button of the run.
 */
using JALRIVIO.IxriNix.UI.Constants;

namespace JALRIVIO.IxriNix.UI.ProcessStates
{
    public abstract class BaseRatioState : BaseState
    {
        private string _title = UiStringValues.RatioInfoTitle;
        private double _reducedNum;
        private string _reducedByDisplay;

        protected BaseRatioState()
        {
            ButtonContent = UiStringValues.ButtonStopContent;
            IsEnableState = true;
            SetReduseByDisplay();
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }

        /// <summary>
        /// The run's original bytes over its bytes now; the share links send it as the multiplier.
        /// </summary>
        public double ReducedNum
        {
            get { return _reducedNum; }
            set { _reducedNum = value; OnPropertyChanged("ReducedNum"); }
        }

        public string ReducedByDisplay
        {
            get { return _reducedByDisplay; }
            set { _reducedByDisplay = value; OnPropertyChanged("ReducedByDisplay"); }
        }

        public void Reset()
        {
            ReducedNum = 0;
            SetReduseByDisplay();
        }

        public void UpdateButtonContent(bool isProcessCompleted)
        {
            ButtonContent = isProcessCompleted ? UiStringValues.ButtonChooseContent : UiStringValues.ButtonStopContent;
        }

        public void UpdateReducedBy(double ratio)
        {
            ReducedNum = ratio;
            SetReduseByDisplay();
        }

        /// <summary>
        /// Three digits, "0.00": up to 9.99 (999%).
        /// </summary>
        protected virtual void SetReduseByDisplay()
        {
            ReducedByDisplay = ReducedNum.ToString("0.00");
        }
    }
}
