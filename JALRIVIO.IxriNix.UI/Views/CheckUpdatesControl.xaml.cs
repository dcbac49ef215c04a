/*
 * Code-behind for the update-check window; it only loads the XAML layout of icon, message and the
 * OK, cancel, install, later and relaunch buttons.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JALRIVIO.IxriNix.Common;

namespace JALRIVIO.IxriNix.UI.Views
{
    /// <summary>
    /// Interaction logic for CheckUpdatesControl.xaml
    /// </summary>
    public partial class CheckUpdatesControl : Window
    {
        public CheckUpdatesControl()
        {
            InitializeComponent();
        }
    }
}
