/*
 * A WPF control that takes an object through CPLData and reads its segments and tracks at runtime
 * through dynamic. It flattens them into one ordered list of typed TimelineElement rows and stores
 * the total time. Replacing TimelineElements raises PropertyChanged, and the control's own handler
 * responds by rebuilding the templated TimelinePanel part, one template instance per row stacked
 * downward. The rebuild only happens once OnApplyTemplate has found that part, so OnApplyTemplate
 * also refreshes to catch up on data set earlier. ResourceKeys lets theme dictionaries supply the
 * row template, a brush pair per element type and the colour-tag styles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IXVELIO.DataTypeHandle;
using Xceed.Wpf.Toolkit;

namespace CommonControls.Controls.MainPlayer.PackageReader.PackageReaderTimelinePanel
{
    public partial class PackageReaderTimelinePanel : UserControl, INotifyPropertyChanged
    {
        public class ControlsName
        {
            
        }
	    public class Commands
	    {

	    }

        // models

        public class TimelineElement
        {
            /// <summary>
            /// Holds the dynamic source object as received; type tells the row template which kind
            /// of entry it is.
            /// </summary>
            public object data { get; set; }
            public TimelineElementType type { get; set; }
        }

        // constants

	    public static DateTime TimelinePanel_BaseOffset = new DateTime(2015, 1, 1);

        #region ======================== INotifyPropertyChanged

        /// <summary>
        /// Raised for both external bindings and the constructor's own handler, which rebuilds the
        /// panel on TimelineElements changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        static PackageReaderTimelinePanel()
        {
            // Makes WPF look up the default style keyed by this type, which supplies the template
            // that must contain the TP_items part.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PackageReaderTimelinePanel), new FrameworkPropertyMetadata(typeof(PackageReaderTimelinePanel)));
        }

        #region ======================== 常量


        /// <summary>
        /// An instance view of the static base offset for bindings; the converter adds element
        /// times to the same value, keeping both on one scale.
        /// </summary>
        public DateTime TimelinePanel_BeginDate => TimelinePanel_BaseOffset;


        TimeSpan totalTime = new TimeSpan();
        public TimeSpan TotalTime
        {
            get { return this.totalTime; }
            set
            {
                if (EqualityComparer<TimeSpan>.Default.Equals(this.totalTime, value)) return;
                this.totalTime = value;
                this.OnPropertyChanged(nameof(TotalTime));
            }
        }

        ObservableCollection<TimelineElement> timelineElements = new ObservableCollection<TimelineElement>();
        public ObservableCollection<TimelineElement> TimelineElements
        {
            get { return this.timelineElements; }
            set
            {
                // Only assigning a different collection instance triggers a rebuild; adding to or
                // removing from the current collection in place is not observed here.
                if (object.Equals(this.timelineElements, value)) return;
                this.timelineElements = value;
                this.OnPropertyChanged(nameof(TimelineElements));
            }
        }

        #endregion

        #region ======================== CPLData

        /// <summary>
        /// Defaults to null; every new value runs CPLDataPropertyChanged, including values set by
        /// bindings.
        /// </summary>
        public static readonly DependencyProperty CPLDataProperty = DependencyProperty.Register(nameof(CPLData), typeof(object), typeof(PackageReaderTimelinePanel), new PropertyMetadata(default(object), CPLDataPropertyChanged));

        private static void CPLDataPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = element as PackageReaderTimelinePanel;
            // Members are resolved at runtime, so a value lacking SegmentList, videos, audios,
            // subtitles or Video.TotalTimeInfo throws a binder exception when the property
            // changes.
            dynamic value = e.NewValue;
            // Setting null leaves the previous TotalTime and rows untouched.
            if (value == null) { return; }

            List<TimelineElement> allElements = new List<TimelineElement>();
            // The order here is the row order. For example, a root with two segments, where the
            // first has one video and two audios, gives root, SEGMENT, VIDEO, AUDIO, AUDIO, then
            // the second SEGMENT and its tracks.
            allElements.Add(new TimelineElement() { data = value, type = TimelineElementType.CPL });
            foreach (dynamic seg in value.SegmentList)
            {
                List<TimelineElement> elements = new List<TimelineElement>();
                elements.Add(new TimelineElement() { data = seg, type = TimelineElementType.SEGMENT });
                foreach (dynamic video in seg.videos)
                {
                    elements.Add(new TimelineElement() { data = video, type = TimelineElementType.VIDEO });
                }
                foreach (dynamic audio in seg.audios)
                {
                    elements.Add(new TimelineElement() { data = audio, type = TimelineElementType.AUDIO });
                }
                foreach (dynamic sub in seg.subtitles)
                {
                    elements.Add(new TimelineElement() { data = sub, type = TimelineElementType.SUBTITLE });
                }
                allElements.AddRange(elements);
            }
            // TotalTime is set before the rows are replaced, so it is already current when the
            // rebuild runs.
            ctrl.TotalTime = value.Video.TotalTimeInfo;
            // The new instance always differs from the old one, so the setter raises
            // PropertyChanged and the panel is rebuilt.
            ctrl.TimelineElements = allElements.ToObservableCollection();
        }
        [Bindable(true)]
        public object CPLData
        {
            get
            {
                return GetValue(CPLDataProperty);
            }
            set
            {
                // Bindings call SetValue directly and skip this wrapper, so only code that uses
                // the property raises the extra PropertyChanged for CPLData.
                if (object.Equals(CPLData, value)) return;
                SetValue(CPLDataProperty, value);
                this.OnPropertyChanged(nameof(CPLData));
            }
        }

        #endregion

	    #region ======================== Style Keys

        public static class ResourceKeys
        {
            /// <summary>
            /// Keys are scoped to the ResourceKeys type plus the member name, so theme XAML can
            /// define matching ComponentResourceKey entries.
            /// </summary>
            public static readonly ComponentResourceKey TimelineElementTemplate = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElementTemplate));

            public static readonly ComponentResourceKey TimelineElement_BackgroundBrush = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BackgroundBrush));
            public static readonly ComponentResourceKey TimelineElement_BorderBrush = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BorderBrush));

            public static readonly ComponentResourceKey TimelineElement_BackgroundBrush_CPL = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BackgroundBrush_CPL));
            public static readonly ComponentResourceKey TimelineElement_BorderBrush_CPL = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BorderBrush_CPL));

            public static readonly ComponentResourceKey TimelineElement_BackgroundBrush_SEGMENT = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BackgroundBrush_SEGMENT));
            public static readonly ComponentResourceKey TimelineElement_BorderBrush_SEGMENT = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BorderBrush_SEGMENT));

            public static readonly ComponentResourceKey TimelineElement_BackgroundBrush_VIDEO = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BackgroundBrush_VIDEO));
            public static readonly ComponentResourceKey TimelineElement_BorderBrush_VIDEO = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BorderBrush_VIDEO));

            public static readonly ComponentResourceKey TimelineElement_BackgroundBrush_AUDIO = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BackgroundBrush_AUDIO));
            public static readonly ComponentResourceKey TimelineElement_BorderBrush_AUDIO = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BorderBrush_AUDIO));

            public static readonly ComponentResourceKey TimelineElement_BackgroundBrush_SUBTITLE = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BackgroundBrush_SUBTITLE));
            public static readonly ComponentResourceKey TimelineElement_BorderBrush_SUBTITLE = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_BorderBrush_SUBTITLE));

            public static readonly ComponentResourceKey TimelineElement_ColorTagStackPanel_Style = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_ColorTagStackPanel_Style));
            public static readonly ComponentResourceKey TimelineElement_ColorTag_Style = new ComponentResourceKey(typeof(PackageReaderTimelinePanel.ResourceKeys), nameof(TimelineElement_ColorTag_Style));
        }

	    #endregion

        #region ======================== Enums

        public enum TimelineElementType
        {
            CPL,
            SEGMENT,
            VIDEO,
            AUDIO,
            SUBTITLE
        }

        #endregion

	    /// <summary>
	    /// The field name doubles as the template part name through nameof, so renaming it also
	    /// requires renaming the element in the template.
	    /// </summary>
	    private TimelinePanel TP_items;


	    public PackageReaderTimelinePanel()
	    {
		    // Subscribed before InitializeComponent so property changes made during initialisation
		    // already reach the handler.
		    this.PropertyChanged += PackageReaderTimelinePanel_PropertyChanged;
		    this.InitializeComponent();
	    }

	    public override void OnApplyTemplate()
	    {
		    // This is null when the template has no part by that name or it is not a
		    // TimelinePanel; the refresh then does nothing.
		    this.TP_items = this.GetTemplateChild(nameof(this.TP_items)) as TimelinePanel;
		    // Builds rows for elements assigned before the template was applied, since those
		    // earlier refreshes returned early.
		    this.RefreshTimelinePanel();
		    base.OnApplyTemplate();
	    }

	    private void PackageReaderTimelinePanel_PropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
		    switch (e.PropertyName)
		    {
			    case nameof(TimelineElements):
				    this.RefreshTimelinePanel();
				    break;
		    }
	    }

	    void RefreshTimelinePanel()
	    {
		    if (this.TP_items == null) { return; }

		    // Every refresh is a full rebuild: the old children are discarded and all rows are
		    // recreated in list order.
		    this.TP_items.Children.Clear();
		    for (int i = 0; i < this.TimelineElements.Count; i++)
		    {
			    PackageReaderTimelinePanel.TimelineElement element = this.TimelineElements[i];
			    // FindResource throws if no dictionary in scope defines the template key.
			    FrameworkElement ele = this.FindResource(PackageReaderTimelinePanel.ResourceKeys.TimelineElementTemplate) as FrameworkElement;
			    ele.DataContext = element;
			    // The row pitch is the template's height plus its bottom margin; for example,
			    // height 20 and bottom 4 give 24.
			    var eleHeight = ele.Height + ele.Margin.Bottom;
			    // Rows are positioned only by top margin, so row i sits at i times the pitch; at a
			    // pitch of 24, row 3 starts at 72.
			    ele.Margin = new Thickness(0, i * eleHeight, 0, 0);
			    this.TP_items.Children.Add(ele);
		    }
	    }

    }
}
