/*
 * Drives a PhotoManager directly and waits on its ProcessingCompleted event, which arrives on
 * another thread. The constructor stores each result and signals an event. RunAndWait starts a
 * run, waits up to a minute and checks that both busy flags are clear. The tests cover shrinking
 * and keeping photos, cancelling at ProcessingStarting, stopping after one photo and an unreadable
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JALRIVIO.IxriNix.BL;
using JALRIVIO.IxriNix.Common;
using Xunit;

namespace JALRIVIO.IxriNix.Tests
{
    public class PhotoManagerTests
    {
        /// <summary>
        /// xUnit creates this class anew for each test, so every test gets its own manager, event
        /// and handlers.
        /// </summary>
        private readonly PhotoManager _manager = new PhotoManager();
        private readonly ManualResetEvent _completed = new ManualResetEvent(false);
        private JALRIVIO.IxriNix.Common.ProcessResult _result;

        public PhotoManagerTests()
        {
            // The result is stored before Set, so it can be read once WaitOne returns.
            _manager.ProcessingCompleted += result => { _result = result; _completed.Set(); };
        }

        private void RunAndWait(params string[] paths)
        {
            _manager.ProcessPath(paths);
            Assert.True(_completed.WaitOne(60000));
            // By the time completion is raised, neither the processing nor the preflight flag may
            // still be set.
            Assert.False(_manager.IsProcessing || _manager.IsPreflighting);
        }

        [Fact]
        public void ShrinksThePhotosOfAFolderThatGetSmallerAndKeepsTheOthers()
        {
            string folder = TestFolders.NewScratch();
            // The large photo sits in a subfolder to show that subfolders are searched. The small
            // one has an upper-case .JPEG extension. A found count of 2 shows that both are
            // counted and notes.txt is not.
            string large = Photos.Make(Path.Combine(folder, "sub"), "large.jpg", 100);
            string small = Photos.Make(folder, "small.JPEG", 5);
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a photo");
            long largeBefore = new FileInfo(large).Length;
            byte[] smallBefore = File.ReadAllBytes(small);
            int found = 0;
            var savings = new List<long>();
            var progress = new List<double>();
            _manager.ImageFound += () => found++;
            _manager.ImageProcessed += (ratio, saved, bytes) => savings.Add(saved);
            _manager.ProcessingProgressChanged += progress.Add;

            RunAndWait(folder);

            long largeSaved = largeBefore - new FileInfo(large).Length;
            Assert.True(largeSaved > 0);
            Assert.Equal(smallBefore, File.ReadAllBytes(small));
            Assert.Equal(2, found);
            // Savings are sorted because photo order is not asserted: the small photo reports 0
            // bytes and the large one reports its actual shrink.
            Assert.Equal(new long[] { 0, largeSaved }, savings.OrderBy(s => s));
            // With two photos, progress is reported as a percentage after each one: 50 after the
            // first and 100 after the second.
            Assert.Equal(new[] { 50.0, 100.0 }, progress);
            Assert.True(_result.ProcessSucceed);
            Assert.Equal((ulong)largeSaved, _result.TotalSpaceSavedInCurrentOparation);
        }

        [Fact]
        public void ACancelAtProcessingStartingTouchesNoPhoto()
        {
            string folder = TestFolders.NewScratch();
            string large = Photos.Make(folder, "large.jpg", 100);
            byte[] before = File.ReadAllBytes(large);
            bool started = false;
            // Setting Cancel in ProcessingStarting means ProcessingStarted never fires and the
            // file is untouched, yet completion is still raised with 0 saved.
            _manager.ProcessingStarting += args => args.Cancel = true;
            _manager.ProcessingStarted += () => started = true;

            RunAndWait(large);

            Assert.False(started);
            Assert.Equal(before, File.ReadAllBytes(large));
            Assert.Equal(0UL, _result.TotalSpaceSavedInCurrentOparation);
        }

        [Fact]
        public void StopProcessingEndsTheRunAfterTheCurrentPhoto()
        {
            string folder = TestFolders.NewScratch();
            for (int i = 0; i < 3; i++)
            {
                Photos.Make(folder, i + ".jpg", 100);
            }
            int processed = 0;
            // StopProcessing is called from the first ImageProcessed, so only one of the three
            // photos is processed and the run still counts as succeeded.
            _manager.ImageProcessed += (ratio, saved, bytes) => { processed++; _manager.StopProcessing(); };

            RunAndWait(folder);

            Assert.Equal(1, processed);
            Assert.True(_result.ProcessSucceed);
        }

        [Fact]
        public void AnUnreadablePhotoFailsTheRunWhileTheOthersAreShrunk()
        {
            string folder = TestFolders.NewScratch();
            string large = Photos.Make(folder, "large.jpg", 100);
            long before = new FileInfo(large).Length;
            string broken = Path.Combine(folder, "broken.jpg");
            // The broken file is text with a .jpg name. It must stay unchanged while the large
            // photo still shrinks, and the result must carry both an error title and a message.
            File.WriteAllText(broken, "not a jpeg");

            RunAndWait(folder);

            Assert.True(new FileInfo(large).Length < before);
            Assert.Equal("not a jpeg", File.ReadAllText(broken));
            Assert.False(_result.ProcessSucceed);
            Assert.False(string.IsNullOrEmpty(_result.ErrorTitle) || string.IsNullOrEmpty(_result.ErrorMessage));
        }
    }
}
