/*
 * Stand-in for one function of Windows' kernel32.dll, GetFileInformationByHandle, for Mono on
 * Linux. ApplicationStateManager reads the state file's index through it; here the handle is the
 * file descriptor that Mono's FileStream.Handle gives, and the index is the file's inode.
 * JALRIVIO.IxriNix.Common.dll.config routes kernel32.dll's GetFileInformationByHandle to this
 * library (Mono dllmap); nothing changes on Windows.
 */
#include <stdint.h>
#include <string.h>
#include <sys/stat.h>

typedef struct
{
    uint32_t LowDateTime;
    uint32_t HighDateTime;
} FILETIME;

typedef struct
{
    uint32_t FileAttributes;
    FILETIME CreationTime;
    FILETIME LastAccessTime;
    FILETIME LastWriteTime;
    uint32_t VolumeSerialNumber;
    uint32_t FileSizeHigh;
    uint32_t FileSizeLow;
    uint32_t NumberOfLinks;
    uint32_t FileIndexHigh;
    uint32_t FileIndexLow;
} BY_HANDLE_FILE_INFORMATION;

int32_t GetFileInformationByHandle(intptr_t handle, BY_HANDLE_FILE_INFORMATION *info)
{
    struct stat st;

    memset(info, 0, sizeof *info);
    if (fstat((int)handle, &st) != 0)
    {
        return 0;
    }

    info->VolumeSerialNumber = (uint32_t)st.st_dev;
    info->FileSizeHigh = (uint32_t)((uint64_t)st.st_size >> 32);
    info->FileSizeLow = (uint32_t)st.st_size;
    info->NumberOfLinks = (uint32_t)st.st_nlink;
    info->FileIndexHigh = (uint32_t)((uint64_t)st.st_ino >> 32);
    info->FileIndexLow = (uint32_t)st.st_ino;
    return 1;
}
