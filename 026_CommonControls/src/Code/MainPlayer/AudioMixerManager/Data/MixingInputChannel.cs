/*
 * Holds the settings of one mixer input channel: its channel number, level, mute, solo, and a
 * collection of output targets, each with a speaker label, a level and an invert flag. Every
 * property raises PropertyChanged only when its value actually changes. The input channel listens
 * for property changes on the items in its target collection and reports any of them as one
 * notification named TargetChannelsChanged, so one subscriber on the channel hears edits to any of
 * its targets. The constructor creates an empty target collection and hooks it before anything
 * else can touch it.
 */
using Newtonsoft.Json;
using IXVELIO.Object;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.AudioMixerManager.Data
{
    public class TargetOutputChannel : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// The six labels of a 5.1 speaker layout, naming which output a target feeds.
        /// </summary>
        public enum ChannelLabel
        {
            L,
            C,
            R,
            Ls,
            Rs,
            LFE
        }

        private ChannelLabel _Label;
        public ChannelLabel Label
        {
            get => _Label;
            set
            {
                // Every setter here returns early on an equal value, so PropertyChanged fires only
                // on a real change; for the double properties NaN never compares equal, so
                // assigning NaN raises the event every time.
                if (_Label == value) return;

                _Label = value;
                OnPropertyChanged();
            }
        }

        private bool _InvertLevel;
        public bool InvertLevel
        {
            get => _InvertLevel;
            set
            {
                if (_InvertLevel == value) return;

                _InvertLevel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new target starts at level 0, not at the 1 declared on the input channel's Level.
        /// </summary>
        private double _Level = 0;
        public double Level
        {
            get => _Level;
            set
            {
                if (_Level == value) return;

                _Level = value;
                OnPropertyChanged();
            }
        }
    }

    public class MixingInputChannel : ObjectWithApplyDefaultValue
    {
        public MixingInputChannel()
        {
            // The collection must exist before the handlers are attached, because
            // AttachPropertyChangedHandlers reads TargetChannels directly.
            TargetChannels = new ExObservableCollection<TargetOutputChannel>();
            AttachPropertyChangedHandlers();
        }

        private int _ChannelNo;
        public int ChannelNo
        {
            get => _ChannelNo;
            set
            {
                if (_ChannelNo == value) return;

                _ChannelNo = value;
                OnPropertyChanged();
            }
        }

        private double _Level;
        /// <summary>
        /// The backing field is not set to 1 in this class; the attribute only declares 1 as the
        /// default for code that reads DefaultValueAttribute.
        /// </summary>
        [DefaultValue(1)]
        public double Level
        {
            get => _Level;
            set
            {
                if (_Level == value) return;

                _Level = value;
                OnPropertyChanged();
            }
        }

        private bool _IsMute = false;
        public bool IsMute
        {
            get => _IsMute;
            set
            {
                if (_IsMute == value) return;

                _IsMute = value;
                OnPropertyChanged();
            }
        }

        private bool _IsSolo = false;
        public bool IsSolo
        {
            get => _IsSolo;
            set
            {
                if (_IsSolo == value) return;

                _IsSolo = value;
                OnPropertyChanged();
            }
        }

        private ExObservableCollection<TargetOutputChannel> _TargetChannels = null;
        public ExObservableCollection<TargetOutputChannel> TargetChannels
        {
            get => _TargetChannels;
            set
            {
                // Static object.Equals accepts null on either side, so assigning null while the
                // collection is already null raises nothing.
                if (Equals(_TargetChannels, value)) return;

                _TargetChannels = value;
                OnPropertyChanged();
            }
        }

        private bool _TargetChannelsChanged = false;

        /// <summary>
        /// Not serialized, and the relay below never changes its stored value; it only raises a
        /// notification under this name.
        /// </summary>
        [JsonIgnore]
        public bool TargetChannelsChanged
        {
            get => _TargetChannelsChanged;
            set
            {
                if (_TargetChannelsChanged == value) return;

                _TargetChannelsChanged = value;
                OnPropertyChanged();
            }
        }

        public void AttachPropertyChangedHandlers()
        {
            // Removing before adding means repeated calls leave exactly one subscription. Only the
            // collection that is current at the call gets hooked; a collection assigned later
            // through TargetChannels is not hooked until this runs again.
            TargetChannels.ItemPropertyChanged -= TargetChannels_ItemPropertyChanged;
            TargetChannels.ItemPropertyChanged += TargetChannels_ItemPropertyChanged;
        }

        public void DetachPropertyChangedHandlers()
        {
            TargetChannels.ItemPropertyChanged -= TargetChannels_ItemPropertyChanged;
        }

        private void TargetChannels_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raises a change for TargetChannelsChanged without altering its value, so an edit to
            // any target's Label, Level or InvertLevel appears as a single notification on the
            // owning channel.
            base.OnPropertyChanged(nameof(TargetChannelsChanged));
        }
    }
}
