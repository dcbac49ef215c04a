namespace JALRIVIO.IxriNix.Common.Entities
{
    public enum Warning
    {
        None,
        ActivateFirstTime,
        ClosingDuringProcessing,
        OverwriteImages,
        ActivateFirstTimeFree
    }
}
