/*
 * Dialog window whose whole content is a WarningControl; the constructor only builds that XAML
 * layout, with no logic of its own.
 */
namespace JALRIVIO.IxriNix.UI.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// TipDialog
    /// </summary>
    public partial class TipDialog : Window
    {
        public TipDialog()
        {
            this.InitializeComponent();            
        }
    }
}
