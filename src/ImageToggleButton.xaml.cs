/*
 * Button that shows one of two image sources according to a checked flag. Three dependency
 * properties back the public properties. Every refresh path calls one method, which copies the
 * source matching IsChecked into ButtonImage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Mecca
{
    public partial class ImageToggleButton : ButtonBase
    {
        public static readonly DependencyProperty CheckedImageSourceProperty =
            DependencyProperty.Register("CheckedImageSource", typeof(ImageSource), typeof(ImageToggleButton), null);

        public static readonly DependencyProperty UncheckedImageSourceProperty =
            DependencyProperty.Register("UncheckedImageSource", typeof(ImageSource), typeof(ImageToggleButton), null);

        /// <summary>
        /// Defaults to false; the change callback swaps the image, so setting IsChecked after load
        /// updates it at once.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(ImageToggleButton),
                new PropertyMetadata(false, (d, e) => ((ImageToggleButton)d).updateCheckState()));


        public ImageSource CheckedImageSource
        {
            get { return (ImageSource)GetValue(CheckedImageSourceProperty); }
            set { SetValue(CheckedImageSourceProperty, value); }
        }

        public ImageSource UncheckedImageSource
        {
            get { return (ImageSource)GetValue(UncheckedImageSourceProperty); }
            set { SetValue(UncheckedImageSourceProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }


        /// <summary>
        /// The image is refreshed when the control loads, when the inner image loads and when
        /// IsChecked changes, so the shown image matches IsChecked at whichever point it is set.
        /// </summary>
        public ImageToggleButton()
        {
            InitializeComponent();

            Loaded += (sender, e) => updateCheckState();
        }

        /// <summary>
        /// The base call is left out, so a click does not flip IsChecked and does not run the base
        /// click handling.
        /// </summary>
        protected override void OnClick()
        {
        }

        /// <summary>
        /// Changing either image source alone does not call this, so a new source shows only at the
        /// next load or IsChecked change.
        /// </summary>
        private void updateCheckState()
        {
            if (IsChecked)
                ButtonImage.Source = CheckedImageSource;
            else
                ButtonImage.Source = UncheckedImageSource;
        }

        private void onImageLoaded(object sender, RoutedEventArgs e)
        {
            updateCheckState();
        }
    }
}
