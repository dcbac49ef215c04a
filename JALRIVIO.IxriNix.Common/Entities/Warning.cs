/*
 * Kinds of warning. The later members are aliases that share the numeric value of earlier ones;
 * for example, Exit equals ClosingDuringProcessing, which is 2. Switch cases on an alias and its
 * target therefore collide, and ToString may return either name.
 */
namespace JALRIVIO.IxriNix.Common.Entities
{
    public enum Warning
    {
        None,
        ActivateFirstTime,
        ClosingDuringProcessing,
        OverwriteImages,
        ActivateFirstTimeFree,
        TipForUpgrade,
        TipForReload,

        // The same warnings under the names their callers use.
        WarningForOverwriteOriginals = OverwriteImages,
        GeneralOverwrite = OverwriteImages,
        WarningNotFinishedOptimizing = ClosingDuringProcessing,
        Exit = ClosingDuringProcessing,
        GeneralTip = TipForUpgrade,
        GeneralTrialTip = TipForReload
    }
}
