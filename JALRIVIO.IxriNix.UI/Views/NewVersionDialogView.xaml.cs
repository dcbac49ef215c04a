/*
 * Code-behind for the new-version dialog; it only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using JALRIVIO.IxriNix.UI.ViewModels;
using JALRIVIO.IxriNix.UI.Models;

namespace JALRIVIO.IxriNix.UI.Views
{
    /// <summary>
    /// Interaction logic for NewVersionDialogView.xaml
    /// </summary>
    public partial class NewVersionDialogView : Window
    {
        public NewVersionDialogView()
        {
            InitializeComponent();
        }
    }
}
