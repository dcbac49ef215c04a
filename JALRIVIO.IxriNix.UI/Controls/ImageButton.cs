/*
 * A plain image button that exposes four pictures for its style to show: normal, pressed, hover
 * and disabled. Unlike the masked variant, it reacts anywhere inside its rectangle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JALRIVIO.IxriNix.UI.Controls
{
  public class ImageButton : Button
  {
    /// <summary>
    /// These are registered without metadata, so each image defaults to null and a change triggers
    /// no callback of its own.
    /// </summary>
    public static readonly DependencyProperty NormalSourceProperty = DependencyProperty.Register("NormalSource", typeof(ImageSource), typeof(ImageButton));
    public static readonly DependencyProperty PressedSourceProperty = DependencyProperty.Register("PressedSource", typeof(ImageSource), typeof(ImageButton));
    public static readonly DependencyProperty MouseOverSourceProperty = DependencyProperty.Register("MouseOverSource", typeof(ImageSource), typeof(ImageButton));
    public static readonly DependencyProperty DisabledSourceProperty = DependencyProperty.Register("DisabledSource", typeof(ImageSource), typeof(ImageButton));

    /// <summary>
    /// Makes WPF look up the default style keyed by this type instead of the plain Button style,
    /// and that style is where the images get used.
    /// </summary>
    static ImageButton()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
    }

    public ImageSource NormalSource { get { return (ImageSource)GetValue(NormalSourceProperty); } set { SetValue(NormalSourceProperty, value); } }
    public ImageSource PressedSource { get { return (ImageSource)GetValue(PressedSourceProperty); } set { SetValue(PressedSourceProperty, value); } }
    public ImageSource MouseOverSource { get { return (ImageSource)GetValue(MouseOverSourceProperty); } set { SetValue(MouseOverSourceProperty, value); } }
    public ImageSource DisabledSource { get { return (ImageSource)GetValue(DisabledSourceProperty); } set { SetValue(DisabledSourceProperty, value); } }
  }
}
