namespace IXVELIO.WPF.Controls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Image with support for SourceOnDisabled.
    /// </summary>
    public class ImageWithOnDisabled : Image {
        #region Public dependency properties

        /// <summary>
        /// Source used for original image
        /// </summary>
        public static readonly DependencyProperty SourceOriginalProperty =
            DependencyProperty.RegisterAttached("SourceOriginal", typeof(ImageSource), typeof(ImageWithOnDisabled),
                new PropertyMetadata(null, OnSourceOriginalPropertyChanged));

        /// <summary>
        /// Source used for disabled image
        /// </summary>
        public static readonly DependencyProperty SourceOnDisabledProperty =
            DependencyProperty.RegisterAttached("SourceOnDisabled", typeof(ImageSource), typeof(ImageWithOnDisabled),
                new PropertyMetadata(null, OnSourceOnDisabledPropertyChanged));

        #endregion

        #region Private static constructor and dependency properties

        /// <summary>
        /// Overriding the metadata gives this class its own IsEnabled change callback, so the shown
        /// source follows the enabled state.
        /// </summary>
        static ImageWithOnDisabled() {
            // override IsEnabled property, that we use the source as dependency on it
            IsEnabledProperty.OverrideMetadata(typeof(ImageWithOnDisabled), new FrameworkPropertyMetadata(true, OnIsEnabledPropertyChanged));
        }

        #endregion

        #region Public properties with getter/setter

        /// <summary>
        /// Source used for original image
        /// </summary>
        public ImageSource SourceOriginal {
            get => (ImageSource)GetValue(SourceOriginalProperty);
            set => SetValue(SourceOriginalProperty, value);
        }

        /// <summary>
        /// Source used for disabled image
        /// </summary>
        public ImageSource SourceOnDisabled {
            get => (ImageSource)GetValue(SourceOnDisabledProperty);
            set => SetValue(SourceOnDisabledProperty, value);
        }

        /// <summary>
        /// Source used for blending animation if original one is disabled
        /// </summary>
        private ImageSource SourceOnDisabledAutoGrey { get; set; }

        /// <summary>
        /// Internal used property for determining right source
        /// </summary>
        private ImageSource SourceOnDisabledInternal {
            get {
                // An explicit SourceOnDisabled always wins over the generated grey copy.
                return SourceOnDisabled == null ? SourceOnDisabledAutoGrey : SourceOnDisabled;
            }
        }

        /// <summary>
        /// configure, if the image should be greyed out, if set to enabled
        /// </summary>
        public bool UseAutoGreyOutOnDisabled { get; set; }

        #endregion

        #region Old C# sucks (GetXXX and SetXXXX)

        public static void SetSourceOriginal(ImageWithOnDisabled element, ImageSource value) {
            element.SetValue(SourceOriginalProperty, value);
        }
        public static ImageSource GetSourceOriginal(ImageWithOnDisabled element) {
            return (ImageSource)element.GetValue(SourceOriginalProperty);
        }
        private static void OnSourceOriginalPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ImageWithOnDisabled image = d as ImageWithOnDisabled;
            if (image == null) {
                return;
            }
            // The grey copy is rebuilt first because RefreshSource does nothing while no disabled
            // source exists.
            image.RefreshSourceOnDisabled(true);
            image.RefreshSource();
        }

        public static void SetSourceOnDisabled(ImageWithOnDisabled element, ImageSource value) {
            element.SetValue(SourceOnDisabledProperty, value);
        }
        public static ImageSource GetSourceOnDisabled(ImageWithOnDisabled element) {
            return (ImageSource)element.GetValue(SourceOnDisabledProperty);
        }
        private static void OnSourceOnDisabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // this is only the raw new image source
            // could be painted gray here, but this would be a lot of waste to generate a gray reference initially, if this is not used at all
        }

        #endregion

        #region Private methods

        /// <summary>
        /// switches the source when the enabled state changes.
        /// </summary>
        protected static void OnIsEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args) {
            // will be triggered on IsEnabled="true|false"
            ImageWithOnDisabled image = source as ImageWithOnDisabled;
            if (image == null) {
                return;
            }
            image.RefreshSource();
        }

        private void RefreshSource() {
            // With no original, or no disabled source at all, Source is left as it is.
            if (SourceOriginal == null || SourceOnDisabledInternal == null) {
                return;
            }

            // refresh source when enabled
            if (this.IsEnabled) {
                this.Source = SourceOriginal;
            } else {
                // refresh source when disabled
                this.RefreshSourceOnDisabled(false);
                this.Source = SourceOnDisabledInternal;
            }
        }

        /// <summary>
        /// When true, the grey copy is rebuilt even if one is cached. A null original clears the
        /// cache.
        /// </summary>
        private void RefreshSourceOnDisabled(bool generateWhenNotSet = false) {
            if (SourceOriginal == null) {
                this.SourceOnDisabledAutoGrey = null;
                return;
            }
            if (!generateWhenNotSet && SourceOnDisabledAutoGrey != null) {
                return;
            }
            BitmapSource srcBitmap = null;
            try {
                if (SourceOriginal is BitmapSource) {
                    srcBitmap = (BitmapSource)SourceOriginal;
                } else {
                    // this will work for different images
                    srcBitmap = new BitmapImage(new Uri(SourceOriginal.ToString()));
                }
                SourceOnDisabledAutoGrey = ConvertToDisabledGrayScale(srcBitmap);
            } catch (Exception) {
                // never mind
            }
        }

        /// <summary>
        /// Converts a given Bgra32 image to a faded gray-scale image.
        /// Other pixel formats are returned unchanged.
        /// </summary>
        /// <param name="bitmapSource">The image to convert.</param>
        private static BitmapSource ConvertToDisabledGrayScale(BitmapSource bitmapSource) {
            if (bitmapSource == null) {
                return null;
            }
            // For any other pixel format the disabled image looks the same as the enabled one.
            if (bitmapSource.Format != PixelFormats.Bgra32) {
                // currently not supported, fallback to original
                return bitmapSource;
            }
            try {
                var width = bitmapSource.PixelWidth;
                var height = bitmapSource.PixelHeight;
                // Bgra32 uses four bytes per pixel, so a row holds width * 4 bytes with no
                // padding.
                var stride = width * 4;
                var pixelsOriginal = new byte[height * stride];
                var pixels = new byte[pixelsOriginal.Length];
                bitmapSource.CopyPixels(pixelsOriginal, width * 4, 0);

                // Bytes are in B, G, R, A order, so index starts at the first alpha byte and steps
                // one pixel at a time.
                for (int index = 3; index < pixelsOriginal.Length; index = index + 4) {
                    // Example: B=30, G=60, R=90 gives a grey value of 60. An alpha of 200 becomes
                    // 60 (30% opacity).
                    int sum = pixelsOriginal[index - 3] + pixelsOriginal[index - 2] + pixelsOriginal[index - 1];
                    if (sum != 0) {
                        sum = sum / 3;
                    }
                    pixels[index] = (byte)((pixelsOriginal[index]) * 0.3);
                    pixels[index - 3] = (byte)sum;
                    pixels[index - 2] = (byte)sum;
                    pixels[index - 1] = (byte)sum;
                }

                // The result is always written at 96 DPI, whatever the source DPI was.
                return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixels, stride);
            } catch (Exception) {
                // in case of failure, the original source is used
            }
            return bitmapSource;
        }

        #endregion
    }
}
