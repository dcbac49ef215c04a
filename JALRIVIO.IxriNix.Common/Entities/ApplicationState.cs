/*
 * Keeps the saved application state in one static field and reads or writes it as a binary file at
 * the path FilesInfo gives for SavedFiles.State. Load has to run before CurrentState or
 * ApplyUserAcceptedEULA is used, since _state is null until then. The file holds, in order: the
 * total bytes saved, a count and then that many warning ids, the accepted licence version as a
 * string, the file index of the state file, the reminder count and the reset time in ticks. Load
 * compares the stored file index with the index of the file it opened and, when they differ,
 * starts the reminder fields over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using JALRIVIO.IxriNix.Common.Utils;
using System.Linq;

namespace JALRIVIO.IxriNix.Common.Entities
{
    public class ApplicationStateManager
    {
        private static ApplicationState _state;

        public enum FILE_INFORMATION_CLASS
        {
            FileDirectoryInformation = 1,     // 1
            FileFullDirectoryInformation,     // 2
            FileBothDirectoryInformation,     // 3
            FileBasicInformation,             // 4  wdm
            FileStandardInformation,          // 5  wdm
            FileInternalInformation           // 6
        }


        /// <summary>
        /// Laid out for GetFileInformationByHandle; only FileIndexHigh and FileIndexLow are read
        /// here, joined into one 64-bit index.
        /// </summary>
        public struct BY_HANDLE_FILE_INFORMATION
        {
            public uint FileAttributes;
            public FILETIME CreationTime;
            public FILETIME LastAccessTime;
            public FILETIME LastWriteTime;
            public uint VolumeSerialNumber;
            public uint FileSizeHigh;
            public uint FileSizeLow;
            public uint NumberOfLinks;
            public uint FileIndexHigh;
            public uint FileIndexLow;
        }

        /// <summary>
        /// Used by Load and Save to read the file index through the state file's own open handle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GetFileInformationByHandle(IntPtr hFile,
           out BY_HANDLE_FILE_INFORMATION lpFileInformation);


        public static ApplicationState CurrentState
        {
            get { return _state; }
        }
        /// <summary>
        /// Loads state from the file system. If there is an error, the default state will be created returned instead of the saved one.
        /// </summary>
        public static void Load()
        {
            var _statePath = FilesInfo.GetFilePath(SavedFiles.State);
            // A missing file gives the default state: no savings, no ignored warnings and licence
            // version 0.0.0.0.
            if (!File.Exists(_statePath))
            {
                _state = ApplicationState.Default;
                return;
            }
            using (var st = File.Open(_statePath, FileMode.Open))
            {
                // Taken before any read: Mono drops the stream's read buffer when its handle is exposed.
                IntPtr handle = st.Handle;
                BinaryReader sr = new BinaryReader(st);
                _state = new ApplicationState();
                try
                {
                    _state.TotalSpaceSaved = sr.ReadUInt64();
                    var warningsCount = sr.ReadInt32();
                    for (int i = 0; i < warningsCount; i++)
                    {
                        var warning = sr.ReadInt32();
                        _state.IgnoreWarnings.Add(warning);
                    }
                }
                catch
                {
                    // A short or damaged first part discards everything read so far.
                    _state = ApplicationState.Default;
                    return;
                }

                try
                {
                    _state.AcceptedEulaVersion = new Version(sr.ReadString());
                    BY_HANDLE_FILE_INFORMATION info = new BY_HANDLE_FILE_INFORMATION();
                    GetFileInformationByHandle(handle, out info);
                    // The high part goes into the upper 32 bits: high 1 and low 5 give
                    // 4,294,967,301.
                    ulong fileIndex = ((ulong)info.FileIndexHigh << 32) + info.FileIndexLow;
                    ulong prevStateFileIndex = sr.ReadUInt64();
                    // When the indexes differ, the reminder count and reset time are started over
                    // instead of read, and the remaining bytes are left unread.
                    if (fileIndex != prevStateFileIndex)
                    {
                        _state.RemindFreeCount = 0;
                        _state.LastTimeLimitReset = DateTime.Now;
                    }
                    else
                    {
                        _state.RemindFreeCount = sr.ReadInt32();
                        _state.LastTimeLimitReset = new DateTime(sr.ReadInt64());
                    }
                }
                catch
                {
                    _state.AcceptedEulaVersion = new Version("0.0.0.0");
                    _state.RemindFreeCount = 0;
                    _state.LastTimeLimitReset = DateTime.Now;
                }
            }
        }

        public static void ApplyUserAcceptedEULA(Version version)
        {
            if (_state.AcceptedEulaVersion.ToString() == "0.0.0.0")
            {
                _state.RemindFreeCount = 20;
            }

            _state.AcceptedEulaVersion = version;
        }

        /// <summary>
        /// Saves the state of the application into the file system.
        /// </summary>
        public static void Save()
        {
            try
            {
                var _statePath = FilesInfo.GetFilePath(SavedFiles.State);
                // FileMode.Create truncates any existing file, and every field is written again in
                // the order Load reads them.
                using (var st = File.Open(_statePath, FileMode.Create))
                {
                    BinaryWriter sw = new BinaryWriter(st);
                    sw.Write(_state.TotalSpaceSaved);
                    int wCount = _state.IgnoreWarnings.Count();
                    sw.Write(wCount);
                    for (int i = 0; i < wCount; i++)
                    {
                        sw.Write(_state.IgnoreWarnings[i]);
                    }

                    sw.Write(_state.AcceptedEulaVersion.ToString());
                    BY_HANDLE_FILE_INFORMATION info = new BY_HANDLE_FILE_INFORMATION();
                    // Index of the file just opened, stored so Load can compare it with the index
                    // of the file it opens later.
                    GetFileInformationByHandle(st.Handle, out info);
                    ulong fileIndex = ((ulong)info.FileIndexHigh << 32) + info.FileIndexLow;
                    sw.Write(fileIndex);
                    sw.Write(_state.RemindFreeCount);
                    // Stored as ticks, which Load reads back with new DateTime(ticks); the
                    // DateTimeKind is not stored.
                    sw.Write(_state.LastTimeLimitReset.Ticks);
                }
            }
            catch
            {
                //ignored
            }
        }
    }

    /// <summary>
    /// Holds int the application settings which needs to be saved between the sessions.
    /// </summary>
    public class ApplicationState
    {
        /// <summary>
        /// The list reference never changes; callers add ids through IgnoreWarnings, and Save
        /// writes them in list order.
        /// </summary>
        private readonly IList<int> _warnings = new List<int>();
        public ulong TotalSpaceSaved { get; set; }

        public IList<int> IgnoreWarnings
        {
            get { return _warnings; }
        }

        public Version AcceptedEulaVersion { get; set; }
        public int RemindFreeCount { get; set; }
        public DateTime LastTimeLimitReset { get; set; }

        public static ApplicationState Default
        {
            get
            {
                // Each call builds a new object, so changing one default leaves the next
                // untouched; the other fields keep 0 and DateTime.MinValue.
                return new ApplicationState { AcceptedEulaVersion = new Version("0.0.0.0") };
            }
        }

        public ApplicationState()
        {
        }
    }
}
