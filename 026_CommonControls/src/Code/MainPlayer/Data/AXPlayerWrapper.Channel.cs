/*
 * Holds one output channel's mute, solo, active and mapping state plus DbValue, reading its owning
 * wrapper's audioChannels list to resolve solo across channels. IsMute, IsSolo and DataChannelNo
 * changes call SetValueToOCX after notifying, while IsActive and DbValue only notify. The setters
 * of the inputs to IsMuteOrNotInSolo also raise its change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.Data
{
	public partial class AXPlayerWrapper
	{
		public partial class Channel : ObjectWithNotifyChanges
		{
			public Channel(AXPlayerWrapper inAXPlayer)
			{
				axPlayer = inAXPlayer;
			}

			/// <summary>
			/// Muted gives true; then no data channels, or a ChannelNo at or past the routed output
			/// count, gives false; otherwise true only when some channel is soloed and this one is
			/// not. Example: two routed outputs, channel 0 soloed, channel 1 unmuted and unsoloed
			/// gives true for channel 1.
			/// </summary>
			private bool IsMuteOrNotInSolo
			{
				get
				{
					if (IsMute) return true;
					if (DataChannelNo.IsNullOrEmpty()) return false;

					var channels = axPlayer.audioChannels;
					if (ChannelNo >= axPlayer.getAudioOutputChannelsCountBasedOnRouting()) return false;

					var anySolo = !channels.IsNullOrEmpty() && channels.Any(a => a.IsSolo);
					return anySolo && IsSolo is false;
				}
			}

			public bool IsMute
			{
				get => _IsMute;
				set
				{
					if (_IsMute == value) return;

					_IsMute = value;
					OnPropertyChanged(nameof(IsMuteOrNotInSolo));
					OnPropertyChanged();
					SetValueToOCX();
				}
			}

			public bool IsSolo
			{
				get => _IsSolo;
				set
				{
					if (_IsSolo == value) return;

					_IsSolo = value;
					OnPropertyChanged(nameof(IsMuteOrNotInSolo));
					OnPropertyChanged();

					var channels = axPlayer.audioChannels;
					// Turning solo on changes IsMuteOrNotInSolo for every other channel, so all of
					// them push; turning it off while others stay soloed changes only this one;
					// clearing the last solo changes all again.
					if (_IsSolo)
					{
						channels?.ForEach(a => a.SetValueToOCX());
					}
					else if (channels?.Any(a => a.IsSolo) is true)
					{
						SetValueToOCX();
					}
					else
					{
						channels?.ForEach(a => a.SetValueToOCX());
					}
				}
			}

			[System.ComponentModel.DefaultValue(false)]
			public bool IsActive
			{
				get => _IsActive;
				set
				{
					if (_IsActive == value) return;

					_IsActive = value;
					OnPropertyChanged();

					// Deactivating clears DbValue, which raises its own change.
					if (value is false)
					{
						DbValue = null;
					}
				}
			}

			private int? _DbValueField;
			public int? DbValue
			{
				get => _DbValueField;
				set
				{
					if (Nullable.Equals(_DbValueField, value)) return;

					_DbValueField = value;
					OnPropertyChanged();
				}
			}

			private int _ChannelNo;
			public int ChannelNo
			{
				get => _ChannelNo;
				set
				{
					if (_ChannelNo == value) return;

					_ChannelNo = value;
					OnPropertyChanged(nameof(IsMuteOrNotInSolo));
					OnPropertyChanged();
				}
			}

			public List<int> DataChannelNo
			{
				get => _DataChannelNo;
				set
				{
					// object.Equals on a List compares references, so a new list with the same
					// contents still notifies and pushes.
					if (object.Equals(_DataChannelNo, value)) return;

					_DataChannelNo = value;
					OnPropertyChanged(nameof(IsMuteOrNotInSolo));
					OnPropertyChanged();
					SetValueToOCX();
				}
			}
		}
	}
}
