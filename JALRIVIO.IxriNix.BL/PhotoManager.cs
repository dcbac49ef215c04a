/*
 * Shrinks JPEG photos in place on a background thread. ProcessPath queues paths under _sync and
 * starts a worker only when no run is active; later calls just add to the queue, which the worker
 * drains both before and during processing. Run first expands queued paths into photo files, then
 * lets ProcessingStarting veto, then re-encodes each photo with ShrinkPhoto while totalling
 * original and current bytes. EndRun clears the busy flags under the same lock, so a path queued
 * near the end either joins the run or starts a new one. StopProcessing only sets a flag that the
 * loops check between steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using JALRIVIO.IxriNix.Common;
using JALRIVIO.IxriNix.Common.Entities;

namespace JALRIVIO.IxriNix.BL
{
    /// <summary>
    /// Finds the JPEG photos in the given files and folders, then re-encodes each one and overwrites
    /// it when the result is smaller. A run works on its own thread; paths handed over while it runs
    /// join it.
    /// </summary>
    public class PhotoManager : JALRIVIO.IxriNix.Common.IPhotoManager
    {
        /// <summary>
        /// Quality passed to the JPEG encoder; a photo keeps its original bytes when this
        /// re-encoding is not smaller.
        /// </summary>
        private const long JpegQuality = 80L;
        /// <summary>
        /// Looked up once from the installed GDI+ encoders; First throws, on first use of the
        /// class, when no JPEG encoder is installed.
        /// </summary>
        private static readonly ImageCodecInfo JpegCodec = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);

        /// <summary>
        /// Guards _pendingPaths together with the check-and-set of IsPreflighting and IsProcessing
        /// in ProcessPath and EndRun.
        /// </summary>
        private readonly object _sync = new object();
        private readonly Queue<string> _pendingPaths = new Queue<string>();
        /// <summary>
        /// Volatile so the worker sees a stop set from another thread; only ProcessPath clears it,
        /// and only when it starts a new run.
        /// </summary>
        private volatile bool _stopRequested;

        public bool IsProcessing { get; private set; }
        public bool IsPreflighting { get; private set; }

        public event Action PreflightStarted;
        public event Action ImageFound;
        public event Action ProcessingStarted;
        public event Action<double, long, byte[]> ImageProcessed;
        public event Action<double> ProcessingProgressChanged;
        public event Action<JALRIVIO.IxriNix.Common.ProcessResult> ProcessingCompleted;
        public event Action<CancelationArgs> ProcessingStarting;

        public void ProcessPath(IList<string> paths)
        {
            lock (_sync)
            {
                foreach (string path in paths)
                {
                    _pendingPaths.Enqueue(path);
                }

                // An active run picks up the queued paths itself, so no second worker is started.
                if (IsPreflighting || IsProcessing)
                {
                    return;
                }

                // Set inside the lock so a concurrent call sees the run as active before this one
                // releases it.
                IsPreflighting = true;
                _stopRequested = false;
            }

            // Captured on the calling thread so ProcessingStarted and ProcessingCompleted can be
            // posted back to it; when it is null they are raised on the worker.
            SynchronizationContext context = SynchronizationContext.Current;
            var worker = new Thread(() => Run(context));
            worker.Name = "Photo Processing Thread";
            // A background thread does not keep the process alive if it exits mid-run.
            worker.IsBackground = true;
            worker.Start();
        }

        public void StopProcessing()
        {
            _stopRequested = true;
        }

        private void Run(SynchronizationContext context)
        {
            var photos = new List<string>();
            ulong originalBytes = 0;
            ulong currentBytes = 0;
            int failures = 0;

            // Raised on the worker thread, as are ImageFound, ProcessingStarting, ImageProcessed
            // and ProcessingProgressChanged; only ProcessingStarted and ProcessingCompleted go
            // through RaiseOn.
            if (PreflightStarted != null)
            {
                PreflightStarted();
            }

            // Drains every queued path, including ones added meanwhile, before asking to start.
            while (FindPendingPhotos(photos))
            {
            }

            var args = new CancelationArgs();
            // Handlers can set args.Cancel to skip processing; with no photos or a stop already
            // requested they are not asked.
            if (photos.Count > 0 && !_stopRequested && ProcessingStarting != null)
            {
                ProcessingStarting(args);
            }

            bool ended = false;
            if (photos.Count > 0 && !_stopRequested && !args.Cancel)
            {
                // IsProcessing is set before IsPreflighting is cleared, so the two flags are never
                // both false while the run goes on.
                IsProcessing = true;
                IsPreflighting = false;
                RaiseOn(context, () => { if (ProcessingStarted != null) ProcessingStarted(); });

                // done counts handled photos, failures included; the loop ends on stop or once
                // EndRun agrees that nothing is queued.
                for (int done = 0; !_stopRequested && !ended; )
                {
                    // Paths queued during processing are expanded here, so photos can grow while
                    // the loop runs.
                    while (FindPendingPhotos(photos))
                    {
                    }

                    // Every known photo is handled: EndRun(false) refuses while paths are still
                    // queued, and the loop goes round again to expand them.
                    if (done == photos.Count)
                    {
                        ended = EndRun(false);
                        continue;
                    }

                    long saved = 0;
                    byte[] jpegBytes = null;
                    try
                    {
                        jpegBytes = ShrinkPhoto(photos[done], out saved);
                        // ShrinkPhoto returns the bytes now on disk plus the bytes saved, so their
                        // sum is the original size. Example: 1,000,000 bytes re-encoded to 600,000
                        // give saved 400,000, adding 1,000,000 here and 600,000 below.
                        originalBytes += (ulong)(jpegBytes.Length + saved);
                        currentBytes += (ulong)jpegBytes.Length;
                    }
                    catch (Exception ex)
                    {
                        // A failed photo adds nothing to the totals but still counts as done, so
                        // progress still reaches 100.
                        failures++;
                        LoggerService.Current.LogError(String.Format("Failed to shrink photo [{0}]: {1}", photos[done], ex));
                    }

                    done++;
                    if (ImageProcessed != null)
                    {
                        // All original bytes over all current bytes so far (1,000,000 over 600,000
                        // gives about 1.67), or 1.0 until a photo succeeds; jpegBytes is null for
                        // a failed photo.
                        ImageProcessed(currentBytes == 0 ? 1.0 : (double)originalBytes / currentBytes, saved, jpegBytes);
                    }
                    if (ProcessingProgressChanged != null)
                    {
                        // Percent of the photos known so far, so it can drop when new paths add
                        // photos mid-run.
                        ProcessingProgressChanged(100.0 * done / photos.Count);
                    }
                }
            }

            // Reached after a stop, a cancel or an empty preflight; the forced end clears the
            // queue, which drops any paths still waiting.
            if (!ended)
            {
                EndRun(true);
            }

            // Each photo's current size is at most its original, so the difference, the total
            // saved, cannot go below zero.
            var result = failures == 0
                ? new JALRIVIO.IxriNix.Common.ProcessResult(originalBytes - currentBytes, string.Empty, string.Empty, true)
                : new JALRIVIO.IxriNix.Common.ProcessResult(originalBytes - currentBytes, "Some photos were not reduced",
                    String.Format("{0} photo(s) could not be read or written and were left as they were", failures), false);
            RaiseOn(context, () => { if (ProcessingCompleted != null) ProcessingCompleted(result); });
        }

        /// <summary>
        /// Ends the run, unless paths handed over meanwhile are waiting and force is false: under the
        /// lock that ProcessPath takes, so no path handed over is lost.
        /// </summary>
        private bool EndRun(bool force)
        {
            lock (_sync)
            {
                if (!force && _pendingPaths.Count > 0)
                {
                    return false;
                }

                // With the flags cleared inside the lock, the next ProcessPath starts a new worker
                // instead of relying on this one.
                _pendingPaths.Clear();
                IsPreflighting = false;
                IsProcessing = false;
                return true;
            }
        }

        /// <summary>
        /// Takes one path handed over and adds the photos found in it, raising ImageFound for each.
        /// Returns false when no path was waiting.
        /// </summary>
        private bool FindPendingPhotos(List<string> photos)
        {
            string path;
            lock (_sync)
            {
                if (_pendingPaths.Count == 0)
                {
                    return false;
                }
                // Only the dequeue is locked, so the folder walk below never blocks ProcessPath.
                path = _pendingPaths.Dequeue();
            }

            try
            {
                // A folder is searched with all its subfolders; any other path is taken as a
                // single file and kept only if its extension is a JPEG one.
                IEnumerable<string> found = Directory.Exists(path)
                    ? Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories)
                    : new[] { path };

                foreach (string photo in found.Where(PhotoValidator.IsFileJpegType))
                {
                    // A stop ends this path's walk; the caller's loop still dequeues the remaining
                    // paths, each adding nothing.
                    if (_stopRequested)
                    {
                        break;
                    }

                    photos.Add(photo);
                    if (ImageFound != null)
                    {
                        ImageFound();
                    }
                }
            }
            catch (Exception ex)
            {
                // An unreadable folder is logged and skipped; photos found in it before the error
                // stay in the list, and true is still returned.
                LoggerService.Current.LogError(String.Format("Failed to search [{0}]: {1}", path, ex));
            }

            return true;
        }

        /// <summary>
        /// Re-encodes the photo as JPEG and overwrites it only when that is smaller.
        /// Returns the photo's bytes as now on disk.
        /// </summary>
        private static byte[] ShrinkPhoto(string path, out long saved)
        {
            // Decoding from an in-memory copy means the file is not held open when it is
            // overwritten below.
            byte[] original = File.ReadAllBytes(path);
            byte[] encoded;

            using (var source = new MemoryStream(original))
            using (var image = Image.FromStream(source))
            using (var result = new MemoryStream())
            using (var parameters = new EncoderParameters(1))
            {
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, JpegQuality);
                image.Save(result, JpegCodec, parameters);
                encoded = result.ToArray();
            }

            // Equal size counts as no gain, so the file is left untouched and saved is 0.
            if (encoded.Length >= original.Length)
            {
                saved = 0;
                return original;
            }

            File.WriteAllBytes(path, encoded);
            saved = original.Length - encoded.Length;
            return encoded;
        }

        /// <summary>
        /// Post queues the call on the captured context without waiting, so a handler can run after
        /// Run returns; without a context it runs at once on the worker.
        /// </summary>
        private static void RaiseOn(SynchronizationContext context, Action raise)
        {
            if (context != null)
            {
                context.Post(state => raise(), null);
            }
            else
            {
                raise();
            }
        }
    }
}
