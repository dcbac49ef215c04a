using System.Diagnostics;

namespace JALRIVIO.IxriNix.UI.Utils
{
    public static class ProcessHelper
    {
        /// <summary>
        /// False when another IxriNix process already runs.
        /// </summary>
        public static bool CanExecuteApplicationInstance()
        {
            Process current = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                if (process.Id != current.Id)
                {
                    return false;
                }
            }
            return true;
        }

        public static void KillCurrentProcess()
        {
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Starts the program again (the updated version, for a ClickOnce deployment) and ends this one.
        /// </summary>
        public static void RestartProcess()
        {
            System.Windows.Forms.Application.Restart();
            KillCurrentProcess();
        }
    }
}
