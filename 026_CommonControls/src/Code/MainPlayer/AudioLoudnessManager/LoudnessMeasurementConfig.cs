/*
 * Describes one loudness measurement setup: an identifier, a description, the algorithm settings,
 * a target channel layout and a list of per-channel mappings. The setters notify only on real
 * changes. Changing ChannelLayout also announces the derived ChannelLayoutDescription.
 * GetCorrectedLoudnessChannelLayoutMappings works on a copy of the stored mappings and does not
 * modify the stored list. It reconciles that copy with the channel names declared on the layout's
 * LoudnessChannelLayoutAttributes. The result has exactly one mapping per declared channel, in
 * declared order.
 */
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Linq;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor;

namespace CommonControls.Code.MainPlayer.AudioLoudnessManager
{
    public class LoudnessMeasurementConfig : ObjectWithApplyDefaultValue
    {
        private string _uuid;
        public string uuid
        {
            get { return _uuid; }
            set
            {
                if (string.Equals(_uuid, value, StringComparison.Ordinal)) return;
                _uuid = value;
                OnPropertyChanged("uuid");
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        private LoudnessMeasurementAlgorithm _algorithm;
        public LoudnessMeasurementAlgorithm Algorithm
        {
            get { return _algorithm; }
            set
            {
                if (object.Equals(_algorithm, value)) return;
                _algorithm = value;
                OnPropertyChanged("Algorithm");
            }
        }

        private LoudnessChannelLayouts _channelLayout;
        public LoudnessChannelLayouts ChannelLayout
        {
            get { return _channelLayout; }
            set
            {
                if (_channelLayout == value) return;
                _channelLayout = value;
                // ChannelLayoutDescription is computed from ChannelLayout, so its notification
                // must accompany every layout change.
                OnPropertyChanged("ChannelLayoutDescription");
                OnPropertyChanged("ChannelLayout");
            }
        }

        public string ChannelLayoutDescription => ChannelLayout.GetDescriptionFromAttribute();

        private List<LoudnessChannelLayoutMapping> _loudnessChannelLayoutMappings;
        public List<LoudnessChannelLayoutMapping> LoudnessChannelLayoutMappings
        {
            get { return _loudnessChannelLayoutMappings; }
            set
            {
                if (object.Equals(_loudnessChannelLayoutMappings, value)) return;
                _loudnessChannelLayoutMappings = value;
                OnPropertyChanged("LoudnessChannelLayoutMappings");
            }
        }

        public LoudnessMeasurementConfig()
        {
            // Every new instance gets a fresh identifier: the class name, two underscores, then a
            // new GUID in its default hyphenated form.
            uuid = $"{nameof(LoudnessMeasurementConfig)}__{Guid.NewGuid().ToString()}";
        }

        public List<LoudnessChannelLayoutMapping> GetCorrectedLoudnessChannelLayoutMappings()
        {
            // A null copy result is replaced by an empty list, so the steps below never see null.
            List<LoudnessChannelLayoutMapping> result = LoudnessChannelLayoutMappings.CloneByJsonSerialization();
            if (result == null)
            {
                result = new List<LoudnessChannelLayoutMapping>();
            }
            // A layout without the attribute has no declared channel list, so the copy is returned
            // without adding, removing or reordering anything.
            var attributes = ChannelLayout.GetAttribute<LoudnessChannelLayoutAttributes>();
            if (attributes == null)
            {
                return result;
            }
            var layouts = attributes.channelLayout.ToList();
            // Each declared channel that has no mapping yet gets a new mapping holding only its
            // channel name.
            foreach (var layout in layouts)
            {
                if (!result.Any(l => l.channelName == layout))
                {
                    result.Add(new LoudnessChannelLayoutMapping { channelName = layout });
                }
            }
            // Mappings for channels the layout does not declare are dropped. Then duplicates are
            // collapsed, keeping the first one, and the list is sorted by declared position. With
            // declared L, R, C and stored C, X, C, L: R is added, X is removed, the second C is
            // dropped, and the result is L, R, C.
            result.RemoveAll(lm => !layouts.Contains(lm.channelName));
            result = result
                .GroupBy(lm => lm.channelName)
                .Select(g => g.First())
                .OrderBy(lm => layouts.IndexOf(lm.channelName))
                .ToList();
            return result;
        }
    }
}
