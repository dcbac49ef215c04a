/*
 * Code-behind for a user control whose markup holds only an empty named grid; construction just
 * loads that markup.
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
