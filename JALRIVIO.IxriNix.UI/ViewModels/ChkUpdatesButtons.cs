namespace JALRIVIO.IxriNix.UI.ViewModels
{
    /// <summary>
    /// The buttons of the update window, as CheckUpdatesViewModel.ButtonPressed reports them.
    /// </summary>
    public enum ChkUpdatesButtons
    {
        Close,
        Cancel,
        InstallUpdates,
        Relaunch,
        UpdateLater
    }
}
