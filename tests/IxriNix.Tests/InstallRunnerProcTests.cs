/*
 * Runs InstallRunnerProc.exe under mono against a scratch install folder and checks three effects:
 * the running program exits, msiexec receives the update package, and the new executable is
 * started. The running program is a copy of /bin/sleep named IxriNix. The new executable is a
 * shell script that writes a marker file. msiexec is resolved from the stubs folder, which is put
 * first on PATH, and MSIEXEC_STUB_LOG names the file where its arguments are read back.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace JALRIVIO.IxriNix.Tests
{
    public class InstallRunnerProcTests
    {
        [Fact]
        public void EndsIxriNixInstallsTheMsiAndRelaunchesIt()
        {
            string scratch = TestFolders.NewScratch();
            string installDir = Path.Combine(scratch, "install");
            Directory.CreateDirectory(installDir);
            string relaunched = Path.Combine(scratch, "relaunched");
            string newExe = Path.Combine(installDir, "IxriNix.exe");
            // When started, the script writes "started" into the relaunched file, and the final
            // assertion reads that file back.
            File.WriteAllText(newExe, "#!/bin/sh\necho started > \"" + relaunched + "\"\n");
            TestFolders.MakeExecutable(newExe);

            string oldExe = Path.Combine(scratch, "IxriNix");
            // A copy of sleep gives a running process with the program's file name and keeps it
            // alive for 120 seconds, far longer than the test should take.
            File.Copy("/bin/sleep", oldExe);
            TestFolders.MakeExecutable(oldExe);
            Process running = Process.Start(new ProcessStartInfo(oldExe, "120") { UseShellExecute = false });

            // The space in the package name tests quoting: the path must reach msiexec as one
            // argument, which means one line in its log.
            string msi = Path.Combine(scratch, "IxriNix update.msi");
            string msiexecLog = Path.Combine(scratch, "msiexec.log");
            string runner = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstallRunnerProc.exe");
            var psi = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" \"{2}\"", runner, msi, installDir)) { UseShellExecute = false };
            // The stubs folder comes before the inherited PATH, so its msiexec is found before any
            // other.
            psi.EnvironmentVariables["PATH"] = TestFolders.Stubs + ":" + Environment.GetEnvironmentVariable("PATH");
            psi.EnvironmentVariables["MSIEXEC_STUB_LOG"] = msiexecLog;
            Process installer = Process.Start(psi);

            Assert.True(installer.WaitForExit(60000));
            // The old process is only checked after the installer has returned, and it gets ten
            // seconds to be gone.
            Assert.True(running.WaitForExit(10000));
            Assert.Equal(new[] { "/qb", "/i", msi }, File.ReadAllLines(msiexecLog));
            Assert.Equal("started", File.ReadAllText(relaunched).Trim());
        }
    }
}
