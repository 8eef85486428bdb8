/*
 * Groups the video, audio and subtitle assets of one segment, along with its time and total time
 * information. It offers them all as one sequence of MediaAsset through allAssets. The constraints
 * tie all three item types to MediaAsset so the sequence can yield them under a common type. The
 * constructor creates every list, so the sequence can be read straight away.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CommonControls.Code.PackageReader.Datas
{
    public class Segment<T_Video, T_Audio, T_SubTitle> : BaseAsset, ISegment
         where T_Video : MediaAsset
         where T_Audio : MediaAsset
         where T_SubTitle : MediaAsset
    {
        private List<T_Video> _videos;
        public List<T_Video> videos
        {
            get
            {
                return this._videos;
            }
            set
            {
                if (object.Equals(this._videos, value))
                {
                    return;
                }
                this._videos = value;
                this.OnPropertyChanged("videos");
            }
        }
        private List<T_Audio> _audios;
        public List<T_Audio> audios
        {
            get
            {
                return this._audios;
            }
            set
            {
                if (object.Equals(this._audios, value))
                {
                    return;
                }
                this._audios = value;
                this.OnPropertyChanged("audios");
            }
        }

        /// <summary>
        /// The constructor overwrites this null initializer, so subtitles is an empty list after
        /// construction unless it is later set.
        /// </summary>
        private List<T_SubTitle> _subtitles = null;
        public List<T_SubTitle> subtitles
        {
            get
            {
                return this._subtitles;
            }
            set
            {
                if (object.Equals(this._subtitles, value))
                {
                    return;
                }
                this._subtitles = value;
                this.OnPropertyChanged("subtitles");
            }
        }


        private TimeInformation _TimeInfo;
        public TimeInformation TimeInfo
        {
            get
            {
                return this._TimeInfo;
            }
            set
            {
                if (object.Equals(this._TimeInfo, value))
                {
                    return;
                }
                this._TimeInfo = value;
                this.OnPropertyChanged("TimeInfo");
            }
        }
        private TotalTimeInformation _TotalTimeInfo;
        public TotalTimeInformation TotalTimeInfo
        {
            get
            {
                return this._TotalTimeInfo;
            }
            set
            {
                if (object.Equals(this._TotalTimeInfo, value))
                {
                    return;
                }
                this._TotalTimeInfo = value;
                this.OnPropertyChanged("TotalTimeInfo");
            }
        }

        /// <summary>
        /// JsonIgnore keeps this computed view out of Newtonsoft.Json output, so serialized data
        /// holds each asset once, in its own list. The iterator is lazy: the lists are read when
        /// enumeration starts, not when the property is read. Items come videos first, then audios,
        /// then subtitles. Example: one video V and audios A1 and A2, with no subtitles, yield V,
        /// A1, A2.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<MediaAsset> allAssets
        {
            get
            {
                foreach (var item in videos) { yield return item; }
                foreach (var item in audios) { yield return item; }
                foreach (var item in subtitles) { yield return item; };
            }
        }
        /// <summary>
        /// Returns the same lazy sequence as allAssets.
        /// </summary>
        public IEnumerable<MediaAsset> getAllAssets()
        {
            return this.allAssets;
        }

        public Segment()
        {
            this.videos = new List<T_Video>();
            this.audios = new List<T_Audio>();
            this.subtitles = new List<T_SubTitle>();
            this.TimeInfo = new TimeInformation();
            this.TotalTimeInfo =  new TotalTimeInformation();
        }
    }
}
