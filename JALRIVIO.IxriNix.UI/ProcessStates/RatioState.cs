/*
 * Ratio display state whose behaviour comes entirely from BaseRatioState; its single override just
 * calls the base.
 */
namespace JALRIVIO.IxriNix.UI.ProcessStates
{
    public class RatioState : BaseRatioState
    {
        protected override void SetReduseByDisplay()
        {
            base.SetReduseByDisplay();
        }
    }
}
