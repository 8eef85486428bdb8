/*
 * Volume slider control that keeps a level Value, a Min to Max range and an IsMute flag consistent
 * with each other and with a templated Slider named PART_Slider. Muting saves Value into
 * muteVolumeValue and drops Value to Min, and unmuting restores the saved level. Moving Value or
 * the slider to Min turns mute on, and moving it away turns mute off. Two flags prevent these
 * rules from feeding back into each other: setVolumeByMute marks a Value change caused by muting,
 * and setMuteFromCode marks an IsMute write made by the control itself. Each path resets its flag
 * after the change. Plain CLR properties such as ThumbHeight raise PropertyChanged through the
 * INotifyPropertyChanged members at the end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CommonControls.Controls.Volume
{
    /// <summary>
    /// Interaction logic for Volume.xaml
    /// </summary>
    public partial class Volume : UserControl, INotifyPropertyChanged
    {
        #region Private fields


        /// <summary>
        /// Template part names looked up in OnApplyTemplate. PART_Track is searched inside the
        /// slider's own template, not in this control's template.
        /// </summary>
        private const string PART_Slider = "PART_Slider";
        private const string PART_Track = "PART_Track";

        /// <summary>
        /// Set just before a mute-driven Value change so that the value handlers do not recompute
        /// IsMute from it. Both value handlers clear it after every change.
        /// </summary>
        private bool setVolumeByMute = false;

        /// <summary>
        /// Set while this control writes IsMuteProperty itself, so the IsMute callback leaves Value alone.
        /// </summary>
        private bool setMuteFromCode = false;

        /// <summary>
        /// Null until a template provides PART_Slider, and Value works without it.
        /// </summary>
        private Slider slider;
       
        #endregion

        #region Public properties

        private double thumbHeight;
        /// <summary>
        /// A CLR property, not a dependency property, so bindings see changes only through
        /// PropertyChanged. It is filled in from the thumb's measured height once the slider loads.
        /// </summary>
        public double ThumbHeight
        {
            get { return thumbHeight; }
            set
            {
                if (thumbHeight == value) return;
                thumbHeight = value;
                OnPropertyChanged("ThumbHeight");
            }
        }

        [Bindable(true)]
        public bool IsMute
        {
            get { return (bool)GetValue(IsMuteProperty); }
            set
            {
                if (IsMute == value) return;
                
                // Skips the work when muted with both the saved and current level at Min. Example:
                // dragging to Min sets the saved level to Min, and a later unmute request then
                // leaves IsMute true because there is no level to restore.
                if (!(IsMute && muteVolumeValue == Min && Value == Min))
                {
                    bool mute = value;
                    this.setVolumeByMute = true;

                    // Writes the dependency property with setMuteFromCode raised, so
                    // OnIsMutePropertyChanged returns at once and does not repeat the save and
                    // restore done here.
                    SetMuteFromCode(mute);

                    if (mute == true)
                    {
                        // Saves the current level before dropping to Min. Example: with Value
                        // -1200 the saved level becomes -1200 and Value becomes Min.
                        this.muteVolumeValue = Value;
                        this.Value = Min;
                    }
                    else
                    {
                        // No restore happens in this branch and Value does not change, so the flag
                        // is cleared here because no value handler would clear it.
                        if (muteVolumeValue == Min) //若从zero滑调至大于0
                        {
                            mute = true;
                            this.setVolumeByMute = false;
                        }
                        else if (this.muteVolumeValue != null)
                        {
                            // Restoring the saved level raises a Value change that sees
                            // setVolumeByMute and leaves IsMute false.
                            this.Value = (double)this.muteVolumeValue;
                        }
                    }
                }
                OnPropertyChanged("IsMute");
            }
        }

        [Bindable(true)]
        public double? muteVolumeValue
        {
            get { return (double?)GetValue(muteVolumeValueProperty); }
            set
            {
                if (muteVolumeValue == value) return;
                SetValue(muteVolumeValueProperty, value);
                OnPropertyChanged("muteVolumeValue");
            }
        }

        
        [Bindable(true)]
        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set
            {
                if (Max == value) return;
                SetValue(MaxProperty, value);
                OnPropertyChanged("Max");
            }
        }

        [Bindable(true)]
        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set
            {
                if (Min == value) return;
                SetValue(MinProperty, value);
                OnPropertyChanged("Min");
            }
        }

        /// <summary>
        /// Static callbacks required by the dependency property metadata. Each one forwards to the
        /// instance method on the changed Volume.
        /// </summary>
        private static void ValuePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            (element as Volume).OnValuePropertyChanged(e.NewValue);
        }

        /// <summary>
        /// The try/finally lowers the flag even if a change callback throws, so later external
        /// IsMute writes are not ignored.
        /// </summary>
        private void SetMuteFromCode(bool mute)
        {
            setMuteFromCode = true;
            try
            {
                SetValue(IsMuteProperty, mute);
            }
            finally
            {
                setMuteFromCode = false;
            }
        }

        private static void IsMutePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            (element as Volume).OnIsMutePropertyChanged((bool)e.NewValue);
        }

        /// <summary>
        /// Handles IsMute changes that did not come from this control, such as bindings, styles or
        /// direct SetValue calls.
        /// </summary>
        private void OnIsMutePropertyChanged(bool mute)
        {
            // Changes made by this control already keep Value in step.
            if (setMuteFromCode) return;

            if (mute)
            {
                // Same save-and-drop as the setter, but reached without the setter's checks.
                this.muteVolumeValue = Value;
                // The flag is raised only when Value will really change. The Value setter returns
                // early on an equal value, so a raised flag would otherwise stay set and swallow
                // the next real change.
                this.setVolumeByMute = Value != Min;
                this.Value = Min;
            }
            else if (this.muteVolumeValue != null && muteVolumeValue != Min)
            {
                // Same reasoning: no flag when the restored level already equals Value.
                this.setVolumeByMute = Value != muteVolumeValue;
                this.Value = (double)this.muteVolumeValue;
            }
            OnPropertyChanged("IsMute");
        }



        /// <summary>
        /// Runs for every Value change, whether from the setter, a binding or the slider.
        /// </summary>
        private void OnValuePropertyChanged(object value)
        {
            double newValue = (double)value;

            // A change not caused by muting decides the mute state. Reaching Min mutes, and any
            // other value unmutes. The saved level is left untouched here.
            if (!setVolumeByMute)
            {
                //设置IsMute属性
                if (newValue == Min)
                {
                    if (!IsMute) SetMuteFromCode(true);
                }
                else
                {
                    SetMuteFromCode(false);
                }
            }

            // Cleared after every change, so one mute-driven change consumes the flag.
            setVolumeByMute = false;
            //设置Slider的值
            if (slider != null)
            {
                // The handler is detached while pushing the value into the slider, so
                // slider_ValueChanged does not fire and write Value back.
                slider.ValueChanged -= slider_ValueChanged;
                slider.Value = newValue;
                slider.ValueChanged += slider_ValueChanged;
            }
        }


        /// <summary>
        /// Also set from slider_ValueChanged and restored by mute logic. The equality check stops
        /// repeated writes of the same level.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set
            {
                if (Value == value) return;
                SetValue(ValueProperty, value);
                OnPropertyChanged("Value");
            }
        }

        [Bindable(true)]
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set
            {
                if (Orientation == value) return;
                SetValue(OrientationProperty, value);
                OnPropertyChanged("Orientation");
            }
        }

        

        /// <summary>
        /// double? 
        /// </summary>
        public static readonly DependencyProperty muteVolumeValueProperty = DependencyProperty.Register("muteVolumeValue", typeof(double?), typeof(Volume),
            new PropertyMetadata((PropertyChangedCallback)null));


        #endregion


        #region Command

        /// <summary>
        /// Routed command bound in the constructor. Any command source inside the control can
        /// invoke it to flip IsMute.
        /// </summary>
        public static readonly RoutedUICommand CMD_MuteToggle = new RoutedUICommand("Mute/UnMute", "MuteToggle", typeof(Volume));


        #endregion

        #region Constructors

        public Volume()
        {
            // The binding is added before InitializeComponent, so command sources created by the
            // XAML can already find a handler.
            base.CommandBindings.Add(new CommandBinding(CMD_MuteToggle, MuteToggle_Executed));
            
            InitializeComponent();
            
            this.IsMute = false;
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Template parts are optional. Without a slider the control keeps its state but shows
            // no slider.
            this.slider = this.GetTemplateChild(Volume.PART_Slider) as Slider;

            if (slider == null) return;

            // Pushes the current level into the new slider before the handler is attached, so this
            // initial sync does not feed back into Value.
            slider.Value = this.Value;
            // Detaching first prevents a double subscription if the same slider instance is
            // returned again.
            slider.ValueChanged -= slider_ValueChanged;
            slider.ValueChanged += slider_ValueChanged;

            // The thumb only has a real ActualHeight after layout, so it is read on Loaded. A
            // ThumbHeight above zero is kept and not overwritten.
            slider.Loaded += (sender, e) =>
            {
                var track = slider.Template.FindName(PART_Track, slider) as System.Windows.Controls.Primitives.Track;
                var thumb = track.Thumb;
                if (this.ThumbHeight <= 0)
                    this.ThumbHeight = thumb.ActualHeight;
            };
        }

        
        //Slider 滑块滚动
        private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Runs only for user or slider-driven changes, because OnValuePropertyChanged detaches
            // this handler while it writes the slider.
            double newValue = slider.Value;

            if (!setVolumeByMute)
            {
                if (newValue == Min)
                {
                    if (!IsMute)
                    {
                        // Dragging down to Min stores Min as the saved level, so a later unmute
                        // has nothing to restore and stays at Min.
                        muteVolumeValue = Min;
                        SetMuteFromCode(true);
                    }
                }
                else
                {
                    SetMuteFromCode(false);
                }
            }

            // Cleared before Value is written, so OnValuePropertyChanged reevaluates mute from the
            // same value and reaches the same result.
            setVolumeByMute = false;
            // Forwards the slider position to Value. OnValuePropertyChanged then writes the slider
            // with this handler detached, so there is no loop.
            this.Value = slider.Value;

        }

        private void MuteToggle_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Goes through the CLR setter so that the save and restore logic there applies.
            IsMute = !IsMute;
        }

        
        #endregion

        #region ResourceKeys

        /// <summary>
        /// 容器
        /// </summary>
        public static ResourceKey RK_container
        {
            // Created on first access and then cached. Keys compare equal by type and id, so style
            // lookups by any instance match.
            get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(Volume), "RK_container")); }
        }
        private static ResourceKey _RK_container;

        /// <summary>
        /// 容器
        /// </summary>
        public static ResourceKey RK_container_GENERIC
        {
            get { return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(Volume), "RK_container_GENERIC")); }
        }
        private static ResourceKey _RK_container_GENERIC;

        public static ResourceKey RK_contentTemplate_horizontal
        {
            get { return _RK_contentTemplate_horizontal ?? (_RK_contentTemplate_horizontal = new ComponentResourceKey(typeof(Volume), "RK_contentTemplate_horizontal")); }
        }
        private static ResourceKey _RK_contentTemplate_horizontal;

        public static ResourceKey RK_contentTemplate_vertical
        {
            get { return _RK_contentTemplate_vertical ?? (_RK_contentTemplate_vertical = new ComponentResourceKey(typeof(Volume), "RK_contentTemplate_vertical")); }
        }
        private static ResourceKey _RK_contentTemplate_vertical;



        /// <summary>
        /// 滑块
        /// </summary>
        public static ResourceKey RK_slider
        {
            get { return _RK_slider ?? (_RK_slider = new ComponentResourceKey(typeof(Volume), "RK_slider")); }
        }
        private static ResourceKey _RK_slider;

        /// <summary>
        /// 滑块
        /// </summary>
        public static ResourceKey RK_slider_GENERIC
        {
            get { return _RK_slider_GENERIC ?? (_RK_slider_GENERIC = new ComponentResourceKey(typeof(Volume), "RK_slider_GENERIC")); }
        }
        private static ResourceKey _RK_slider_GENERIC;


        public static ResourceKey RK_tickBar_Height
        {
            get { return _RK_tickBar_Height ?? (_RK_tickBar_Height = new ComponentResourceKey(typeof(Volume), "RK_tickBar_Height")); }
        }
        private static ResourceKey _RK_tickBar_Height;

        public static ResourceKey RK_track_Radius
        {
            get { return _RK_track_Radius ?? (_RK_track_Radius = new ComponentResourceKey(typeof(Volume), "RK_track_Radius")); }
        }
        private static ResourceKey _RK_track_Radius;

        public static ResourceKey RK_trackBackground
        {
            get { return _RK_trackBackground ?? (_RK_trackBackground = new ComponentResourceKey(typeof(Volume), "RK_trackBackground")); }
        }
        private static ResourceKey _RK_trackBackground;

        public static ResourceKey RK_thumbBase
        {
            get { return _RK_thumbBase ?? (_RK_thumbBase = new ComponentResourceKey(typeof(Volume), "RK_thumbBase")); }
        }
        private static ResourceKey _RK_thumbBase;

        public static ResourceKey RK_thumb
        {
            get { return _RK_thumb ?? (_RK_thumb = new ComponentResourceKey(typeof(Volume), "RK_thumb")); }
        }
        private static ResourceKey _RK_thumb;

        public static ResourceKey RK_thumbIcon
        {
            get { return _RK_thumbIcon ?? (_RK_thumbIcon = new ComponentResourceKey(typeof(Volume), "RK_thumbIcon")); }
        }
        private static ResourceKey _RK_thumbIcon;

        public static ResourceKey RK_slider_IncreaseButton
        {
            get { return _RK_slider_IncreaseButton ?? (_RK_slider_IncreaseButton = new ComponentResourceKey(typeof(Volume), "RK_slider_IncreaseButton")); }
        }
        private static ResourceKey _RK_slider_IncreaseButton;

        public static ResourceKey RK_slider_DecreaseButton
        {
            get { return _RK_slider_DecreaseButton ?? (_RK_slider_DecreaseButton = new ComponentResourceKey(typeof(Volume), "RK_slider_DecreaseButton")); }
        }
        private static ResourceKey _RK_slider_DecreaseButton;


        public static ResourceKey RK_track_ThumbMargin
        {
            get { return _RK_track_ThumbMargin ?? (_RK_track_ThumbMargin = new ComponentResourceKey(typeof(Volume), "RK_track_ThumbMargin")); }
        }
        private static ResourceKey _RK_track_ThumbMargin;

        public static ResourceKey RK_track_ProgressPadding
        {
            get { return _RK_track_ProgressPadding ?? (_RK_track_ProgressPadding = new ComponentResourceKey(typeof(Volume), "RK_track_ProgressPadding")); }
        }
        private static ResourceKey _RK_track_ProgressPadding;

        public static ResourceKey RK_track_ProgressRadius
        {
            get { return _RK_track_ProgressRadius ?? (_RK_track_ProgressRadius = new ComponentResourceKey(typeof(Volume), "RK_track_ProgressRadius")); }
        }
        private static ResourceKey _RK_track_ProgressRadius;

        /// <summary>
        /// 切换静音按钮样式
        /// </summary>
        public static ResourceKey RK_btnToggle
        {
            get { return _RK_btnToggle ?? (_RK_btnToggle = new ComponentResourceKey(typeof(Volume), "RK_btnToggle")); }
        }
        private static ResourceKey _RK_btnToggle;

        public static ResourceKey RK_btnToggle_GENERIC
        {
            get { return _RK_btnToggle_GENERIC ?? (_RK_btnToggle_GENERIC = new ComponentResourceKey(typeof(Volume), "RK_btnToggle_GENERIC")); }
        }
        private static ResourceKey _RK_btnToggle_GENERIC;
                
        #endregion


        #region INotifyPropertyChanged Members
        /// <summary>
        /// The backing delegate for the explicit PropertyChanged accessors. Delegate.Combine and
        /// Delegate.Remove build a new delegate on each subscribe and unsubscribe.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Every IsMute change, from the setter or from outside, passes through
        /// IsMutePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IsMuteProperty = DependencyProperty.Register("IsMute", typeof(bool), typeof(Volume),
    new PropertyMetadata(false, IsMutePropertyChanged));

        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double), typeof(Volume),
    new PropertyMetadata(0D));

        /// <summary>
        /// Default range: Min -4800 and Max 0, with Value starting at 0, the top of that range.
        /// </summary>
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double), typeof(Volume),
            new PropertyMetadata(-4800.0));

        /// <summary>
        /// Every Value write, including bindings and animations, reaches OnValuePropertyChanged
        /// through this callback.
        /// </summary>
        public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Volume),
    new PropertyMetadata(0D, ValuePropertyChanged));


        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(Volume),
            new PropertyMetadata(Orientation.Horizontal));


        public event PropertyChangedEventHandler PropertyChanged
        {
            //添加/挂钩
            add { propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(propertyChanged, value); }
            //收回/去钩
            remove { propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(propertyChanged, value); }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate first, so an unsubscribe between the null check and the call
            // cannot leave a null reference.
            PropertyChangedEventHandler handler = propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members

    }
}
