/*
 * Holds operating system and app versions, memory and disk figures, and error and log text for a
 * report. Every value is stored as a string.
 */
namespace JALRIVIO.IxriNix.Common.Entities
{
    public class Report
    {
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
        public string TotalVisibleMemory { get; set; }
        public string TotalVirtualMemory { get; set; }
        public string TotalFreePhysicalMemory { get; set; }
        public string TotalFreeVirtualMemory { get; set; }
        public string FreeMemoryOnHD { get; set; }
        public string Error { get; set; }
        public string Log { get; set; }

    }
}
