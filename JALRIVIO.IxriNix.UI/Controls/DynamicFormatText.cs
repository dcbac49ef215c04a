using System.Windows.Controls;

namespace JALRIVIO.IxriNix.UI.Controls
{
    /// <summary>
    /// The general message's title and text: shows the text it is given.
    /// </summary>
    public class DynamicFormatText : TextBlock
    {
    }
}
