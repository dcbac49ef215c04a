/*
 * User-facing titles and messages for activation outcomes. ActivationManager puts them into the
 * ActivationResult objects it passes to callbacks.
 */
using System;

namespace JALRIVIO.IxriNix.Common
{
    public static class ActivationMessages
    {
        public const String Activating = "Activating...";
        /// <summary>
        /// Shown when no HTTP reply arrives or the server's error body cannot be read.
        /// </summary>
        public const String ActivationError = "Could not activate IxriNix because the activation server is not available, please make sure you are connected to the internet and try again";
        /// <summary>
        /// GetErrorResult appends the server's error_message to this text for error codes other
        /// than 1001 and 1002.
        /// </summary>
        public const String ActivatingErrorCode = "Could not activate IxriNix because of the following eror: ";
        public const String ActivatingErrorValidateCode = "IxriNix is unable to validate your activation code,please make sure your computer is connected to the internet and try again";
        public const String ActivationCodeBeenUsed = "The activation code you have entered has already been used to activate another copy of IxriNix";
        public const String InvalidActivationCode = "The activation code you have entered is not a valid IxriNix activation code, please make sure to enter it exactly as it was given to you";
        /// <summary>
        /// HandleRecieptResponse uses this for every failure: a non-OK status, a bad signature or
        /// mismatched receipt data.
        /// </summary>
        public const String InvalidReciept = "The reciept is invalid";
        public const String InvalidValidation = "The validation failed";
        public const String ActivatingTitle = "Activating...";
        public const String ActivationErrorTitle = "ActivationError";
        public const String ActivationServerErrorTitle = "Server Not Available";
        /// <summary>
        /// Title shared by every server-reported error code.
        /// </summary>
        public const String InvalidActivationCodeTitle = "Invalid Activation Code";
        public const String InvalidRecieptTitle = "Invalid Reciept";
        public const String InvalidValidationtTitle = "Invalid Validation";
    }
}
