/*
 * Builds service URLs from a protocol, a hostname and a path. The hostname comes from the
 * IXRINIX_HOSTNAME environment variable, or a built-in default when the variable is unset.
 * IsStaging always returns false.
 */
using System;

namespace JALRIVIO.IxriNix.Common.Utils
{
    public static class ServerInfo
    {
        public static String getHostIxriNixHostname()
        {
            return Environment.GetEnvironmentVariable("IXRINIX_HOSTNAME") ?? "www.imageservice.example";
        }

        public static String getIxriNixUrl(String protocol, String path)
        {
            var hostname = getHostIxriNixHostname();
            return String.Format("{0}://{1}{2}", protocol, hostname, path);
        }

        public static String getIxriNixUrl(String protocol, String path, String query)
        {
            var hostname = getHostIxriNixHostname();
            return String.Format("{0}://{1}{2}?{3}", protocol, hostname, path, query);
        }

        public static bool IsStaging
        {
            get
            {
                return false;
            }
        }
    }
}
