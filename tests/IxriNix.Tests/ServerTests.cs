/*
 * Tests activation and error reporting against the program set up by ProgramFixture, whose server
 * host is localhost on ServerPort. Each test either runs a ServerStandIn on that port for its
 * duration or runs none. Activate waits up to a minute for the callback and returns its result.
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
    /// <summary>
    /// The shared collection gives this class the same ProgramFixture as the other program tests,
    /// and xUnit does not run tests of one collection in parallel.
    /// </summary>
    [Collection("Program")]
    public class ServerTests
    {
        private readonly ProgramFixture _program;

        public ServerTests(ProgramFixture program)
        {
            _program = program;
        }

        private ActivationResult Activate(string code)
        {
            ActivationResult result = null;
            var answered = new ManualResetEvent(false);
            // The callback may arrive on another thread. The result is stored before the event is
            // set, so it can be read once WaitOne returns.
            _program.Activation.ProcessActivation(code, r => { result = r; answered.Set(); });
            Assert.True(answered.WaitOne(60000));
            return result;
        }

        [Fact]
        public void TheServerRefusesAWellFormedCodeAndTheProgramStaysUnactivated()
        {
            ActivationResult result;
            using (new ServerStandIn(_program.ServerPort, TestFolders.NewScratch()))
            {
                result = Activate("ABCDEFGHIJKLMNOP");
            }

            Assert.False(result.ProcessSucceed);
            Assert.Equal(ActivationMessages.InvalidActivationCodeTitle, result.ErrorTitle);
            Assert.Equal(ActivationMessages.InvalidActivationCode, result.ErrorMessage);
            Assert.False(_program.Activation.IsActivated);
            // A refused code must leave no activation file behind.
            Assert.False(File.Exists(FilesInfo.GetFilePath(SavedFiles.Activation)));
        }

        [Fact]
        public void WithNoServerTheActivationEndsInServerNotAvailable()
        {
            // Nothing listens on the fixture's port here, so the attempt ends with the
            // server-error title instead of the invalid-code one.
            ActivationResult result = Activate("ABCDEFGHIJKLMNOP");

            Assert.False(result.ProcessSucceed);
            Assert.Equal(ActivationMessages.ActivationServerErrorTitle, result.ErrorTitle);
            Assert.False(_program.Activation.IsActivated);
        }

        [Fact]
        public void CreateReportDeliversTheErrorAndTheLogToTheServer()
        {
            string reports = TestFolders.NewScratch();
            using (new ServerStandIn(_program.ServerPort, reports))
            {
                ReportProvider.CreateReport(new InvalidOperationException("the photo list broke"), "1.0.0.0", "last log line");
            }

            string report = File.ReadAllText(Directory.GetFiles(reports).Single());
            Assert.Contains("the photo list broke", report);
            Assert.Contains("last log line", report);
            Assert.Contains("<AppVersion>1.0.0.0</AppVersion>", report);
        }
    }
}
