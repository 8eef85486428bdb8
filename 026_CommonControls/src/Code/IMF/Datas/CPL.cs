/*
 * Extends the shared composition with IMF data and lets callers turn a track's SourceEncoding into
 * its essence descriptor and, from there, into its audio channel labels. The lookups chain
 * together. GetAllAudioChannelLabelSubDescriptor walks each IMF segment's audios and passes every
 * SourceEncoding to GetAudioChannelLabelSubDescriptors, which calls GetEssenceDescriptor and then
 * reads the WAVEPCM content descriptor. Each property setter skips an unchanged value and raises
 * OnPropertyChanged otherwise. The label queries are lazy iterators, so they read
 * essenceDescriptorList and SegmentList when enumerated, not when called.
 */
#region

using System.Collections.Generic;
using System.Linq;
using CommonControls.Code.IMF.Datas.Descriptors;
using CommonControls.Code.IMF.Datas.Descriptors.Audio;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

#endregion

namespace CommonControls.Code.IMF.Datas
{
    /// <summary>
    /// IMF composition model that adds essence descriptors, optional extension properties, a
    /// composition timecode and merged JALLETOR metadata to the shared package-reader composition.
    /// </summary>
    public class CPL<T_Segment> : Code.PackageReader.Datas.CPL<T_Segment>
    {
        /// <summary>
        /// Backing list searched by descriptor Id; the constructor fills it with an empty list.
        /// </summary>
        private List<EssenceDescriptor> _essenceDescriptorList;

        /// <summary>
        /// AvialClips 會包含的資訊
        /// </summary>
        public List<EssenceDescriptor> essenceDescriptorList
        {
            get => _essenceDescriptorList;
            set
            {
                // Equals compares list references here, so assigning a new list with the same
                // contents still notifies.
                if (Equals(_essenceDescriptorList, value))
                    return;

                _essenceDescriptorList = value;
                OnPropertyChanged(nameof(essenceDescriptorList));
            }
        }

        private ExtensionProperties _extensionProperties;
        /// <summary>
        /// 可能會包含的資訊
        /// </summary>
        public ExtensionProperties extensionProperties
        {
            get => _extensionProperties;
            set
            {
                if (Equals(_extensionProperties, value))
                    return;
                _extensionProperties = value;
                OnPropertyChanged(nameof(extensionProperties));
            }
        }

        /// <summary>
        /// Nested holder for two optional light-level values, both null until set.
        /// </summary>
        public class ExtensionProperties : ObjectWithApplyDefaultValue
        {
            private double? _maxFALL = null;
            /// <summary>
            /// 參考: https://support.microsoft.com/zh-hk/windows/hdr-%E5%B8%B8%E7%94%A8%E5%95%8F%E7%AD%94-daf855f7-b184-ee28-d6ea-09db39d55450
            /// </summary>
            public double? MaxFALL
            {
                get => _maxFALL;
                set
                {
                    // Nullable comparison treats null against null as equal, so clearing an
                    // already cleared value raises nothing.
                    if (_maxFALL == value)
                        return;
                    _maxFALL = value;
                    OnPropertyChanged(nameof(MaxFALL));
                }
            }

            private double? _maxCLL = null;
            /// <summary>
            /// 參考: https://support.microsoft.com/zh-hk/windows/hdr-%E5%B8%B8%E7%94%A8%E5%95%8F%E7%AD%94-daf855f7-b184-ee28-d6ea-09db39d55450
            /// </summary>
            public double? MaxCLL
            {
                get => _maxCLL;
                set
                {
                    if (_maxCLL == value)
                        return;
                    _maxCLL = value;
                    OnPropertyChanged(nameof(MaxCLL));
                }
            }
        }

        public CPL()
        {
            // Starting with an empty list means lookups find no match instead of reaching the null
            // guard, unless a caller later assigns null.
            essenceDescriptorList = new List<EssenceDescriptor>();
        }

        /// <summary>
        /// 用 essence file 的 Id 去找到對應的 <see cref="EssenceDescriptor"/>
        /// </summary>
        /// <param name="sourceEncoding"> essence file 的 Id</param>
        /// <returns></returns>
        public EssenceDescriptor GetEssenceDescriptor(string sourceEncoding)
        {
            // Returns null when there is no list or the id fails IsNullOrEmpty. Otherwise the
            // first descriptor whose Id equals the id wins, so a duplicate Id later in the list is
            // never reached.
            if (essenceDescriptorList == null)
                return null;
            if (sourceEncoding.IsNullOrEmpty())
                return null;
            return essenceDescriptorList.FirstOrDefault(ed => ed.Id == sourceEncoding);
        }

        /// <summary>
        /// 用 essence file 的 Id 去找到對應的 <see cref="WAVEPCMDescriptor"/>中，物件為 <see cref="AudioChannelLabelSubDescriptor"/>
        /// </summary>
        /// <param name="sourceEncoding"> essence file 的 Id</param>
        /// <returns></returns>
        public IEnumerable<AudioChannelLabelSubDescriptor> GetAudioChannelLabelSubDescriptors(string sourceEncoding)
        {
            // A gap anywhere in the chain, such as no matching descriptor or no WAVEPCM content
            // descriptor on it, ends the sequence empty rather than returning null, so callers can
            // always enumerate the result.
            var essenceDescriptor = GetEssenceDescriptor(sourceEncoding);
            if (essenceDescriptor == null)
                yield break;
            var wavepcmDescriptor = essenceDescriptor.GetContentDescriptor<WAVEPCMDescriptor>();
            if (wavepcmDescriptor == null)
                yield break;
            // None of these steps runs until the caller enumerates, because this method is an
            // iterator.
            var channelLabelList = wavepcmDescriptor.GetSubDescriptors<AudioChannelLabelSubDescriptor>();
            foreach (var audioChannelLabelSubDescriptor in channelLabelList)
            {
                yield return audioChannelLabelSubDescriptor;
            }
        }

        /// <summary>
        /// 拿出所有 essenceDescriptorList 中的 <see cref="AudioChannelLabelSubDescriptor"/>
        /// </summary>
        /// <returns></returns>
        public IEnumerable<AudioChannelLabelSubDescriptor> GetAllAudioChannelLabelSubDescriptor()
        {
            // An empty descriptor list or segment list ends the sequence at once.
            if (essenceDescriptorList.IsNullOrEmpty())
                yield break;
            if(SegmentList.IsNullOrEmpty())
                yield break;
            // OfType keeps only segments of the IMF Segment type. Example: audios A and B, where A
            // points at a descriptor with 2 labels and B at an unknown id, yield just those 2
            // labels. Two audios sharing one SourceEncoding yield its labels twice.
            var audioS = SegmentList.OfType<Segment>().SelectMany(seg => seg.audios);

            foreach (var audio in audioS)
            {
                var audioChannelLabelSubDescriptors = GetAudioChannelLabelSubDescriptors(audio.SourceEncoding);
                foreach (var audioChannelLabelSubDescriptor in audioChannelLabelSubDescriptors)
                {
                    yield return audioChannelLabelSubDescriptor;
                }
            }
        }

        private CompositionTimecode _compositionTimecode;
        /// <summary>
        /// 可能會包含的資訊
        /// </summary>
        public CompositionTimecode compositionTimecode
        {
            get => _compositionTimecode;
            set
            {
                // CompositionTimecode does not override Equals, so this is a reference check, and
                // editing fields inside the same instance raises no notification.
                if (Equals(_compositionTimecode, value))
                    return;
                _compositionTimecode = value;
                OnPropertyChanged(nameof(compositionTimecode));
            }
        }

        /// <summary>
        /// Plain auto-properties with no change notification of their own.
        /// </summary>
        public class CompositionTimecode
        {
            public bool TimecodeDropFrame { get; set; }
            public int TimecodeRate { get; set; }
            public string TimecodeStartAddress { get; set; }
        }

        private string _jalletorMetaXml;
        /// <summary>
        /// JALLETOR Meta Data 整合的內容
        /// </summary>
        public string JALLETORMetaXml
        {
            get => _jalletorMetaXml;
            set
            {
                // string.Equals is ordinal and case-sensitive, so a change only in letter case
                // still notifies.
                if (string.Equals(_jalletorMetaXml, value))
                    return;
                _jalletorMetaXml = value;
                OnPropertyChanged(nameof(JALLETORMetaXml));
            }
        }
    }
}
