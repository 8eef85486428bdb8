/*
 * Renders an output-by-input routing matrix: a bound list of Channel items is mirrored into
 * RoutingChannel rows, and each row holds one Mapping check flag per input column. Replacing Data
 * or changing VerticalChannelMax runs PrepareData. PrepareData recomputes the visible column
 * numbers, then grows, trims and refills the mirror rows so their count matches Data and each
 * row's flag count matches VerticalChannelMax. Edits flow back through events: a row's mute or
 * solo change is copied to the Data item at the same index, and checking a flag unchecks the row's
 * other flags and writes that one input number into the bound item's DataChannelNo. The converters
 * after the class turn scroll offsets, row and mapping pairs, and page numbers into margins,
 * enable flags, tooltips and page slices.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System;
using System.Collections.ObjectModel;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;

namespace CommonControls.Controls.AudioRouting
{
    /// <summary>
    /// Interaction logic for AudioRouting.xaml
    /// </summary>
    public partial class AudioRouting : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Mirror rows shown by the matrix, kept index-aligned with Data; PrepareMeterChannels
        /// builds and resizes them.
        /// </summary>
        private ObservableCollection<RoutingChannel> _DataField;
        /// <summary>
        /// Input numbers of the current page, rebuilt by RefreshPaging as PageSize consecutive
        /// numbers starting at PageNo times PageSize.
        /// </summary>
        private List<int> _VerticalChannelDisplayChannelNosField;

        #region *) Binding[in] Property - CheckBoxTooltipStringFormat

        /// <summary>
        /// Template for each check box tooltip; STRING_CheckBoxTooltipConverter substitutes the two
        /// tags declared below. As with the other dependency properties here, the CLR setter raises
        /// PropertyChanged only when called from code, because bindings and styles call SetValue
        /// directly.
        /// </summary>
        public string CheckBoxTooltipStringFormat
        {
            get { return (string)GetValue(CheckBoxTooltipStringFormatProperty); }
            set
            {
                // Ordinal comparison, so only a text that differs in some character raises a
                // notification.
                if (string.Equals(CheckBoxTooltipStringFormat, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(CheckBoxTooltipStringFormatProperty, value);

                OnPropertyChanged("CheckBoxTooltipStringFormat");
            }
        }
        public static readonly DependencyProperty CheckBoxTooltipStringFormatProperty =
                                                DependencyProperty.Register
                                                ("CheckBoxTooltipStringFormat", typeof(string),
                                                 typeof(AudioRouting), new PropertyMetadata("Input {vertical} --> Output {horizontal}"));

        /// <summary>
        /// Replaced with the row's ChannelNo plus one.
        /// </summary>
        public const string STRING_FORMAT_NAME_TAG__HORIZONTAL = "{horizontal}";
        /// <summary>
        /// Replaced with the mapping's position within its row plus one.
        /// </summary>
        public const string STRING_FORMAT_NAME_TAG__VERTICAL = "{vertical}";

        #endregion //*) Binding[in] Property - CheckBoxTooltipStringFormat

        #region *) Binding[in] Property - HeaderHorizontal

        /// <summary>
        /// Typed as object so header content is not limited to text; the default is a plain string.
        /// </summary>
        public object HeaderHorizontal
        {
            get { return GetValue(HeaderHorizontalProperty); }
            set
            {
                if (Equals(HeaderHorizontal, value))
                {
                    return;
                }

                SetValue(HeaderHorizontalProperty, value);

                OnPropertyChanged("HeaderHorizontal");
            }
        }
        public static readonly DependencyProperty HeaderHorizontalProperty =
                                                DependencyProperty.Register("HeaderHorizontal", typeof(object),
                                                 typeof(AudioRouting), new PropertyMetadata((object)"Audio Channel Input"));
        #endregion //*) Binding[in] Property - HeaderHorizontal

        #region *) Binding[in] Property - HeaderVertical

        public object HeaderVertical
        {
            get { return GetValue(HeaderVerticalProperty); }
            set
            {
                if (Equals(HeaderVertical, value))
                {
                    return;
                }

                SetValue(HeaderVerticalProperty, value);

                OnPropertyChanged("HeaderVertical");
            }
        }
        public static readonly DependencyProperty HeaderVerticalProperty =
                                                DependencyProperty.Register("HeaderVertical", typeof(object),
                                                 typeof(AudioRouting), new PropertyMetadata((object)"Audio Channel Output"));
        #endregion //*) Binding[in] Property - HeaderVertical

        #region *) Binding[in] Property - Data

        /// <summary>
        /// Receives the new collection so PrepareData copies its values into the mirror rows. A
        /// null collection leaves channelCount at zero in PrepareMeterChannels, so every mirror row
        /// is removed.
        /// </summary>
        private static void DataPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var self = (AudioRouting)element;
            self.PrepareData(e.NewValue as ObservableCollection<Channel>);
        }

        /// <summary>
        /// External collection, one item per output channel. Only replacing the instance runs
        /// PrepareData; adding or removing items in place does not, since nothing here listens to
        /// CollectionChanged.
        /// </summary>
        public ObservableCollection<Channel> Data
        {
            get { return (ObservableCollection<Channel>)GetValue(DataProperty); }
            set
            {
                if (Equals(Data, value))
                {
                    return;
                }

                SetValue(DataProperty, value);
                OnPropertyChanged("Data");
            }
        }
        public static readonly DependencyProperty DataProperty =
                                                DependencyProperty.Register("Data", typeof(ObservableCollection<Channel>),
                                                 typeof(AudioRouting), new PropertyMetadata(default(ObservableCollection<Channel>), DataPropertyChanged));

        #endregion //*) Binding[in] Property - Data

        #region *) Binding[in] Property - _Data

        /// <summary>
        /// Plain CLR state, so OnPropertyChanged is the only signal that it was swapped.
        /// PrepareMeterChannels assigns the same instance back after the first build, so the
        /// reference check stops repeated notifications.
        /// </summary>
        public ObservableCollection<RoutingChannel> _Data
        {
            get { return _DataField; }
            set
            {
                if (Equals(_DataField, value))
                {
                    return;
                }

                _DataField = value;
                OnPropertyChanged("_Data");
            }
        }

        #endregion //*) Binding[in] Property - _Data

        #region *) Binding[in] Property - VerticalChannelDisplayChannelNos

        /// <summary>
        /// Every RefreshPaging call builds a new list, so this reference check never blocks that
        /// update.
        /// </summary>
        public List<int> VerticalChannelDisplayChannelNos
        {
            get { return _VerticalChannelDisplayChannelNosField; }
            set
            {
                if (Equals(_VerticalChannelDisplayChannelNosField, value))
                {
                    return;
                }

                _VerticalChannelDisplayChannelNosField = value;
                OnPropertyChanged("VerticalChannelDisplayChannelNos");
            }
        }

        #endregion //*) Binding[in] Property - VerticalChannelDisplayChannelNos

        #region *) Dependency Property - PageSize

        /// <summary>
        /// A PageSize change rebuilds only the visible column numbers; the mirror rows are
        /// untouched.
        /// </summary>
        private static void PageSizeChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var self = (AudioRouting)element;
            self.RefreshPaging();
        }

        /// <summary>
        /// Gets or sets the PageSize property.
        /// </summary>
        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set
            {
                if (PageSize == value)
                {
                    return;
                }

                SetValue(PageSizeProperty, value);
                OnPropertyChanged("PageSize");
            }
        }
        /// <summary>
        /// Gets or sets the PageSize property. 
        /// </summary>
        public static readonly DependencyProperty PageSizeProperty =
            DependencyProperty.Register
                ("PageSize"
                , typeof(int)
                , typeof(AudioRouting)
                , new PropertyMetadata(64, PageSizeChanged)
            );
        #endregion //*) Dependency Property - PageSize

        #region *) Dependency Property - PageNo

        /// <summary>
        /// PageNo is zero-based: with PageSize 64, page 0 shows 0 to 63 and page 2 shows 128 to
        /// 191.
        /// </summary>
        private static void PageNoChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var self = (AudioRouting)element;
            self.RefreshPaging();
        }

        /// <summary>
        /// Gets or sets the PageNo property.
        /// </summary>
        public int PageNo
        {
            get { return (int)GetValue(PageNoProperty); }
            set
            {
                if (PageNo == value)
                {
                    return;
                }

                SetValue(PageNoProperty, value);
                OnPropertyChanged("PageNo");
            }
        }
        /// <summary>
        /// Gets or sets the PageNo property. 
        /// </summary>
        public static readonly DependencyProperty PageNoProperty =
            DependencyProperty.Register
                ("PageNo"
                , typeof(int)
                , typeof(AudioRouting)
                , new PropertyMetadata(0, PageNoChanged)
            );
        #endregion //*) Dependency Property - PageNo

        #region *) Dependency Property - VerticalChannelMax

        /// <summary>
        /// A column count change reruns PrepareData without data. Each row's Mapping list is padded
        /// with unmapped flags or trimmed to the new length, while the values already on the rows
        /// stay.
        /// </summary>
        private static void VerticalChannelMaxPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var self = (AudioRouting)element;
            self.UpdateVisibleChannels();
        }

        /// <summary>
        /// Gets or sets the VerticalChannelMax property.
        /// </summary>
        public int VerticalChannelMax
        {
            get
            {
                // A stored 0 reads as 16, and the setter's comparison sees that value too.
                // Example: setting 16 while 0 is stored returns early and leaves 0 stored. The
                // registered default is 64.
                var max = (int)GetValue(VerticalChannelMaxProperty);
                if (max == 0)
                {
                    return 16;
                }

                return max;
            }
            set
            {
                if (VerticalChannelMax == value)
                {
                    return;
                }

                SetValue(VerticalChannelMaxProperty, value);
                OnPropertyChanged("VerticalChannelMax");
            }
        }
        /// <summary>
        /// Gets or sets the VerticalChannelMax property. 
        /// </summary>
        public static readonly DependencyProperty VerticalChannelMaxProperty =
            DependencyProperty.Register
                ("VerticalChannelMax"
                , typeof(int)
                , typeof(AudioRouting)
                , new PropertyMetadata(64, VerticalChannelMaxPropertyChanged)
            );
        #endregion //*) Dependency Property - VerticalChannelMax

        #region *) Dependency Property - VerticalChannelEnableCount

        /// <summary>
        /// Gets or sets the VerticalChannelEnableCount property.
        /// </summary>
        public int VerticalChannelEnableCount
        {
            get { return (int)GetValue(VerticalChannelEnableCountProperty); }
            set
            {
                if (VerticalChannelEnableCount == value)
                {
                    return;
                }

                SetValue(VerticalChannelEnableCountProperty, value);
                OnPropertyChanged("VerticalChannelEnableCount");
            }
        }
        /// <summary>
        /// Gets or sets the VerticalChannelEnableCount property. 
        /// </summary>
        public static readonly DependencyProperty VerticalChannelEnableCountProperty =
            DependencyProperty.Register
                ("VerticalChannelEnableCount"
                , typeof(int)
                , typeof(AudioRouting)
                , new PropertyMetadata(0)
            );
        #endregion //*) Dependency Property - VerticalChannelEnableCount

        /// <summary>
        /// Points the control at a default style keyed by its own type in the theme resources.
        /// </summary>
        static AudioRouting()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AudioRouting), new FrameworkPropertyMetadata(typeof(AudioRouting)));
        }

        /// <summary>
        /// The solo command is bound first. PrepareData then runs before InitializeComponent while
        /// Data is still null, so _Data is an empty collection and VerticalChannelDisplayChannelNos
        /// holds 0 to 63 before any XAML element exists.
        /// </summary>
        public AudioRouting()
        {
            CommandBindings.Add(
                        new CommandBinding(
                            Commands.ToggleSoloChannel,
                            ToggleSoloChannel_Executed, 
                            ToggleSoloChannel_CanExecute));

            PrepareData();

            InitializeComponent();
        }

        /// <summary>
        /// Always executable; the Executed handler itself ignores parameters that are not rows.
        /// </summary>
        private void ToggleSoloChannel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Solo is exclusive by default: turning a row on turns every other row off first. Holding
        /// Ctrl adds the row to the soloed set instead. Turning a row off touches only that row.
        /// Each IsSolo change raises RoutingChannel_PropertyChanged, which copies it to the
        /// matching Data item.
        /// </summary>
        private void ToggleSoloChannel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var routingChannel = e.Parameter as RoutingChannel;
            if (routingChannel == null)
            {
                return;
            }

            // Read from the keyboard state when the command runs, not from the event arguments.
            var isForceToggle = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control);

            if (routingChannel.IsSolo)
            {
                routingChannel.IsSolo = false;
            }
            else
            {
                if (!isForceToggle)
                {
                    // Example: with rows 0 and 3 soloed, invoking row 5 without Ctrl leaves only
                    // row 5 soloed; with Ctrl, rows 0, 3 and 5 are soloed.
                    _Data.ForEach(d => d.IsSolo = false);
                }

                routingChannel.IsSolo = true;
            }
        }

#region /----- UserControl Events -----/

        #region -) RoutingChannel_PropertyChanged

        /// <summary>
        /// Pushes mute and solo edits from a mirror row to the Data item at the same position,
        /// which relies on _Data and Data keeping the same order. Other property changes, such as
        /// ChannelNo, are not copied back. PrepareMeterChannels detaches this handler while it
        /// copies values in, so that copy does not echo back into Data.
        /// </summary>
        private void RoutingChannel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var routingChannel = sender as RoutingChannel;
            if (e.PropertyName == "IsMute")
            {
                var index = _Data.IndexOf(routingChannel);
                if (index < Data.Count)
                {
                    Data[index].IsMute = routingChannel.IsMute;
                }
            }
            else if (e.PropertyName == "IsSolo")
            {
                var index = _Data.IndexOf(routingChannel);
                if (index < Data.Count)
                {
                    Data[index].IsSolo = routingChannel.IsSolo;
                }
            }
        }

        #endregion -) RoutingChannel_PropertyChanged

#endregion /----- UserControl Events -----/

#region /----- Private Methods -----/

        #region -) RK_container

        /// <summary>
        /// Created on first read and cached in the static field below, so later reads return the
        /// same key instance.
        /// </summary>
        public static ResourceKey RK_container
        {
            get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(AudioRouting), @"RK_container")); }
        }

        private static ResourceKey _RK_container;


        public static ResourceKey RK_container_GENERIC
        {
            get { return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(AudioRouting), @"RK_container_GENERIC")); }
        }

        private static ResourceKey _RK_container_GENERIC;

        #endregion -) RK_container

        #region -) PrepareMeterChannels

        /// <summary>
        /// Reconciles _Data with Data in four passes: it adds missing rows, removes surplus rows,
        /// fits every row's Mapping list to VerticalChannelMax, then copies actualData's values row
        /// by row if actualData is given. The row count follows Data, not actualData.
        /// </summary>
        private void PrepareMeterChannels(ObservableCollection<Channel> actualData = null)
        {
            // Reuses the existing collection, so kept rows and their subscriptions survive.
            var newData = _Data ?? new ObservableCollection<RoutingChannel>();
            var channelCount = 0;

            // A null or empty Data leaves channelCount at 0, and the removal pass below then
            // deletes every row.
            if(channelCount == 0 && Data != null && Data.Count > 0)
            {
                channelCount = Data.Count;
            }

            // Starts at the current row count, so only missing rows are created.
            for (var i = newData.Count; i < channelCount; i++)
            {
                var routingChannel = new RoutingChannel();
                // New rows get a diagonal default: row i maps to input i, capped at the last
                // column. Example: with VerticalChannelMax 16, row 20 gets ChannelNo 15 and only
                // flag 15 set.
                routingChannel.ChannelNo = Math.Min(i, VerticalChannelMax - 1);
                routingChannel.DataChannelNo = null;

                for (var j = 0; j < VerticalChannelMax; j++)
                {
                    var mapping = new RoutingChannel.Mapping();
                    // The flag is set before the handler is attached, so building this default
                    // writes nothing to Data.
                    mapping.Mapped = (j == routingChannel.ChannelNo);
                    // Removing before adding keeps a handler from being attached twice if the same
                    // object passes through again.
                    mapping.PropertyChanged -= mapping_PropertyChanged;
                    mapping.PropertyChanged += mapping_PropertyChanged;
                    routingChannel.DataChannelMapped.Add(mapping);
                }

                routingChannel.PropertyChanged -= RoutingChannel_PropertyChanged;
                routingChannel.PropertyChanged += RoutingChannel_PropertyChanged;
                newData.Add(routingChannel);
            }

            for (var i = channelCount; i < newData.Count; i++)
            {
                // The post-decrement cancels the loop's increment, so each pass removes at index
                // channelCount until the count drops to it. Example: with 10 rows and channelCount
                // 8, index 8 is removed twice.
                newData.RemoveAt(i--);
            }

            foreach (var routingChannel in newData)
            {
                // Pads with unmapped flags that are subscribed like the initial ones; existing
                // flags keep their state.
                for (var i = routingChannel.DataChannelMapped.Count; i < VerticalChannelMax; i++)
                {
                    var mapping = new RoutingChannel.Mapping();
                    mapping.Mapped = false;
                    mapping.PropertyChanged -= mapping_PropertyChanged;
                    mapping.PropertyChanged += mapping_PropertyChanged;
                    routingChannel.DataChannelMapped.Add(mapping);
                }

                // The increment clause decrements and then increments, leaving i at
                // VerticalChannelMax. Each pass therefore removes the element at that index until
                // the list is exactly VerticalChannelMax long.
                for (var i = VerticalChannelMax; i < routingChannel.DataChannelMapped.Count; i--, i++)
                {
                    routingChannel.DataChannelMapped.RemoveAt(i);
                }
            }

            // Runs only for a replaced Data collection; the constructor and column-count rebuilds
            // pass null and leave row values as they were.
            if (actualData != null)
            {
                var dataCount = actualData.Count;

                for (var i = 0; i < newData.Count; i++)
                {
                    if (i < dataCount)
                    {
                        var channel = actualData[i];
                        var routingChannel = newData[i];
                        // Detached so copying IsMute and IsSolo does not write the same values
                        // back into Data.
                        routingChannel.PropertyChanged -= RoutingChannel_PropertyChanged;
                        routingChannel.IsActive = channel.IsActive;
                        routingChannel.IsMute = channel.IsMute;
                        routingChannel.IsSolo = channel.IsSolo;
                        routingChannel.ChannelNo = channel.ChannelNo;

                        // Setting DataChannelNo rewrites every Mapped flag. With these handlers
                        // still attached, each flag change would overwrite the bound channel's
                        // DataChannelNo in the middle of the copy.
                        foreach (RoutingChannel.Mapping mapping in routingChannel.DataChannelMapped)
                        {
                            mapping.PropertyChanged -= mapping_PropertyChanged;
                        }

                        // Reads the source item's base Channel.DataChannelNo and assigns it to the
                        // row's hiding property, whose setter sets flag i only when the list
                        // contains i.
                        routingChannel.DataChannelNo = channel.DataChannelNo;

                        foreach (RoutingChannel.Mapping mapping in routingChannel.DataChannelMapped)
                        {
                            mapping.PropertyChanged += mapping_PropertyChanged;
                        }

                        routingChannel.PropertyChanged += RoutingChannel_PropertyChanged;
                    }
                }

                // Rows past the end of actualData are reset through Clear.
                for (var i = actualData.Count; i < newData.Count; i++)
                {
                    newData[i].Clear();
                }
            }

            _Data = newData;
        }
        #endregion -) PrepareMeterChannels

        #region -) UpdateVisibleChannels

        /// <summary>
        /// A column count change reuses the full PrepareData path, which also rebuilds the paging
        /// list.
        /// </summary>
        private void UpdateVisibleChannels()
        {
            PrepareData();
        }
        #endregion -) UpdateVisibleChannels

        #region -) mapping_PropertyChanged

        /// <summary>
        /// Keeps each row single-input. Checking a flag unchecks the row's other flags and sets the
        /// Data item's DataChannelNo to a one-element list holding that flag's position; unchecking
        /// sets it to an empty list. A Mapping holds no link to its row, so the row is found by
        /// searching every row for this instance.
        /// </summary>
        private void mapping_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var mapping = sender as RoutingChannel.Mapping;
            if (e.PropertyName == "Mapped")
            {
                foreach(var d in _Data)
                {
                    var index = d.DataChannelMapped.IndexOf(mapping);
                    if (index >= 0)
                    {
                        if (mapping.Mapped)
                        {
                            // Unchecking the previously checked flag re-enters this handler and
                            // first writes an empty list to the Data item; the one-element list
                            // assigned after this loop overwrites it. Example: row 2 has flag 4
                            // set and flag 7 is checked, so Data[2] ends with { 7 }.
                            for (var i = 0; i < d.DataChannelMapped.Count; i++)
                            {
                                if (i != index)
                                {
                                    d.DataChannelMapped[i].Mapped = false;
                                }
                            }

                            // Only the bound item receives the new list; the mirror row's own
                            // DataChannelNo keeps its earlier value.
                            if (Data != null)
                            {
                                // The row's position in _Data is used as an index into Data. The
                                // mapping's position in the row is the input number stored.
                                Data[_Data.IndexOf(d)].DataChannelNo = new List<int>() { index };
                            }
                        }
                        else
                        {
                            if (!mapping.Mapped)
                            {
                                if (Data != null)
                                {
                                    // A new empty list each time, so the reference comparison in
                                    // Channel.DataChannelNo passes and raises a change.
                                    Data[_Data.IndexOf(d)].DataChannelNo = new List<int>();
                                }
                            }
                        }

                        // Each Mapping instance is created for and added to a single row, so the
                        // search stops at the first match.
                        break;
                    }
                }
            }
        }
        #endregion -) mapping_PropertyChanged

        #region -) RefreshPaging

        /// <summary>
        /// Example: PageNo 2 with PageSize 16 gives 32 to 47. Enumerable.Range throws for a
        /// negative PageSize.
        /// </summary>
        private void RefreshPaging()
        {
            VerticalChannelDisplayChannelNos = Enumerable.Range(PageNo * PageSize, PageSize).ToList();
        }
        #endregion -) RefreshPaging

        #region -) PrepareData

        /// <summary>
        /// Paging is refreshed before rows are rebuilt; the two steps share no state and are
        /// grouped so that every caller gets both.
        /// </summary>
        private void PrepareData(ObservableCollection<Channel> actualData = null)
        {
            RefreshPaging();
            PrepareMeterChannels(actualData);
        }
        #endregion -) PrepareData

#endregion /----- Private Methods -----/

#region /----- INotifyPropertyChanged -----/

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local so a subscriber detaching between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

#endregion /----- INotifyPropertyChanged -----/

#region /----- Resource Keys -----/

        /// <summary>
        /// Keys scoped to AudioRouting; resources must be defined under these exact names to be
        /// found.
        /// </summary>
        public static readonly ComponentResourceKey RK_VerticalChannelDisplay_DataTemplate = new ComponentResourceKey(typeof(AudioRouting), "RK_VerticalChannelDisplay_DataTemplate"); 
        public static readonly ComponentResourceKey RK_HorizontalChannelDisplayControlStyle = new ComponentResourceKey(typeof(AudioRouting), "RK_HorizontalChannelDisplayControlStyle"); 

#endregion /----- Resource Keys -----/

#region /----- Classes -----/

        #region -) __Class__ Channel

        /// <summary>
        /// Item type of Data: notifying fields for one output channel. Each setter raises
        /// PropertyChanged only when the value changes. DataChannelNo compares by reference, so
        /// editing a list in place raises nothing, while assigning a new list always does.
        /// </summary>
        public class Channel : ObjectWithApplyDefaultValue
        {
            private bool _IsMuteField;
            private bool _IsSoloField;
            private bool _IsActiveField;
            private object _ExtDataField;
            private int _ChannelNoField;
            private List<int> _DataChannelNoField;

            #region *) Property - IsMute

            [System.ComponentModel.DefaultValue(false)]
            public bool IsMute
            {
                get { return _IsMuteField; }
                set
                {
                    if (_IsMuteField == value)
                    {
                        return;
                    }

                    _IsMuteField = value;
                    OnPropertyChanged("IsMute");
                }
            }
            #endregion //*) Property - IsMute

            #region *) Property - IsSolo

            public bool IsSolo
            {
                get { return _IsSoloField; }
                set
                {
                    if (_IsSoloField == value)
                    {
                        return;
                    }

                    _IsSoloField = value;
                    OnPropertyChanged("IsSolo");
                }
            }
            #endregion //*) Property - IsSolo

            #region *) Property - IsActive

            public bool IsActive
            {
                get { return _IsActiveField; }
                set
                {
                    if (_IsActiveField == value)
                    {
                        return;
                    }

                    _IsActiveField = value;
                    OnPropertyChanged("IsActive");
                }
            }
            #endregion //*) Property - IsActive

            #region *) Property - ExtData

            public object ExtData
            {
                get { return _ExtDataField; }
                set
                {
                    if (Equals(_ExtDataField, value))
                    {
                        return;
                    }

                    _ExtDataField = value;
                    OnPropertyChanged("ExtData");
                }
            }
            #endregion //*) Property - ExtData

            #region *) Property - ChannelNo

            public int ChannelNo
            {
                get { return _ChannelNoField; }
                set
                {
                    if (_ChannelNoField == value)
                    {
                        return;
                    }

                    _ChannelNoField = value;
                    OnPropertyChanged("ChannelNo");
                }
            }
            #endregion //*) Property - ChannelNo

            #region *) Property - DataChannelNo

            /// <summary>
            /// Input numbers routed to this output; the matrix writes either a one-element list or
            /// an empty one.
            /// </summary>
            public List<int> DataChannelNo
            {
                get { return _DataChannelNoField; }
                set
                {
                    if (Equals(_DataChannelNoField, value))
                    {
                        return;
                    }

                    _DataChannelNoField = value;
                    OnPropertyChanged("DataChannelNo");
                }
            }
            #endregion //*) Property - DataChannelNo
        }
        #endregion -) __Class__ Channel

        #region -) __Class__ RoutingChannel

        /// <summary>
        /// Mirror row used by the matrix: adds one Mapping flag per input column and keeps those
        /// flags in step with its own DataChannelNo.
        /// </summary>
        public class RoutingChannel : Channel
        {
            private ObservableCollection<Mapping> _DataChannelMappedField;
            private List<int> _DataChannelNoField;

            #region *) Property - DataChannelMapped

            public ObservableCollection<Mapping> DataChannelMapped
            {
                get { return _DataChannelMappedField; }
                set
                {
                    if (Equals(_DataChannelMappedField, value))
                    {
                        return;
                    }

                    _DataChannelMappedField = value;
                    OnPropertyChanged("DataChannelMapped");
                }
            }
            #endregion //*) Property - DataChannelMapped

            #region *) Property - DataChannelNo

            /// <summary>
            /// Hides the base property with a separate field, so the value seen depends on the
            /// static type: code typed as Channel reads the base field. Assigning a new list
            /// re-derives every flag. Example: { 2 } on four flags gives false, false, true, false;
            /// null clears all of them.
            /// </summary>
            public new List<int> DataChannelNo
            {
                get { return _DataChannelNoField; }
                set
                {
                    if (Equals(_DataChannelNoField, value))
                    {
                        return;
                    }

                    _DataChannelNoField = value;
                    OnPropertyChanged("DataChannelNo");

                    for (var i = 0; i < DataChannelMapped.Count; i++)
                    {
                        DataChannelMapped[i].Mapped = _DataChannelNoField != null && _DataChannelNoField.Contains(i);
                    }
                }
            }
            #endregion //*) Property - DataChannelNo

            /// <summary>
            /// Starts empty; PrepareMeterChannels fills it to VerticalChannelMax entries.
            /// </summary>
            public RoutingChannel()
            {
                DataChannelMapped = new ObservableCollection<Mapping>();
            }

            /// <summary>
            /// Resets the row's flags and routing. The loop runs even when DataChannelNo was
            /// already null and its setter returned early without touching the flags, so every flag
            /// still ends false.
            /// </summary>
            public void Clear()
            {
                IsActive = false;
                IsMute = false;
                IsSolo = false;
                DataChannelNo = null;

                for (var i = 0; i < DataChannelMapped.Count; i++)
                {
                    DataChannelMapped[i].Mapped = DataChannelNo != null && DataChannelNo.Contains(i);
                }
            }

            #region -) __Class__ Mapping

            /// <summary>
            /// One check box cell holding a single notifying bool. It keeps no reference to its row
            /// or column; its position comes from its index in DataChannelMapped.
            /// </summary>
            public class Mapping : ObjectWithApplyDefaultValue
            {
                private bool _MappedField;

                #region *) Property - Mapped

                [System.ComponentModel.DefaultValue(false)]
                public bool Mapped
                {
                    get { return _MappedField; }
                    set
                    {
                        if (_MappedField == value)
                        {
                            return;
                        }

                        _MappedField = value;
                        OnPropertyChanged("Mapped");
                    }
                }
                #endregion //*) Property - Mapped
            }
            #endregion -) __Class__ Mapping
        }
        #endregion -) __Class__ RoutingChannel

#endregion /----- Classes -----/

#region /----- Command -----/

        #region -)[Commands]

        /// <summary>
        /// Holds the routed commands for the matrix; the control binds ToggleSoloChannel in its
        /// constructor.
        /// </summary>
        public class Commands
        {
            #region -)[RoutedUICommand] ToggleSoloChannel

            /// <summary>
            /// Gets or sets the ToggleSoloChannel property.
            /// </summary> 
            public static readonly RoutedUICommand ToggleSoloChannel = new RoutedUICommand("ToggleSoloChannel", "ToggleSoloChannel", typeof(Commands));
            #endregion -)[RoutedUICommand] ToggleSoloChannel
        }
        #endregion -)[Commands]

#endregion /----- Command -----/
    }

#region /----- Converters -----/

    #region -) __Class__ Margin_ScrollHorizontalPositionConverter

    /// <summary>
    /// Turns a horizontal scroll offset into a negative left margin, so content shifts left by the
    /// scrolled amount. Example: offset 120 gives Thickness(-120, 0, 0, 0). Only a boxed double is
    /// accepted; anything else, including a boxed int, gives a zero margin.
    /// </summary>
    public class Margin_ScrollHorizontalPositionConverter : IValueConverter
    {
        #region -) Convert

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var horizontalOffset = value as double?;
            if (horizontalOffset == null)
            {
                return new Thickness(0);
            }

            return new Thickness(-1 * horizontalOffset.Value, 0, 0, 0);
        }
        #endregion -) Convert

        #region -) ConvertBack

        /// <summary>
        /// One-way only; a binding that writes back through this converter gets
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion -) ConvertBack
    }
    #endregion -) __Class__ Margin_ScrollHorizontalPositionConverter

    #region -) __Class__ Margin_ScrollVerticalPositionConverter

    /// <summary>
    /// Vertical counterpart: offset 40 gives Thickness(0, -40, 0, 0), and non-double input gives a
    /// zero margin.
    /// </summary>
    public class Margin_ScrollVerticalPositionConverter : IValueConverter
    {
        #region -) Convert

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var verticalOffset = value as double?;
            if (verticalOffset == null)
            {
                return new Thickness(0);
            }

            return new Thickness(0, -1 * verticalOffset.Value, 0, 0);
        }
        #endregion -) Convert

        #region -) ConvertBack

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion -) ConvertBack
    }
    #endregion -) __Class__ Margin_ScrollVerticalPositionConverter

    #region -) __Class__ BOOL_CheckBoxEnableConverter

    /// <summary>
    /// Expects the row, the mapping and an int limit, in that order. A check box is enabled only
    /// when its mapping's position in the row is below the limit. Example: limit 8 enables
    /// positions 0 to 7 and disables 8 onward. Missing or wrongly typed inputs disable the box.
    /// </summary>
    public class BOOL_CheckBoxEnableConverter : IMultiValueConverter
    {
        #region -) Convert

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var direction = values[0] as AudioRouting.RoutingChannel;
            if (direction == null)
            {
                return false;
            }

            if (direction.DataChannelMapped.IsNullOrEmpty())
            {
                return false;
            }

            var mapping = values[1] as AudioRouting.RoutingChannel.Mapping;
            if (mapping == null)
            {
                return false;
            }

            var vertical = values[2] as int?;
            if (vertical == null)
            {
                return false;
            }

            var index = direction.DataChannelMapped.IndexOf(mapping);

            return (index < vertical);
        }
        #endregion -) Convert

        #region -) ConvertBack

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion -) ConvertBack
    }
    #endregion -) __Class__ BOOL_CheckBoxEnableConverter

    #region -) __Class__ STRING_CheckBoxTooltipConverter

    public class STRING_CheckBoxTooltipConverter : IMultiValueConverter
    {
        #region -) Convert

        /// <summary>
        /// Expects the row, the mapping and the owning control, in that order; the control supplies
        /// the format string.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var direction = values[0] as AudioRouting.RoutingChannel;
            if (direction == null)
            {
                //방향 자체가 없음.
                return null;
            }

            var mapping = values[1] as AudioRouting.RoutingChannel.Mapping;
            if (mapping == null)
            {
                //매핑 요소가 없음
                return null;
            }

            var converter = values[2] as AudioRouting;
            if (converter == null)
            {
                //변환기 자체가 없음
                return null;
            }

            var index = direction.DataChannelMapped.IndexOf(mapping);
            if (index < 0)
            {
                //매핑된 요소가 없을때
                return null;
            }

            // Example: with the default format, ChannelNo 2 and mapping position 5 give "Input 6
            // --> Output 3". A format without one of the tags keeps its text unchanged there.
            return converter.CheckBoxTooltipStringFormat
                    .Replace(AudioRouting.STRING_FORMAT_NAME_TAG__HORIZONTAL, (direction.ChannelNo + 1).ToString())
                    .Replace(AudioRouting.STRING_FORMAT_NAME_TAG__VERTICAL, (index + 1).ToString());
        }
        #endregion -) Convert

        #region -) ConvertBack

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion -) ConvertBack
    }
    #endregion -) __Class__ STRING_CheckBoxTooltipConverter

    #region -) __Class__ DataChannelMapped_Converter

    public class DataChannelMapped_Converter : IMultiValueConverter
    {
        #region -) Convert

        /// <summary>
        /// Picks one page of a row's mappings. The values are the row's Mapping list, a page index
        /// and a page width. Fewer than three values, an empty list, or a non-int index or width
        /// yields null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty() || values.Length < 3)
            {
                return null;
            }

            var dataChannelMapped = values[0] as ObservableCollection<AudioRouting.RoutingChannel.Mapping>;
            if (dataChannelMapped.IsNullOrEmpty())
            {
                return null;
            }

            var index = values[1] as int?;
            if (index == null)
            {
                return null;
            }

            var verticalChannelDisplayChannelNo = values[2] as int?;
            if (verticalChannelDisplayChannelNo == null)
            {
                return null;
            }

            // Example: index 2 with values[2] of 16 skips 32 mappings and then takes 16. The take
            // count is the page width.
            var start = index.Value * verticalChannelDisplayChannelNo.Value;
            var count = verticalChannelDisplayChannelNo.Value;

            // Returns a deferred Skip/Take sequence rather than a new collection; it is evaluated
            // when the target enumerates it, and a start beyond the end gives an empty sequence.
            return dataChannelMapped.Skip(start).Take(count);
        }
        #endregion -) Convert

        #region -) ConvertBack

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion -) ConvertBack
    }
    #endregion -) __Class__ DataChannelMapped_Converter

#endregion /----- Converters -----/
}
