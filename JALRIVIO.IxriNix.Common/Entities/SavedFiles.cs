/*
 * Chooses which per-user data file FilesInfo.GetFilePath resolves; None maps to an empty path.
 */
namespace JALRIVIO.IxriNix.Common.Entities
{
    public enum SavedFiles
    {
        None, State, Activation, ActivationKey
    }
}
