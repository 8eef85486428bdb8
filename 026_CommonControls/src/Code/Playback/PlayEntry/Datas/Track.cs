/*
 * Models one playable item and the media it draws on. PlayEntry carries a description, a length,
 * separate video, audio and subtitle track collections and an opaque extra-data object, and raises
 * PropertyChanged whenever a setter stores a different value. Each Track is a collection of
 * TrackSegments, and each segment names a location with a start offset and duration. Tracks and
 * segments are plain holders that raise no events.
 */
namespace CommonControls.Code.Playback.PlayEntry.Datas {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Each setter compares the new value with the stored one first and returns early when they are
    /// equal, so PropertyChanged fires only on a real change.
    /// </summary>
    public class PlayEntry : INotifyPropertyChanged {
        private string _description;
        private TimeSpan _length;
        private IEnumerable<Track> _videos;
        private IEnumerable<Track> _audios;
        private IEnumerable<Track> _subtites;
        private object _extData;

        public string description {
            get => _description;
            set {
                // Ordinal comparison makes a change of letter case alone, such as "intro" to
                // "Intro", count as a change and raise the event.
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                OnPropertyChanged(nameof(description));
            }
        }

        public TimeSpan length {
            get => _length;
            set {
                if (EqualityComparer<TimeSpan>.Default.Equals(_length, value)) return;
                _length = value;
                OnPropertyChanged(nameof(length));
            }
        }

        public IEnumerable<Track> videos {
            get => _videos;
            set {
                // object.Equals falls back to the collections' own Equals, which for a list type
                // that does not override it means the same instance, so assigning a new list with
                // identical contents still raises the event.
                if (Equals(_videos, value)) return;
                _videos = value;
                OnPropertyChanged(nameof(videos));
            }
        }

        public IEnumerable<Track> audios {
            get => _audios;
            set {
                if (Equals(_audios, value)) return;
                _audios = value;
                OnPropertyChanged(nameof(audios));
            }
        }

        public IEnumerable<Track> subtites {
            get => _subtites;
            set {
                if (Equals(_subtites, value)) return;
                _subtites = value;
                OnPropertyChanged(nameof(subtites));
            }
        }

        public object extData {
            get => _extData;
            set {
                if (Equals(_extData, value)) return;
                _extData = value;
                OnPropertyChanged(nameof(extData));
            }
        }
        /// <summary>
        /// Keeps the event's backing delegate out of serialization, so subscribed handlers are not
        /// serialized with the entry.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) {
            // The null-conditional call makes raising the event with no subscribers a no-op;
            // derived classes may override this to add behaviour.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The offset and duration locate a span inside the resource at location; extData is opaque and
    /// not read here.
    /// </summary>
    public class TrackSegment {
        public string location { get; set; }
        public TimeSpan startOffset { get; set; }
        public TimeSpan duration { get; set; }
        public object extData { get; set; }
    }

    public class Track {
        public IEnumerable<TrackSegment> segments { get; set; }
        public object extData { get; set; }
    }
}
