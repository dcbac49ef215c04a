using System;
using JALRIVIO.IxriNix.BL;
using JALRIVIO.IxriNix.Common;
using JALRIVIO.IxriNix.Common.Entities;
using Xunit;

namespace JALRIVIO.IxriNix.Tests
{
    /// <summary>
    /// Starts the program's own parts as App.OnStartup joins them, once for the tests of this
    /// collection: application data in a scratch folder, state loaded, the real PhotoManager
    /// registered, then the trial's ActivationManager. Nothing is ever activated. The server's host
    /// is a port of this machine, where a test may start the server's stand-in.
    /// </summary>
    public class ProgramFixture
    {
        public ProgramFixture()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", TestFolders.NewScratch());
            ServerPort = ServerStandIn.FreePort();
            Environment.SetEnvironmentVariable("IXRINIX_HOSTNAME", "localhost:" + ServerPort);
            ApplicationStateManager.Load();
            DIC.Inject(typeof(JALRIVIO.IxriNix.Common.IPhotoManager), new PhotoManager());
            Activation = ActivationManager.Current;
        }

        public ActivationManager Activation { get; private set; }

        public int ServerPort { get; private set; }

        public JALRIVIO.IxriNix.Common.IPhotoManager Photos
        {
            get { return DIC.Resolve<JALRIVIO.IxriNix.Common.IPhotoManager>(); }
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
