/*
 * Sets the DisplayIcon value of this program's entry under the current user's Uninstall registry
 * key, so Add/Remove Programs shows the program file's icon. It acts only on the first run of a
 * ClickOnce network deployment and logs any failure as a warning.
 */
using System;
using System.Deployment.Application;
using System.Reflection;
using JALRIVIO.IxriNix.Common;
using Microsoft.Win32;

namespace JALRIVIO.IxriNix.UI.Utils
{
    public static class AddRemoveIconFixer
    {
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// On the first run of a ClickOnce network deployment, gives the program's Add/Remove
        /// Programs entry the program file's icon; otherwise does nothing.
        /// </summary>
        public static void SetAddRemoveProgramsIcon()
        {
            // IsNetworkDeployed is tested first because CurrentDeployment throws when the program
            // was not deployed by ClickOnce.
            if (!ApplicationDeployment.IsNetworkDeployed || !ApplicationDeployment.CurrentDeployment.IsFirstRun)
            {
                return;
            }

            try
            {
                string programFile = Assembly.GetExecutingAssembly().Location;
                string productName = Assembly.GetExecutingAssembly().GetName().Name;
                // Opened read-only to list the entries; each entry is then reopened writable.
                using (RegistryKey uninstall = Registry.CurrentUser.OpenSubKey(UninstallKey))
                {
                    foreach (string name in uninstall.GetSubKeyNames())
                    {
                        using (RegistryKey entry = uninstall.OpenSubKey(name, true))
                        {
                            // Matched by a DisplayName equal to the assembly name, case-sensitive;
                            // the first match is changed and the search ends.
                            if (productName.Equals(entry.GetValue("DisplayName") as string))
                            {
                                entry.SetValue("DisplayIcon", programFile);
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, a missing key included, leaves the icon as it was.
                LoggerService.Current.LogWarning(String.Format("Failed to set the Add/Remove Programs icon: {0}", ex.Message));
            }
        }
    }
}
