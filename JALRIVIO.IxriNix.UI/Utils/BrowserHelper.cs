/*
 * Opens the URL through the shell, which hands it to the default browser.
 */
using System.Diagnostics;

namespace JALRIVIO.IxriNix.UI.Utils
{
    public static class BrowserHelper
    {
        public static void NavigateTo(string url)
        {
            Process.Start(url);
        }
    }
}
