/*
 * Gathers the OS version, app version, error text and log into a Report, adds disk and memory
 * figures where it can, and posts the report as XML to the report service. The two steps fail
 * independently: missing figures are logged as a warning and the report is still sent, and a
 * failed send is only logged.
 */
using System;
using System.IO;
using System.Management;
using System.Net;
using System.Xml.Serialization;
using JALRIVIO.IxriNix.Common.Entities;

namespace JALRIVIO.IxriNix.Common.Utils
{
    /// <summary>
    /// Builds the crash report that the user agreed to send, and sends it to the IxriNix server.
    /// </summary>
    public static class ReportProvider
    {
        public static void CreateReport(object exception, string appVersion, string log)
        {
            // Convert.ToString gives the exception's ToString text, or an empty string for null.
            var report = new Report
            {
                OSVersion = Environment.OSVersion.ToString(),
                AppVersion = appVersion,
                Error = Convert.ToString(exception),
                Log = log
            };

            try
            {
                // Free bytes on the drive the program runs from.
                report.FreeMemoryOnHD = Convert.ToString(new DriveInfo(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory)).AvailableFreeSpace);
                // WMI gives these sizes in kilobytes; with more than one result row, the last
                // row's values are kept.
                using (var searcher = new ManagementObjectSearcher("Select TotalVisibleMemorySize, TotalVirtualMemorySize, FreePhysicalMemory, FreeVirtualMemory From Win32_OperatingSystem"))
                {
                    foreach (ManagementObject os in searcher.Get())
                    {
                        report.TotalVisibleMemory = Convert.ToString(os["TotalVisibleMemorySize"]);
                        report.TotalVirtualMemory = Convert.ToString(os["TotalVirtualMemorySize"]);
                        report.TotalFreePhysicalMemory = Convert.ToString(os["FreePhysicalMemory"]);
                        report.TotalFreeVirtualMemory = Convert.ToString(os["FreeVirtualMemory"]);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerService.Current.LogWarning(String.Format("Failed to read the machine's figures for the report: {0}", ex.Message));
            }

            try
            {
                // The HTTPS address is built by ServerInfo from the scheme and the path.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ServerInfo.getIxriNixUrl("https", "/app_services/winapp/report"));
                request.Method = "POST";
                request.ContentType = "text/xml";
                using (Stream body = request.GetRequestStream())
                {
                    // Report is serialized straight into the request body.
                    new XmlSerializer(typeof(Report)).Serialize(body, report);
                }
                // Waits for the reply; an error status comes back as a WebException and is logged
                // below.
                request.GetResponse().Close();
            }
            catch (Exception ex)
            {
                LoggerService.Current.LogError(String.Format("Failed to send the report: {0}", ex));
            }
        }
    }
}
