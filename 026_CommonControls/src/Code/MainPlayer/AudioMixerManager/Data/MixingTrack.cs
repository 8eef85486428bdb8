/*
 * Holds one mix setting as an observable, JSON-serializable object: the output layout, the output
 * route, the master level, normalization and a list of per-input-channel settings. Each property
 * setter skips equal values and otherwise raises PropertyChanged. Once
 * AttachPropertyChangedHandlers has run, the track listens to its own events. An OutputLayout
 * change then resets the output route, a NoOfInputChannels change resizes InputChannels, and any
 * change inside an input channel is re-raised as InputChannelsChanged. SetFromOtherMixing copies
 * settings with these listeners removed, and Clone copies by a JSON round trip before attaching
 * listeners to the copy.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using IXVELIO.Attributes;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Serialization.JsonNet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace CommonControls.Code.MainPlayer.AudioMixerManager.Data
{
    public class MixingTrack : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// 明示的に通知するプロパティ名
        /// </summary>
        [JsonIgnore]
        public static readonly string[] PropertyNamesAffectMixing = new string[] { "Normalized", "MasterLevel", "InputChannels", "InputChannelsChanged", "NoOfInputChannels" };

        /// <summary>
        /// Shared by Serialize and Deserialize so both directions use the same Json.NET settings.
        /// </summary>
        private static JsonSerializerSettings MixingTrackSerializeSetting = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored();

        /// <summary>
        /// 出力形式
        /// </summary>
        public enum MixingOutputLayout
        {
            [LocalizedDescription("MixingOutputLayout_MIX_2_0", typeof(CommonControls.resources.Strings))]
            MIX_2_0 = 0,

            [LocalizedDescription("MixingOutputLayout_MIX_1", typeof(CommonControls.resources.Strings))]
            MIX_1,
        }

        #region プロパティ
        /// <summary>
        /// Mixing情報を入出力するときに使う一時的なID
        /// </summary>
        [JsonIgnore]
        public ulong? TrackIDFromOCX {
            get {
                return _TrackIDFromOCX;
            }
            set {
                if (value == _TrackIDFromOCX)
                    return;

                _TrackIDFromOCX = value;
                // TrackIsAdded is computed from this value, so its change is announced here too;
                // e.g. going from null to 5 flips TrackIsAdded from false to true.
                OnPropertyChanged(nameof(TrackIsAdded));
                OnPropertyChanged(nameof(TrackIDFromOCX));
            }
        }
        private ulong? _TrackIDFromOCX;

        /// <summary>
        /// OCX上にTrackが追加済みか
        /// </summary>
        [JsonIgnore]
        public bool TrackIsAdded => TrackIDFromOCX != null;

        /// <summary>
        /// Mixing名
        /// </summary>
        public string Name {
            get {
                return _Name;
            }
            set {
                if (String.Equals(value, _Name))
                    return;

                _Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        private string _Name;

        /// <summary>
        /// Mixingを有効にするかどうか
        /// </summary>
        public bool IsActive {
            get {
                return _IsActive;
            }
            set {
                if (value == _IsActive)
                    return;

                _IsActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }
        private bool _IsActive;

        /// <summary>
        /// Mixの結果を出力するチャンネル
        /// </summary>
        public ObservableCollection<int> RouteOutputChannelNos {
            get
            {
                // The getter also corrects the stored list to fit OutputLayout and raises
                // PropertyChanged when it does, so merely reading the property can replace the
                // collection instance.
                bool propertyUpdated = false;
                if (OutputLayout == MixingOutputLayout.MIX_2_0)
                {
                    // MIX_2_0 accepts only the exact list {0, 1}; anything else, including null or
                    // {1, 0}, is replaced by a new {0, 1}.
                    if (_RouteOutputChannelNos == null || _RouteOutputChannelNos.Count != 2 || _RouteOutputChannelNos[0] != 0 || _RouteOutputChannelNos[1] != 1)
                    {
                        _RouteOutputChannelNos = new ObservableCollection<int>() { 0, 1 };
                        propertyUpdated = true;
                    }
                }
                else if (OutputLayout == MixingOutputLayout.MIX_1)
                {
                    // MIX_1 accepts a single entry of 0 or 1. Example: {0, 1} passes the filter
                    // unchanged, still has two entries and becomes {0}; {5} is emptied by the
                    // filter and also becomes {0}; {1} is left as it is.
                    if (_RouteOutputChannelNos == null || _RouteOutputChannelNos.Count != 1 || (_RouteOutputChannelNos[0] != 0 && _RouteOutputChannelNos[0] != 1))
                    {
                        _RouteOutputChannelNos?.RemoveAll(n => (n != 0 && n != 1));
                        if (_RouteOutputChannelNos == null || _RouteOutputChannelNos.Count != 1)
                            _RouteOutputChannelNos = new ObservableCollection<int>() { 0 };

                        propertyUpdated = true;
                    }
                }

                if (propertyUpdated) OnPropertyChanged(nameof(RouteOutputChannelNos));

                return _RouteOutputChannelNos;
            }
            set {
                // object.Equals on two collections compares instances, so assigning a different
                // list with the same numbers still replaces the field and raises the event.
                if (ObservableCollection<int>.Equals(value, _RouteOutputChannelNos))
                    return;

                _RouteOutputChannelNos = value;
                OnPropertyChanged(nameof(RouteOutputChannelNos));
            }
        }
        private ObservableCollection<int> _RouteOutputChannelNos;

        /// <summary>
        /// OCXにMixを送る際に実際に出力チャンネル名
        /// </summary>
        [JsonIgnore]
        public List<int> ActualRouteOutputChannelNos {
            get {
                return _ActualRouteOutputChannelNos;
            }
            set {
                if (List<int>.Equals(value, _ActualRouteOutputChannelNos))
                    return;

                _ActualRouteOutputChannelNos = value;
                OnPropertyChanged(nameof(ActualRouteOutputChannelNos));
            }
        }
        private List<int> _ActualRouteOutputChannelNos;

        /// <summary>
        /// Mixしたものを自動的にレベル調整するかどうか
        /// </summary>
        public bool Normalized {
            get {
                return _Normalized;
            }
            set {
                if (value == _Normalized)
                    return;

                _Normalized = value;
                OnPropertyChanged(nameof(Normalized));
            }
        }
        private bool _Normalized = false;

        /// <summary>
        /// マスター音量
        /// </summary>
        [DefaultValue(1.0)]
        [Range(0.0, 1.0)]
        public double MasterLevel {
            get {
                return _MasterLevel;
            }
            set {
                if (value == _MasterLevel)
                    return;

                _MasterLevel = value;
                OnPropertyChanged(nameof(MasterLevel));
            }
        }
        private double _MasterLevel;

        /// <summary>
        /// 合成の対象にする入力チャンネルの個数
        /// </summary>
        [DefaultValue(6)]
        [Range(1, 16)]
        public int NoOfInputChannels {
            get {
                return _NoOfInputChannels;
            }
            set {
                if (value == _NoOfInputChannels)
                    return;

                _NoOfInputChannels = value;
                OnPropertyChanged(nameof(NoOfInputChannels));
            }
        }
        private int _NoOfInputChannels;

        /// <summary>
        /// 入力チャンネルごとの設定
        /// </summary>
        public ExObservableCollection<MixingInputChannel> InputChannels {
            get {
                return _InputChannels;
            }
            set {
                if (ExObservableCollection<MixingInputChannel>.Equals(value, _InputChannels))
                    return;

                _InputChannels = value;
                OnPropertyChanged(nameof(InputChannels));
            }
        }
        private ExObservableCollection<MixingInputChannel> _InputChannels;

        /// <summary>
        /// 出力形式
        /// </summary>
        [DefaultValue(MixingOutputLayout.MIX_2_0)]
        public MixingOutputLayout OutputLayout {
            get {
                return _OutputLayout;
            }
            set {
                if (value == _OutputLayout)
                    return;

                _OutputLayout = value;
                // RouteOutputChannelNos is announced first so listeners re-read it, and its getter
                // then adapts the stored list to the new layout.
                OnPropertyChanged(nameof(RouteOutputChannelNos));
                OnPropertyChanged(nameof(OutputLayout));
            }
        }
        private MixingOutputLayout _OutputLayout;

        /// <summary>
        /// InputChannelsのチャンネル毎の変更状態が変わった
        /// </summary>
        [JsonIgnore]
        public bool InputChannelsChanged { get; } = false;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Without attachPropertyChangedHandlers the track does not react to its own changes: later
        /// changes of OutputLayout or NoOfInputChannels will not clear the stored route or resize
        /// InputChannels until AttachPropertyChangedHandlers is called.
        /// </summary>
        public MixingTrack(MixingOutputLayout? inOutputLayout = null, bool attachPropertyChangedHandlers = false)
        {
            if (inOutputLayout.HasValue)
                this.OutputLayout = inOutputLayout.Value;

            this.InputChannels = new ExObservableCollection<MixingInputChannel>();
            // Fills or trims the new empty collection to NoOfInputChannels entries, numbered from
            // 0.
            HandleNoOfInputChannelsChanged();

            if (attachPropertyChangedHandlers)
            {
                AttachPropertyChangedHandlers();
            }
        }
        #endregion

        #region PropertyChangedイベントの制御

        /// <summary>
        /// PropertyChangedイベントを捌くメソッドをこのオブジェクトとInputChannels内のオブジェクトに登録する
        /// </summary>
        public void AttachPropertyChangedHandlers()
        {
            // The public setter accepts null, so a list is recreated before it is resized and
            // subscribed.
            if (InputChannels == null)
                InputChannels = new ExObservableCollection<MixingInputChannel>();

            // InputChannelの個数に合わせてInputChannelsの内容を増減
            HandleNoOfInputChannelsChanged();

            // 個々の入力チャンネルのプロパティ変更の検知に用いる
            InputChannels.ItemPropertyChanged -= InputChannels_ItemPropertyChanged;
            // Removing before adding keeps a single subscription, so calling this method
            // repeatedly, as the NoOfInputChannels handler does, does not make events fire more
            // than once per change.
            InputChannels.ItemPropertyChanged += InputChannels_ItemPropertyChanged;

            InputChannels.ForEach(ic =>
            {
                // Each channel, including ones just added by the resize above, gets its own
                // handlers attached.
                ic.AttachPropertyChangedHandlers();
            });

            this.PropertyChanged -= MixingTrack_PropertyChanged;
            // Same remove-then-add pattern for the track's own PropertyChanged.
            this.PropertyChanged += MixingTrack_PropertyChanged;
        }

        /// <summary>
        /// PropertyChangedイベントを捌くメソッドをこのオブジェクトとInputChannels内のオブジェクトから除去する
        /// </summary>
        public void DetachPropertyChangedHandlers()
        {
            // Only the subscriptions are removed; the channel objects stay in the list.
            if (InputChannels != null)
            {
                InputChannels.ItemPropertyChanged -= InputChannels_ItemPropertyChanged;

                InputChannels.ForEach(ic =>
                {
                    ic.DetachPropertyChangedHandlers();
                });
            }

            this.PropertyChanged -= MixingTrack_PropertyChanged;
        }
        
        /// <summary>
        /// 自分自身のPropertyChangedイベント（PropertyChangedで直接通知したもの）が発生した
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MixingTrack_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OutputLayout))
            {
                // Setting null raises a change, and the next read of RouteOutputChannelNos
                // rebuilds the default route for the new layout: {0, 1} for MIX_2_0, {0} for
                // MIX_1.
                RouteOutputChannelNos = null;
            }
            else if (e.PropertyName == nameof(NoOfInputChannels))
            {
                HandleNoOfInputChannelsChanged();
                // Re-attaching hooks up the channels that the resize just added.
                AttachPropertyChangedHandlers();
            }
        }
        #endregion

        #region InputChannelsのプロパティの増減に用いるメソッド

        /// <summary>
        /// NoOfInputChannelsの変更に合わせてInputChannelsの個数を調整する
        /// </summary>
        public void HandleNoOfInputChannelsChanged()
        {
            // Channels are added with ChannelNo equal to their index and removed from the end, so
            // a list built only this way keeps ChannelNo 0 to NoOfInputChannels - 1.
            int input_count = InputChannels.Count;

            if (NoOfInputChannels == input_count)
                return;

            bool propertyUpdated = false;
            if (NoOfInputChannels > input_count)
            {
                for (int ch = input_count; ch < NoOfInputChannels; ch++)
                {
                    InputChannels.Add(new MixingInputChannel() { ChannelNo = ch });
                    propertyUpdated = true;
                }
            }
            else
            {
                // RemoveAt shrinks the list and ch-- undoes the loop's ch++, so the item at index
                // NoOfInputChannels is removed again until Count equals NoOfInputChannels.
                // Example: 8 channels and NoOfInputChannels 6 removes index 6 twice, dropping the
                // channels that were at 6 and 7.
                for (int ch = NoOfInputChannels; ch < InputChannels.Count; ch++)
                {
                    InputChannels.RemoveAt(ch);
                    ch--;
                    propertyUpdated = true;
                }
            }

            // InputChannelsChanged is never assigned and always reads false; it serves only as the
            // name for this notification.
            if (propertyUpdated)
                OnPropertyChanged(nameof(InputChannelsChanged));
        }

        /// <summary>
        /// InputChannelsに直属するオブジェクトのプロパティ変更イベントの処理
        /// （丸投げ）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputChannels_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change of any channel in the list is re-raised under that same name,
            // so a listener on the track sees channel edits without subscribing to each channel.
            OnPropertyChanged(nameof(InputChannelsChanged));
        }
        #endregion

        #region インスタンスの操作

        /// <summary>
        /// 他のミキシングデータから値をセットする
        /// 一時的にイベントハンドラを解除して行う
        /// </summary>
        /// <param name="mixing">元となるデータ</param>
        public void SetFromOtherMixing(MixingTrack mixing)
        {
            if (mixing == null)
                return;

            // Listeners are off during the copy so that setting OutputLayout does not clear the
            // route just copied and setting NoOfInputChannels does not resize the list that is
            // about to be replaced.
            DetachPropertyChangedHandlers();

            // Reading the source's route lets its getter adapt it to the source's layout first;
            // the collection instance is then shared, not copied.
            this.RouteOutputChannelNos = mixing.RouteOutputChannelNos;
            this.Normalized = mixing.Normalized;
            this.MasterLevel = mixing.MasterLevel;
            this.NoOfInputChannels = mixing.NoOfInputChannels;
            // InputChannels is the source's own collection, so afterwards both tracks refer to the
            // same channel objects. Name, IsActive and the JsonIgnore properties are not taken
            // from the source.
            this.InputChannels = mixing.InputChannels;
            this.OutputLayout = mixing.OutputLayout;

            // Re-attaching also subscribes this track to the shared channel collection.
            AttachPropertyChangedHandlers();
        }

        /// <summary>
        /// JSON文字列からデシリアライズする
        /// </summary>
        /// <param name="json">JSON文字列</param>
        /// <returns>デシリアライズ結果</returns>
        public static MixingTrack Deserialize(string json)
        {
            try
            {
                // Any exception during deserialization yields null instead of propagating.
                return JsonConvert.DeserializeObject<MixingTrack>(json, MixingTrackSerializeSetting);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// JSON文字列へシリアライズする
        /// </summary>
        /// <returns>JSN文字列</returns>
        public string Serialize()
        {
            // Properties marked JsonIgnore, such as TrackIDFromOCX and
            // ActualRouteOutputChannelNos, are left out of the text.
            return JsonConvert.SerializeObject(this, MixingTrackSerializeSetting);
        }

        /// <summary>
        /// ディープコピー
        /// </summary>
        /// <returns></returns>
        public MixingTrack Clone()
        {
            // The round trip produces new collections and channel objects, while the JsonIgnore
            // properties are not carried over and stay at their defaults on the copy.
            MixingTrack newInstance = Deserialize(Serialize());
            newInstance.AttachPropertyChangedHandlers();
            return newInstance;
        }

        #endregion
    }
}
