/*
 * Models a composition that is generic over its segment type. It holds a title, an ordered segment
 * list, a unit value and time information, all created non-null by the constructor.
 * HasNonExistingFiles walks the segments through run-time binding to ask whether any media asset's
 * file is marked as missing.
 */
using System.Linq;
using AData = CommonControls.Code.PackageReader.Datas.AData;
namespace CommonControls.Code.PackageReader.Datas
{
    /// <summary>
    /// T_Segment carries no constraint. The only demand placed on it is the allAssets member that
    /// HasNonExistingFiles reads at run time.
    /// </summary>
    public class CPL<T_Segment> : BaseFileAsset
    {
        private string _ContentTitle;
        public string ContentTitle
        {
            get
            {
                return this._ContentTitle;
            }
            set
            {
                if (string.Equals(this._ContentTitle, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this._ContentTitle = value;
                this.OnPropertyChanged("ContentTitle");
            }
        }
        private System.Collections.Generic.List<T_Segment> _SegmentList;

        public System.Collections.Generic.List<T_Segment> SegmentList
        {
            get
            {
                return this._SegmentList;
            }
            set
            {
                if (object.Equals(this._SegmentList, value))
                {
                    return;
                }
                this._SegmentList = value;
                this.OnPropertyChanged("SegmentList");
            }
        }
        private AData.UnitType _Unit = AData.UnitType.NONE;
        public AData.UnitType Unit
        {
            get
            {
                return this._Unit;
            }
            set
            {
                if (this._Unit == value)
                {
                    return;
                }
                this._Unit = value;
                this.OnPropertyChanged("Unit");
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
        /// Creating the list and both time objects here means SegmentList can be iterated straight
        /// after construction. With no segments added, HasNonExistingFiles returns false.
        /// </summary>
        public CPL()
        {
            this.SegmentList = new System.Collections.Generic.List<T_Segment>();
            this.TimeInfo = new TimeInformation();
            this.TotalTimeInfo = new TotalTimeInformation();
        }

        public bool HasNonExistingFiles() 
        {
            foreach (var segment in this.SegmentList) 
            {
                // The member is bound at run time, so each segment must expose a public allAssets
                // that yields MediaAsset items, as Segment does. Any stops at the first asset
                // whose file is flagged missing. Example: with segment S1 having all files present
                // and S2 missing its second audio, S1 is scanned fully, S2 stops at that audio,
                // and the method returns true.
                if ((((dynamic)segment).allAssets as System.Collections.Generic.IEnumerable<MediaAsset>).Any(a => a.fileInformation.IsActualFileExist == false)) 
                {
                    return true;
                }
            }
            return false;
        }
    }
}
