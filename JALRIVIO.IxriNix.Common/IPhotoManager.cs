/*
 * Photo processing contract. ActivationManager uses it to enforce the free quota: PreflightStarted
 * resets its count, ImageFound is counted against the quota, a nonzero long in ImageProcessed uses
 * up quota, and StopProcessing halts a run that exceeds it.
 */
using System.Collections.Generic;
using JALRIVIO.IxriNix.Common.Entities;

namespace JALRIVIO.IxriNix.Common
{
    public interface IPhotoManager
    {
        void ProcessPath (IList<string> paths);
        void StopProcessing();

        bool IsProcessing { get; }
        bool IsPreflighting { get; }

        event System.Action PreflightStarted;
        event System.Action ImageFound;

        event System.Action ProcessingStarted;
        event System.Action<double, long, byte[]> ImageProcessed;
        event System.Action<double> ProcessingProgressChanged;
        event System.Action<ProcessResult> ProcessingCompleted;

        event System.Action<CancelationArgs> ProcessingStarting;
    }
}
