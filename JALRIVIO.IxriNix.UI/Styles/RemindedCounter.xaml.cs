/*
 * Code-behind for the user control that shows the trial's photos left today; construction just
 * loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace JALRIVIO.IxriNix.UI.Styles
{
    /// <summary>
    /// Interaction logic for RemindedCounter.xaml
    /// </summary>
    public partial class RemindedCounter : System.Windows.Controls.UserControl
    {
        public RemindedCounter()
        {
            InitializeComponent();
        }
    }
}
