/*
 * An image button whose clicks and hover highlight apply only where an alpha mask is not
 * transparent. Each left press and each mouse move is tested against the mask pixel under the
 * pointer. A transparent or unreadable pixel swallows the press and forces the Normal visual
 * state; otherwise the MouseOver state is set. The four image properties only supply pictures for
 * the control's style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace JALRIVIO.IxriNix.UI.Controls
{
  public class GeneralImageButton : Button
  {
    public static readonly DependencyProperty NormalSourceProperty = DependencyProperty.Register("NormalSource", typeof(ImageSource), typeof(GeneralImageButton));
    public static readonly DependencyProperty PressedSourceProperty = DependencyProperty.Register("PressedSource", typeof(ImageSource), typeof(GeneralImageButton));
    public static readonly DependencyProperty MouseOverSourceProperty = DependencyProperty.Register("MouseOverSource", typeof(ImageSource), typeof(GeneralImageButton));
    public static readonly DependencyProperty DisabledSourceProperty = DependencyProperty.Register("DisabledSource", typeof(ImageSource), typeof(GeneralImageButton));
    /// <summary>
    /// The mask is read pixel for pixel in the control's own coordinates, so its pixel size should
    /// match the laid-out size. With no mask set, every test fails and the button never takes a
    /// left press.
    /// </summary>
    public static readonly DependencyProperty ImageMaskProperty = DependencyProperty.Register("ImageMask", typeof(BitmapSource), typeof(GeneralImageButton),
                                                                    new PropertyMetadata(null));
    static GeneralImageButton()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(GeneralImageButton), new FrameworkPropertyMetadata(typeof(GeneralImageButton)));
    }

    public ImageSource NormalSource { get { return (ImageSource)GetValue(NormalSourceProperty); } set { SetValue(NormalSourceProperty, value); } }
    public ImageSource PressedSource { get { return (ImageSource)GetValue(PressedSourceProperty); } set { SetValue(PressedSourceProperty, value); } }
    public ImageSource MouseOverSource { get { return (ImageSource)GetValue(MouseOverSourceProperty); } set { SetValue(MouseOverSourceProperty, value); } }
    public ImageSource DisabledSource { get { return (ImageSource)GetValue(DisabledSourceProperty); } set { SetValue(DisabledSourceProperty, value); } }



    public BitmapSource ImageMask
    {
      get { return (BitmapSource)GetValue(ImageMaskProperty); }
      set { SetValue(ImageMaskProperty, value); }
    }
    /// <summary>
    /// This runs in the tunnelling phase, before the button's own handling. Marking the event
    /// handled here stops the press, so points outside the mask raise no Click.
    /// </summary>
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      Point clickLocation = e.GetPosition(this);
      BitmapSource bitmapSource = ImageMask;
      if (!IsMouseOnImage(clickLocation, bitmapSource))
      {
        e.Handled = true;
      }
    }
  
    /// <summary>
    /// The visual state is set directly on every move, so the hover look follows the mask shape
    /// rather than the rectangular bounds.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e)
    {
      // The base button releases its pressed state when a held pointer leaves it.
      base.OnMouseMove(e);
      Point clickLocation = e.GetPosition(this);
      BitmapSource bitmapSource = ImageMask;
      if (!IsMouseOnImage(clickLocation, bitmapSource))
      {
        e.Handled = true;
        VisualStateManager.GoToState(this, "Normal", false);
        return;
      }
      else
      {
        VisualStateManager.GoToState(this, "MouseOver", false);
      }

    }
    
    /// <summary>
    /// Returns true only when byte 3 of the single copied pixel is non-zero, which is the alpha
    /// byte in 32-bit formats such as Bgra32. The pointer position is truncated, so a pointer at
    /// (10.7, 4.2) reads pixel (10, 4).
    /// </summary>
    private bool IsMouseOnImage(Point clickLocation, BitmapSource bitmap)
    {
      // Any exception, such as one from a null mask or from a point outside the bitmap, falls
      // through to the catch and yields false.
      try
      {
        if (clickLocation.X >= ActualWidth || clickLocation.Y >= ActualHeight)return false;
        Byte[] pixels = new byte[4];
        int stride = (bitmap.PixelWidth * bitmap.Format.BitsPerPixel + 7) / 8;
        bitmap.CopyPixels(new Int32Rect((int)clickLocation.X, (int)(clickLocation.Y), 1, 1), pixels, stride, 0);
        Byte alpha = pixels[3];
        return (alpha != 0);
      }
      catch
      {
        return false;
      }
  
    }
  }

 
}
