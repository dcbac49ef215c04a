/*
 * Clears the maximize-box bit in a WPF window's native style through the user32 GetWindowLong and
 * SetWindowLong calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace JALRIVIO.IxriNix.UI.Utils
{
    public static class WindowExtensions
    {
        /// <summary>
        /// Index that selects the window style in GetWindowLong and SetWindowLong.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Takes the maximize button off the window; needs the window's handle (OnSourceInitialized on).
        /// </summary>
        public static void HideMaximizeButtons(this Window window)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            // Reading the style, masking out one bit and writing it back keeps every other style
            // bit; the handle stays zero until the native window exists.
            SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_MAXIMIZEBOX);
        }
    }
}
