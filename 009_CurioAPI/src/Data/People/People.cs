/*
 * Holds one person record whose every property raises PropertyChanged when its value really
 * changes, so listeners such as WPF bindings can refresh. Each setter compares the new value with
 * its backing field, returns at once if they are equal, and otherwise stores it and calls
 * OnPropertyChanged, which fills in the property name. Besides ids, name, a known flag, face image
 * paths and sizes, face count and timestamps, it can hold a System.Drawing Bitmap and a WPF
 * BitmapImage.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;

namespace CurioAPI.Data.People
{
    public class People : INotifyPropertyChanged
    {
        private string person_id_;

        public string person_id
        {
            get { return person_id_; }
            set
            {
                // string.Equals treats two nulls as equal and compares text ordinally, so setting
                // "Ann" over "Ann" or null over null raises nothing, while "Ann" to "ann" raises
                // one event.
                if (string.Equals(person_id_, value))
                {
                    return;
                }
                person_id_ = value;
                // CallerMemberName makes the name passed here "person_id", the property's own
                // name, so no string literal can drift from it.
                OnPropertyChanged();
            }
        }

        private string name_;

        public string name
        {
            get { return name_; }
            set
            {
                if (string.Equals(name_, value))
                {
                    return;
                }

                name_ = value;
                OnPropertyChanged();
            }
        }

        private bool is_known_;

        public bool is_known
        {
            get { return is_known_; }
            set
            {
                // Value comparison on bool: only a real flip between true and false raises an
                // event.
                if (is_known_ == value)
                {
                    return;
                }
                is_known_ = value;
                OnPropertyChanged();
            }
        }

        private string face_img_path_;

        public string face_img_path
        {
            get { return face_img_path_; }
            set
            {
                if (string.Equals(face_img_path_, value))
                {
                    return;
                }
                face_img_path_ = value;
                OnPropertyChanged();
            }
        }

        private int face_img_width_;

        public int face_img_width
        {
            get { return face_img_width_; }
            set
            {
                // Plain int comparison; setting 0 on a new instance raises nothing because the
                // field already defaults to 0.
                if (face_img_width_ == value)
                {
                    return;
                }
                face_img_width_ = value;
                OnPropertyChanged();
            }
        }

        private int face_img_height_;

        public int face_img_height
        {
            get { return face_img_height_; }
            set
            {
                if (face_img_height_ == value)
                {
                    return;
                }
                face_img_height_ = value;
                OnPropertyChanged();
            }
        }

        private string face_img_small_path_;

        public string face_img_small_path
        {
            get { return face_img_small_path_; }
            set
            {
                if (string.Equals(face_img_small_path_, value))
                {
                    return;
                }
                face_img_small_path_ = value;
                OnPropertyChanged();
            }
        }

        private int face_img_small_width_;

        public int face_img_small_width
        {
            get { return face_img_small_width_; }
            set
            {
                if (face_img_small_width_ == value)
                {
                    return;
                }
                face_img_small_width_ = value;
                OnPropertyChanged();
            }
        }

        private int face_img_small_height_;

        public int face_img_small_height
        {
            get { return face_img_small_height_; }
            set
            {
                if (face_img_small_height_ == value)
                {
                    return;
                }
                face_img_small_height_ = value;
                OnPropertyChanged();
            }
        }

        private int num_faces_;

        public int num_faces
        {
            get { return num_faces_; }
            set
            {
                if (num_faces_ == value)
                {
                    return;
                }
                num_faces_ = value;
                OnPropertyChanged();
            }
        }

        private string created_at_;

        public string created_at
        {
            get { return created_at_; }
            set
            {
                if (string.Equals(created_at_, value))
                {
                    return;
                }
                created_at_ = value;
                OnPropertyChanged();
            }
        }

        private string updated_at_;

        public string updated_at
        {
            get { return updated_at_; }
            set
            {
                if (string.Equals(updated_at_, value))
                {
                    return;
                }
                updated_at_ = value;
                OnPropertyChanged();
            }
        }

        private Bitmap bitmap_;

        public Bitmap bitmap
        {
            get { return bitmap_; }
            set
            {
                // Static object.Equals returns true for two nulls or the same instance and
                // otherwise calls the stored image's Equals; assigning the same Bitmap object
                // again raises nothing.
                if (Equals(bitmap_, value))
                {
                    return;
                }
                // Only the reference is swapped; the previous Bitmap is not disposed here.
                bitmap_ = value;
                OnPropertyChanged();
            }
        }

        private BitmapImage thumbnailImage_;

        public BitmapImage thumbnailImage
        {
            get { return thumbnailImage_; }
            set
            {
                // Same null-or-instance-then-Equals test as bitmap; thumbnailImage and bitmap are
                // independent, so setting one neither fills nor clears the other.
                if (Equals(thumbnailImage_, value))
                {
                    return;
                }
                thumbnailImage_ = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null while nobody subscribes; OnPropertyChanged checks for that before raising.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual, so a subclass can intercept notifications; a caller may also pass a name
        /// explicitly to announce a property other than itself.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot leave the field null at the moment of
            // invoking.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
