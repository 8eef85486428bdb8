using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace CommonControls.Controls.MainPlayer
{
    /// <summary>
    /// The start-up picture shown while the player is being set up, with the version in its
    /// corner. The picture is drawn at twice the window size, so bkgBitmapSize is twice the size
    /// the window is given.
    /// </summary>
    public partial class Splash : Window
    {
        public Size bkgBitmapSize { get; private set; }

        public Splash(Uri bkgImageUri, Version version)
        {
            InitializeComponent();

            var bitmap = new BitmapImage(bkgImageUri);
            bkgBitmapSize = new Size(bitmap.PixelWidth, bitmap.PixelHeight);
            imgBackground.Source = bitmap;
            tbVersion.Text = version?.ToString();
        }
    }
}
