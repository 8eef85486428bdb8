/*
 * Holds a thumbnail as a bindable object: its height, width, path, type and frame info, plus a
 * System.Drawing Bitmap and a WPF BitmapImage. Every setter returns early when the new value
 * equals the current one. Otherwise it stores the value and raises PropertyChanged with the
 * property's name, so bindings refresh only on a real change.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace CurioAPI.Data.Favorites
{
    public class Thumbnail : INotifyPropertyChanged
    {
        private int _height;

        private int _width;

        private string _path;

        private string _type;

        private Frames _frames;

        /// <summary>
        /// The two image forms are independent fields; setting one does not update the other.
        /// </summary>
        private Bitmap _bitmap;
        private BitmapImage _thumbnailImage;

        public int height
        {
            get => _height;
            set
            {
                if (_height == value)
                    return;
                _height = value;
                OnPropertyChanged(nameof(height));
            }
        }

        public int width
        {
            get => _width;
            set
            {
                if (_width == value)
                    return;
                _width = value;
                OnPropertyChanged(nameof(width));
            }
        }

        public string path
        {
            get => _path;
            set
            {
                if (string.Equals(_path, value))
                    return;
                _path = value;
                OnPropertyChanged(nameof(path));
            }
        }

        public string type
        {
            get => _type;
            set
            {
                if (string.Equals(_type, value))
                    return;
                _type = value;
                OnPropertyChanged(nameof(type));
            }
        }

        /// <summary>
        /// Frames does not override Equals, so a new Frames instance with the same count still
        /// counts as a change and raises the event.
        /// </summary>
        public Frames frames
        {
            get => _frames;
            set
            {
                if (Equals(_frames, value))
                    return;
                _frames = value;
                OnPropertyChanged(nameof(frames));
            }
        }

        public Bitmap bitmap
        {
            get => _bitmap;
            set
            {
                if (Equals(_bitmap, value))
                    return;
                _bitmap = value;
                OnPropertyChanged(nameof(bitmap));
            }
        }

        public BitmapImage thumbnailImage
        {
            get => _thumbnailImage;
            set
            {
                if (Equals(_thumbnailImage, value))
                    return;
                _thumbnailImage = value;
                OnPropertyChanged(nameof(thumbnailImage));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads PropertyChanged into a local first, so a handler removed concurrently cannot leave
        /// a null delegate between the check and the call.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler changed = PropertyChanged;
            changed?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
