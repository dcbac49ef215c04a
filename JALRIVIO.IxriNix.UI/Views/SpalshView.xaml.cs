/*
 * Splash window showing a version label and value; the constructor only builds its XAML-defined
 * layout and adds no behaviour.
 */
namespace JALRIVIO.IxriNix.UI.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// SpalshView
    /// </summary>
    public partial class SpalshView : Window
    {
        public SpalshView()
        {
            this.InitializeComponent();
        }

    }
}
