/*
 * User control laying out a title and a message text; its code-behind only loads the XAML and
 * holds the grid's IsVisibleChanged handler, which does nothing.
 */
using System.Windows.Controls;
using System.Windows;

namespace JALRIVIO.IxriNix.UI.Views
{
    /// <summary>
    /// Interaction logic for GeneralMessageControl.xaml
    /// </summary>
    public partial class GeneralMessageControl : UserControl
    {
        #region C`tors

        public GeneralMessageControl()
        {
            InitializeComponent();
        }

      

        #endregion C`tors

        private void OnMainGridIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        

        
    }
}
