/*
 * Carries the outcome of one processing run as a space-saved total, an error title and message,
 * and a success flag, all set by the constructor and writable afterwards.
 */
namespace JALRIVIO.IxriNix.BL
{
    public class ProcessResult
    {
        public ProcessResult(ulong totalSpaceSaved, string errTitle, string errMessage, bool processSucceed)
        {
            TotalSpaceSavedInCurrentOparation = totalSpaceSaved;
            ErrorTitle = errTitle;
            ErrorMessage = errMessage;
            ProcessSucceed = processSucceed;
        }

        /// <summary>
        /// Unsigned, so this total can never be negative.
        /// </summary>
        public ulong TotalSpaceSavedInCurrentOparation { get; set; }
        public string ErrorTitle { get; set; }
        public string ErrorMessage{ get; set; }
        public bool ProcessSucceed { get; set; }
    }
}
