/*
 * A templated control for one picture in the stack: the static constructor makes WPF take its look
 * from a theme style keyed on this type, Image carries the bitmap for that template, and the two
 * storyboards are plain properties that ImagePresentor builds, targets at this frame and starts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace JALRIVIO.IxriNix.UI.Controls.Previewer
{
    public class PictureFrame : Control 
    {
        static PictureFrame()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PictureFrame), new FrameworkPropertyMetadata(typeof(PictureFrame)));
        }

        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image",
                                                                                              typeof (BitmapSource),
                                                                                              typeof (PictureFrame),
                                                                                              new PropertyMetadata(null));

        public BitmapSource Image
        {
            get { return (BitmapSource) GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public Storyboard FadeoutAnimation { get; set; }

        public Storyboard SlideAnimation { get; set; }
    }
}
