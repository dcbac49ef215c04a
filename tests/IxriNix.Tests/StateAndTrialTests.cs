/*
 * Tests saving and loading the application state and the trial's daily limit on the program built
 * by ProgramFixture. CurrentState and the ActivationManager are shared by every test in the
 * collection, so each test sets the values it checks and removes the handlers it adds. RunAndWait
 * runs one folder through the shared photo manager and waits up to a minute for completion.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JALRIVIO.IxriNix.Common;
using JALRIVIO.IxriNix.Common.Entities;
using JALRIVIO.IxriNix.Common.Utils;
using Xunit;

namespace JALRIVIO.IxriNix.Tests
{
    [Collection("Program")]
    public class StateAndTrialTests
    {
        private readonly ProgramFixture _program;

        public StateAndTrialTests(ProgramFixture program)
        {
            _program = program;
        }

        private void RunAndWait(string folder)
        {
            var completed = new ManualResetEvent(false);
            // The handler is removed after the wait so that later runs on the shared manager don't
            // set this test's event.
            Action<JALRIVIO.IxriNix.Common.ProcessResult> done = result => completed.Set();
            _program.Photos.ProcessingCompleted += done;
            _program.Photos.ProcessPath(new[] { folder });
            Assert.True(completed.WaitOne(60000));
            _program.Photos.ProcessingCompleted -= done;
        }

        [Fact]
        public void TheStateSurvivesSaveAndLoad()
        {
            // Every field set here is checked after a Save and Load. CurrentState is read again
            // after Load instead of reusing this reference.
            ApplicationState state = ApplicationStateManager.CurrentState;
            state.TotalSpaceSaved = 123456789;
            state.IgnoreWarnings.Clear();
            state.IgnoreWarnings.Add((int)Warning.OverwriteImages);
            state.AcceptedEulaVersion = new Version("1.2.3.4");
            state.RemindFreeCount = 7;
            state.LastTimeLimitReset = new DateTime(2026, 12, 18, 9, 30, 0);

            ApplicationStateManager.Save();
            ApplicationStateManager.Load();

            state = ApplicationStateManager.CurrentState;
            Assert.Equal(123456789UL, state.TotalSpaceSaved);
            Assert.Equal(new[] { (int)Warning.OverwriteImages }, state.IgnoreWarnings);
            Assert.Equal(new Version("1.2.3.4"), state.AcceptedEulaVersion);
            Assert.Equal(7, state.RemindFreeCount);
            Assert.Equal(new DateTime(2026, 12, 18, 9, 30, 0), state.LastTimeLimitReset);
        }

        [Fact]
        public void ATruncatedStateFileLoadsAsTheDefaultState()
        {
            ApplicationStateManager.CurrentState.TotalSpaceSaved = 5000;
            ApplicationStateManager.Save();
            string statePath = FilesInfo.GetFilePath(SavedFiles.State);
            // Keeping only the first four bytes cuts the file short. Load must then fall back to
            // defaults: 0 bytes saved and EULA version 0.0.0.0.
            File.WriteAllBytes(statePath, File.ReadAllBytes(statePath).Take(4).ToArray());

            ApplicationStateManager.Load();

            Assert.Equal(0UL, ApplicationStateManager.CurrentState.TotalSpaceSaved);
            Assert.Equal(new Version("0.0.0.0"), ApplicationStateManager.CurrentState.AcceptedEulaVersion);
        }

        [Fact]
        public void AStateFileReplacedByACopyComesBackWithNoFreePhotos()
        {
            ApplicationStateManager.CurrentState.AcceptedEulaVersion = new Version("1.0.0.0");
            ApplicationStateManager.CurrentState.RemindFreeCount = 9;
            ApplicationStateManager.Save();
            string statePath = FilesInfo.GetFilePath(SavedFiles.State);
            // Copy, delete and move leave the same bytes in a new file. After Load the test
            // expects the free count to drop to 0 while the accepted EULA version is kept.
            File.Copy(statePath, statePath + ".copy");
            File.Delete(statePath);
            File.Move(statePath + ".copy", statePath);

            ApplicationStateManager.Load();

            Assert.Equal(0, ApplicationStateManager.CurrentState.RemindFreeCount);
            Assert.Equal(new Version("1.0.0.0"), ApplicationStateManager.CurrentState.AcceptedEulaVersion);
        }

        [Fact]
        public void ARunOverTheDailyLimitStopsDuringItsPreflight()
        {
            string folder = TestFolders.NewScratch();
            // One photo more than the remaining daily count. Each is saved at quality 100, so each
            // would shrink if it were processed.
            int photoCount = _program.Activation.RemindedDailyLimit + 1;
            for (int i = 0; i < photoCount; i++)
            {
                Photos.Make(folder, i + ".jpg", 100);
            }
            // The snapshot covers every file, so the loop below shows that no photo was written
            // before the limit stopped the run.
            var before = Directory.GetFiles(folder).ToDictionary(f => f, File.ReadAllBytes);
            bool limitReached = false;
            Action reached = () => limitReached = true;
            // The handler is removed after the run so that the shared ActivationManager does not
            // keep it for later tests.
            _program.Activation.DailyLimitReached += reached;
            RunAndWait(folder);
            _program.Activation.DailyLimitReached -= reached;

            Assert.True(limitReached);
            foreach (var photo in before)
            {
                Assert.Equal(photo.Value, File.ReadAllBytes(photo.Key));
            }
        }

        [Fact]
        public void ARunUnderTheDailyLimitLowersTheFreeCountByThePhotosThatShrank()
        {
            string folder = TestFolders.NewScratch();
            Photos.Make(folder, "large.jpg", 100);
            Photos.Make(folder, "small.jpg", 5);
            int left = _program.Activation.RemindedDailyLimit;
            // Two free photos must be left for this test; other tests in the collection may
            // already have used some.
            Assert.True(left >= 2);
            int changedTo = -1;
            Action<int> changed = count => changedTo = count;
            _program.Activation.DailyLimitChanged += changed;
            RunAndWait(folder);
            _program.Activation.DailyLimitChanged -= changed;

            // Only the quality-100 photo shrinks, so the count drops by one (for example from 5 to
            // 4). The event reports the new count, and reloading shows it was saved.
            Assert.Equal(left - 1, _program.Activation.RemindedDailyLimit);
            Assert.Equal(left - 1, changedTo);
            ApplicationStateManager.Load();
            Assert.Equal(left - 1, ApplicationStateManager.CurrentState.RemindFreeCount);
        }
    }
}
