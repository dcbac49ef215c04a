/*
 * About window code-behind; it only loads the XAML, a version label and a text block for its
 * value.
 */
using System.Windows;
using System.Windows.Controls;

namespace JALRIVIO.IxriNix.UI.Views
{
    /// <summary>
    /// Interaction logic for AboutControl.xaml
    /// </summary>
    public partial class AboutControl : Window
    {
        public AboutControl()
        {
            InitializeComponent();
        }
    }
}
