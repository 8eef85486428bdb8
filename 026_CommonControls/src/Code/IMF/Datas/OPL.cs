/*
 * Holds an OPL entry's ID, annotation and the id of the composition playlist it refers to, and
 * raises PropertyChanged only when one of them changes.
 */
#region

using System;
using System.ComponentModel;

#endregion

namespace CommonControls.Code.IMF.Datas
{
    public class OPL:INotifyPropertyChanged
    {
        private string _ID;

        public string ID
        {
            get => _ID;
            set
            {
                // string.Equals is ordinal and case-sensitive, so a change only in case still
                // notifies.
                if (string.Equals(_ID, value))
                    return;

                _ID = value;
                OnPropertyChanged(nameof(ID));
            }
        }

        private string _Annotation;

        public string Annotation
        {
            get => _Annotation;
            set
            {
                if (string.Equals(_Annotation, value))
                    return;

                _Annotation = value;
                OnPropertyChanged(nameof(Annotation));
            }
        }

        private string _CompositionPlaylistId;

        public string CompositionPlaylistId
        {
            get => _CompositionPlaylistId;
            set
            {
                if (string.Equals(_CompositionPlaylistId, value))
                    return;

                _CompositionPlaylistId = value;
                OnPropertyChanged(nameof(CompositionPlaylistId));
            }
        }

        #region PropertyChanged

        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of binary serialization.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Reading the event into a local avoids a null call if the last subscriber detaches
            // between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
