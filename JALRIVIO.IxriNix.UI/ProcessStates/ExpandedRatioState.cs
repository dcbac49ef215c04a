/*
 * Ratio display state for ratios above 9.99 (over 999%): the wider figure, two whole digits or more
 * with one decimal (10.5 shows "10.5").
 */
namespace JALRIVIO.IxriNix.UI.ProcessStates
{
    public class ExpandedRatioState : BaseRatioState
    {
        protected override void SetReduseByDisplay()
        {
            ReducedByDisplay = ReducedNum.ToString("00.0");
        }
    }
}
