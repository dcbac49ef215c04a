/*
 * Carries one activation outcome: a success flag plus an error title and message.
 */
namespace JALRIVIO.IxriNix.Common.Entities
{
    /// <summary>
    /// Holds and transfer the activation result details
    /// </summary>
    public class ActivationResult
    {
        /// <summary>
        /// With no parameterless constructor, callers must give all three values up front, though
        /// the setters stay public.
        /// </summary>
        public ActivationResult(string errTitle, string errMessage, bool processSucceed)
        {
            ErrorTitle = errTitle;
            ErrorMessage = errMessage;
            ProcessSucceed = processSucceed;
        }
        public string ErrorTitle { get; set; }

        public string ErrorMessage { get; set; }

        public bool ProcessSucceed { get; set; }


    }
}
