/*
 * Holds four notifying values for one audio channel mapping: input channel number, owning track,
 * channel number within that track and a mixed-track flag. Every setter returns early on an
 * unchanged value, so repeated assignments raise no PropertyChanged, and OnPropertyChanged is
 * virtual so subclasses can hook each raise.
 */
using System;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.Data
{
	public partial class AXPlayerWrapper
	{
		public class AudioChannelInfo : INotifyPropertyChanged
		{
			/// <summary>
			/// field: puts NonSerialized on the event's compiler-generated delegate field, so
			/// subscribers are left out when formatters that honour it serialize this object.
			/// </summary>
			[field: NonSerialized]
			public event PropertyChangedEventHandler PropertyChanged;

			public int InputChannelNo
			{
				get => _InputChannelNo;
				set
				{
					if (_InputChannelNo == value) return;

					_InputChannelNo = value;
					OnPropertyChanged(nameof(InputChannelNo));
				}
			}
			private int _InputChannelNo;

			public AudioTracksInfo.TrackInfo TrackInfo
			{
				get => _TrackInfo;
				set
				{
					if (object.Equals(_TrackInfo, value)) return;

					_TrackInfo = value;
					OnPropertyChanged(nameof(TrackInfo));
				}
			}
			private AudioTracksInfo.TrackInfo _TrackInfo;

			public int ChannelNoRelativeToTrack
			{
				get => _ChannelNoRelativeToTrack;
				set
				{
					if (_ChannelNoRelativeToTrack == value) return;

					_ChannelNoRelativeToTrack = value;
					OnPropertyChanged(nameof(ChannelNoRelativeToTrack));
				}
			}
			private int _ChannelNoRelativeToTrack;

			public bool FromMixedTrack
			{
				get => _FromMixedTrack;
				set
				{
					if (_FromMixedTrack == value) return;

					_FromMixedTrack = value;
					OnPropertyChanged(nameof(FromMixedTrack));
				}
			}
			private bool _FromMixedTrack;

			public virtual void OnPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
		}
	}
}
