/*
 * User control laying out a logo, a title, a message and an ignore check box for warnings and
 * tips; the constructor only builds that layout.
 */
namespace JALRIVIO.IxriNix.UI.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// WarningControl
    /// </summary>
    public partial class WarningControl : System.Windows.Controls.UserControl
    {
        public WarningControl()
        {
            this.InitializeComponent();
        }
    }
}
