/*
 * Provides unique scratch folders, finds the stubs folder by walking up from the test binaries,
 * and marks files executable with chmod.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace JALRIVIO.IxriNix.Tests
{
    /// <summary>
    /// Scratch folders for the tests, and the repository's stubs/ folder.
    /// </summary>
    internal static class TestFolders
    {
        public static string NewScratch()
        {
            // A GUID in "N" form, 32 hex digits with no dashes, gives each call its own folder
            // under the temp path. Nothing here deletes them.
            string path = Path.Combine(Path.GetTempPath(), "ixrinix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static string Stubs
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // If no ancestor holds a stubs folder, Parent becomes null past the root and the
                // next check throws a NullReferenceException.
                while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
                {
                    dir = dir.Parent;
                }
                return Path.Combine(dir.FullName, "stubs");
            }
        }

        public static void MakeExecutable(string path)
        {
            // Waiting for chmod means the file is executable by the time this returns.
            Process.Start(new ProcessStartInfo("chmod", "+x \"" + path + "\"") { UseShellExecute = false }).WaitForExit();
        }
    }
}
