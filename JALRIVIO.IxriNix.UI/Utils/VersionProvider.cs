using System;

namespace JALRIVIO.IxriNix.UI.Utils
{
    public static class VersionProvider
    {
        /// <summary>
        /// The version of the licence text the program ships (eula.htm); raise it when that text changes.
        /// </summary>
        public static readonly Version CurrentEulaVersion = new Version(1, 0, 0, 0);

        public static Version CurrentVersion
        {
            get { return typeof(VersionProvider).Assembly.GetName().Version; }
        }
    }
}
