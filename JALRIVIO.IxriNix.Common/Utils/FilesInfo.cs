/*
 * Maps a SavedFiles value to a file in an "IxriNix" folder under the user's roaming application
 * data. State, Activation and ActivationKey each map to their own .dat file; ActivationManager
 * reads and writes the license and key files there.
 */
using System;
using System.IO;
using JALRIVIO.IxriNix.Common.Entities;

namespace JALRIVIO.IxriNix.Common.Utils
{
    public static class FilesInfo
    {
        public static string GetFilePath(JALRIVIO.IxriNix.Common.Entities.SavedFiles file)
        {
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string appFolder = Path.Combine(appDataPath, "IxriNix");
            string result = string.Empty;

            // Created on every call if absent, so callers can open the returned path for writing
            // without checking the folder.
            if (!Directory.Exists(appFolder))
            {
                Directory.CreateDirectory(appFolder);
            }

            switch (file)
            {
                case SavedFiles.State:
                    result = Path.Combine(appFolder, "state.dat");
                    break;
                case SavedFiles.Activation:
                    result = Path.Combine(appFolder, "license.dat");
                    break;
                case SavedFiles.ActivationKey:
                    result =  Path.Combine(appFolder, "ActivationKey.dat");
                    break;
            }

            // None, or any value not listed above, returns an empty string.
            return result;
        }
    }
}
