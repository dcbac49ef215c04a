/*
 * A check box that carries two pictures, one for the normal look and one for the pressed look,
 * which its default style keyed by this type can bind to. Checking and unchecking keep the
 * standard CheckBox behaviour.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace JALRIVIO.IxriNix.UI.Controls
{
  public class ImageCheckBox : CheckBox
  {
    /// <summary>
    /// Both images default to null, so the style must cope with an unset image.
    /// </summary>
    public static readonly DependencyProperty NormalSourceProperty = DependencyProperty.Register("NormalSource", typeof(ImageSource), typeof(ImageCheckBox));
    public static readonly DependencyProperty PressedSourceProperty = DependencyProperty.Register("PressedSource", typeof(ImageSource), typeof(ImageCheckBox));

    static ImageCheckBox()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageCheckBox), new FrameworkPropertyMetadata(typeof(ImageCheckBox)));
    }

    public ImageSource NormalSource { get { return (ImageSource)GetValue(NormalSourceProperty); } set { SetValue(NormalSourceProperty, value); } }
    public ImageSource PressedSource { get { return (ImageSource)GetValue(PressedSourceProperty); } set { SetValue(PressedSourceProperty, value); } }
  }
}
