/*
 * Describes an item's thumbnail: its frames count, size, path and type. It also holds a
 * System.Drawing Bitmap and a WPF BitmapImage for the picture. Every setter raises PropertyChanged
 * only on a real change: ints by ==, strings ordinally, and Frames and both images through
 * object.Equals, which for these types compares references.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace CurioAPI.Data.Search
{
    /// <summary>
    /// Frames carries only a count and sends no change notice, so updating frames.count in place is
    /// invisible to Thumbnail listeners. Assign a new Frames to notify them.
    /// </summary>
    public class Frames
    {
        public int count { get; set; }
    }

    public class Thumbnail : INotifyPropertyChanged
    {
        private Frames _frames;
        private int _height;
        private string _path;
        private string _type;
        private int _width;
        private Bitmap _bitmap;
        private BitmapImage _thumbnailImage;

        public Frames frames {
            get { return _frames; }
            set {
                if (Equals(_frames, value))
                    return;
                _frames = value;
                OnPropertyChanged(nameof(frames));
            }
        }

        public int height {
            get { return _height; }
            set {
                if (_height == value)
                    return;
                _height = value;
                OnPropertyChanged(nameof(height));
            }
        }

        public string path {
            get { return _path; }
            set {
                if (string.Equals(_path, value, System.StringComparison.Ordinal))
                    return;
                _path = value;
                OnPropertyChanged(nameof(path));
            }
        }

        public string type {
            get { return _type; }
            set {
                if (string.Equals(_type, value, System.StringComparison.Ordinal))
                    return;
                _type = value;
                OnPropertyChanged(nameof(type));
            }
        }

        public int width {
            get { return _width; }
            set {
                if (_width == value)
                    return;
                _width = value;
                OnPropertyChanged(nameof(width));
            }
        }

        /// <summary>
        /// The setter only swaps references and never disposes the previous Bitmap, so releasing
        /// that Bitmap stays with the caller.
        /// </summary>
        public Bitmap bitmap {
            get { return _bitmap; }
            set {
                if (Equals(_bitmap, value))
                    return;
                _bitmap = value;
                OnPropertyChanged(nameof(bitmap));
            }
        }

        /// <summary>
        /// thumbnailImage is separate from bitmap: setting one never updates or notifies the other,
        /// so code that fills both must set each one.
        /// </summary>
        public BitmapImage thumbnailImage {
            get { return _thumbnailImage; }
            set {
                if (Equals(_thumbnailImage, value))
                    return;
                _thumbnailImage = value;
                OnPropertyChanged(nameof(thumbnailImage));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
