/*
 * Shows a stack of four tilted picture frames on a canvas: each newly assigned Image slides up
 * from the bottom edge to the centre on top of the stack, while the oldest visible frame fades
 * out. The frames live in a queue whose head is the oldest. On each image change the head is
 * reused as the newest frame, z-order is renumbered from the queue order, its slide storyboard is
 * retargeted to the current canvas size, and the new head starts fading. While a slide runs, new
 * images are ignored, and render passes are counted so completion can log them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using JALRIVIO.IxriNix.Common;

namespace JALRIVIO.IxriNix.UI.Controls.Previewer
{
    /// <summary>
    /// Presentor of images with nice slide-fade effects
    /// </summary>
    public class ImagePresentor : Canvas
    {
        /// <summary>
        /// Frames are built only at run time, so in the designer the canvas stays empty.
        /// </summary>
        public ImagePresentor()
        {
            // above property was added during "constructor" time so to avoid failure in design mode
            // (it fails because WPF assembly compiled against .NET 3.0 (so no Friendly attribute) running
            // against .NET 4 (when the property was changed to internal))
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // The override is on Timeline itself, so every timeline in the application without
                // its own setting asks for 60 frames per second.
                // Metadata can be overridden once per type, so only the first presentor sets it.
                if (!_isFrameRateSet)
                {
                    Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata
                                                                                                 {
                                                                                                     DefaultValue = 60
                                                                                                 });
                    _isFrameRateSet = true;
                }

                // Tilt in degrees; the frames alternate between tilted one way, upright and tilted
                // the other way.
                double degrees = 1.4103356127145212;

                // Enqueue order makes this frame the head, the first one reused for an image, and
                // its z-index 3 keeps it on top until then.
                _frames.Enqueue(BuildFrame(degrees, 3));
                _frames.Enqueue(BuildFrame(0, 2));
                _frames.Enqueue(BuildFrame(-degrees, 1));
                _frames.Enqueue(BuildFrame(degrees, 0));

                // All four frames are children from the start; later changes only swap images and
                // z-order, never add or remove frames.
                foreach (PictureFrame frame in _frames)
                {
                    Children.Add(frame);
                }
            }
        }

        /// <summary>
        /// Creates one frame with its own slide and fade storyboards; an angle of zero leaves it
        /// without a render transform, otherwise it rotates about its centre.
        /// </summary>
        private PictureFrame BuildFrame(double angle, int index)
        {
            var frame = new PictureFrame();

            if (angle != 0)
            {
                frame.RenderTransformOrigin = new Point(0.5, 0.5);
                frame.RenderTransform = new RotateTransform(angle);
            }

            frame.SlideAnimation = BuildSlideAnimation(frame);
            frame.FadeoutAnimation = BuildFadeoutAnimation(frame);

            // Full opacity is what HandleImageChange reads as "not yet faded" when deciding
            // whether to start the fade-out.
            frame.Opacity = 1.0;
            SetZIndex(frame, index);

            return frame;
        }

        /// <summary>
        /// Seconds for the vertical slide and for the fade-out.
        /// </summary>
        private const double AnimationDuration = 1;
        /// <summary>
        /// Render passes seen during the current slide, reset at its start and logged when it
        /// completes.
        /// </summary>
        private int _frameCounter = 0;
        private DateTime _renderingStarted;
        /// <summary>
        /// Set from the start of a slide until its storyboard completes; HandleImageChange ignores
        /// images meanwhile.
        /// </summary>
        private bool _isAnimating = false;
        private static bool _isFrameRateSet = false;
        
        /// <summary>
        /// Always holds exactly the four frames: head is the oldest image, tail the newest,
        /// matching the z-order after each change.
        /// </summary>
        private Queue<PictureFrame> _frames = new Queue<PictureFrame>(4);

        #region ImageSource

        /// <summary>
        /// Changes go through OnImageChangedCallback to HandleImageChange; assigning a value equal
        /// to the current one raises no callback and starts no slide.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image",
                                                                                              typeof (BitmapSource), typeof (ImagePresentor),
                                                                                              new PropertyMetadata(null,
                                                                                                                   new
                                                                                                                       PropertyChangedCallback
                                                                                                                       (
                                                                                                                       OnImageChangedCallback)));

        /// <summary>
        /// The new image source. Assigning a new image source the presentor starts animation logic
        /// in order to show the transition from the previous image to the new one 
        /// </summary>
        public BitmapSource Image
        {
            get { return (BitmapSource) GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        private static void OnImageChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = (ImagePresentor)d;
            that.HandleImageChange((BitmapSource)e.NewValue);
        }
        #endregion //ImageSource
        #region BlankImage

        /// <summary>
        /// Fills all four frames with the same placeholder at a fixed size and position,
        /// independent of the canvas size.
        /// </summary>
        public static readonly DependencyProperty BlankImageProperty = DependencyProperty.Register("BlankImage",
                                                                                                   typeof (BitmapSource
                                                                                                       ), typeof (ImagePresentor),
                                                                                                   new PropertyMetadata(null, new
                                                                                                                                  PropertyChangedCallback
                                                                                                                                  (
                                                                                                                                  OnBlankImageChangedCallback)));

        public BitmapSource BlankImage
        {
            get { return (BitmapSource) GetValue(BlankImageProperty); }
            set { SetValue(BlankImageProperty, value); }
        }

        private static void OnBlankImageChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = (ImagePresentor)d;
            var imageSource = (BitmapSource)e.NewValue;

            foreach (PictureFrame frame in that._frames)
            {
                frame.Image = imageSource;
                // A 600x400 frame at left 100, top 125 is centred on an 800x650 canvas, the same
                // spot a slide of that size ends at there.
                frame.Width = 600;
                frame.Height = 400;
                SetLeft(frame, 100);
                SetTop(frame, 125);
            }
        }

        #endregion //BlankImage

        /// <summary>
        /// Reuses the oldest frame for the new image. An image assigned while a slide runs, or a
        /// cleared image, is dropped, not queued.
        /// </summary>
        private void HandleImageChange(BitmapSource imageSource)
        {
            if (!_isAnimating && imageSource != null)
            {
                // Freezing makes the bitmap read-only so it can be used from any thread, including
                // rendering; a bitmap that can't be frozen is shown as it is.
                if (imageSource.CanFreeze)
                    imageSource.Freeze();

                // pop first frame
                PictureFrame frame = _frames.Dequeue();
                // its image is the newest image
                frame.Image = imageSource;
                // and it's animation values are re-calculated
                frame.Width = imageSource.Width;
                frame.Height = imageSource.Height;
                // and it is re-enqueued as last item 
                _frames.Enqueue(frame);
                // After the rotation the head gets z-index 0 and the reused frame at the tail gets
                // 3, so the newest image is drawn on top.
                int index = 0;
                foreach (PictureFrame ordered in _frames)
                {
                    SetZIndex(ordered, index);
                    index ++;
                }

                // Targets come from the current ActualWidth and ActualHeight, so the slide follows
                // the canvas size when the image arrives.
                UpdateSlideParameters(frame);

                // get the oldest frame
                var next = _frames.Peek();

                // A frame whose fade has finished holds opacity 0, so only a still-visible frame
                // starts fading.
                if (next.Opacity == 1)
                {
                    next.FadeoutAnimation.Begin();
                }

                // Counter, flag and timer are set and Rendering hooked before the storyboard
                // starts so they cover the whole slide; Completed unhooks it.
                _frameCounter = 0;
                _isAnimating = true;
                _renderingStarted = DateTime.Now;
                CompositionTarget.Rendering += OnRendering;
                frame.SlideAnimation.Begin();
            }
        }

        /// <summary>
        /// Retargets the frame's existing storyboard. Example: on an 800x650 canvas a 600x400 frame
        /// keeps left at 100 and moves its top from 650, just below view, to 125.
        /// </summary>
        private void UpdateSlideParameters(PictureFrame frame)
        {
            var slideAnimation = frame.SlideAnimation;

            double left = ActualWidth/2 - frame.Width/2;
            double bottom = ActualHeight;
            double leftTo = left;
            double topTo = ActualHeight/2 - frame.Height/2;

            // Children[0] and Children[1] rely on the order in which BuildSlideAnimation adds the
            // horizontal and vertical moves.
            var horzAnim = (DoubleAnimation) slideAnimation.Children[0];
            horzAnim.From = left;
            horzAnim.To = leftTo;
            // From equals To and the duration is zero, so the frame just jumps to its column; all
            // motion is vertical.
            horzAnim.Duration = new Duration(TimeSpan.FromSeconds(0));
            var vertAnim = (DoubleAnimation) slideAnimation.Children[1];
            vertAnim.From = bottom;
            vertAnim.To = topTo;
            vertAnim.Duration = new Duration(TimeSpan.FromSeconds(AnimationDuration));
        }

        /// <summary>
        /// Constructs the slide from the bottom animation of the picture
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        private Storyboard BuildSlideAnimation(PictureFrame frame)
        {
            // Left and Top values are filled in per image by UpdateSlideParameters; the instant
            // opacity jump to 1 undoes the fade held from the frame's previous use.
            var animation = new Storyboard();

            var horzMove = new DoubleAnimation();
            Storyboard.SetTarget(horzMove, frame);
            Storyboard.SetTargetProperty(horzMove, new PropertyPath(Canvas.LeftProperty));
            animation.Children.Add(horzMove);

            var vertMove = new DoubleAnimation();
            Storyboard.SetTarget(vertMove, frame);
            Storyboard.SetTargetProperty(vertMove, new PropertyPath(Canvas.TopProperty));
            animation.Children.Add(vertMove);

            var fadein = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(0)));
            Storyboard.SetTarget(fadein, frame);
            Storyboard.SetTargetProperty(fadein, new PropertyPath(OpacityProperty));
            animation.Children.Add(fadein);

            // Completes when the longest child, the vertical move, ends after AnimationDuration
            // seconds; only then is a new image accepted.
            animation.Completed += (source, args) =>
                                       {
                                           CompositionTarget.Rendering -= OnRendering;
                                           LoggerService.Current.LogDebug(
                                               string.Format(
                                                   "Rendered image using [{0}] frames, during [{1}] seconds",
                                                   _frameCounter, (DateTime.Now - _renderingStarted).TotalSeconds));
                                           _isAnimating = false;

                                       };
            return animation;
        }

        /// <summary>
        /// Called once per WPF render pass while subscribed.
        /// </summary>
        private void OnRendering(object sender, EventArgs args)
        {
            ++_frameCounter;
        }

        /// <summary>
        /// Fade out the frame from view
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        private Storyboard BuildFadeoutAnimation(PictureFrame frame)
        {
            // With the default fill behaviour the final 0 is held, keeping the frame hidden until
            // its slide storyboard sets opacity back to 1.
            var fadeoutAnim = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(AnimationDuration)));

            var fadeout = new Storyboard();
            fadeout.Children.Add(fadeoutAnim);
            Storyboard.SetTarget(fadeoutAnim, frame);
            Storyboard.SetTargetProperty(fadeoutAnim, new PropertyPath(OpacityProperty));
            return fadeout;
        }
    }
}
