/*
 * Contract for a component that processes a list of paths, can be stopped midway, and reports
 * found images, per-image results, progress and a final ProcessResult through events.
 */
using System;
using System.Collections.Generic;

namespace JALRIVIO.IxriNix.BL
{
    public interface IPhotoManager
    {
        bool IsProcessing { get; }
        bool IsPreflighting { get; }

        void ProcessPath(IList<string> paths);
        void StopProcessing();

        event Action ImageFound;
        event Action<double, long, byte[]> ImageProcessed;
        event Action<ProcessResult> ProcessingCompleted;
        event Action<double> ProcessingProgressChanged;
        event Action ProcessingStarted;
    }
}
