using System.Windows.Controls;

namespace JALRIVIO.IxriNix.UI.Controls.RollingCounter
{
    /// <summary>
    /// The main window's total-saved counter: shows the text it is given.
    /// </summary>
    public class RollingCounter : TextBlock
    {
    }
}
