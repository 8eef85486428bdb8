/*
 * Shows a QuameRo report in a templated control and lets the user jump the player to the frames it
 * lists. Two one-way value converters turn a QuameRoMarker's entry into a description line and a
 * timecode range for display. ResourceKeys gives XAML lookup keys for alert brushes and icons. The
 * QuameRoReport control binds two routed commands in its constructor and, once its template is
 * applied, hooks double-click on the grid part named PART_DataGrid. The commands and the
 * double-click all end in GoToFrameNo, which pauses the shared AXPlayerController and seeks to the
 * entry's start or end frame when that frame is known.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.QuameRo;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Network;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.QuameRo
{
	/// <summary>
	/// Builds "type (typeId) [location] " followed by a new line and the details. For example, type
	/// "Audio", typeId 3 and location "L1" give "Audio (3) [L1] " with the details on the next
	/// line. The bracket part is dropped when location is null or empty, and a value that is not a
	/// QuameRoMarker yields null.
	/// </summary>
	public class STRING_QuameRoMarkerDescription_Converter : IValueConverter
	{
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Code.MainPlayer.Marker.QuameRoMarker marker = value as Code.MainPlayer.Marker.QuameRoMarker;
            if (marker == null) return null;

            var v = marker.entry;
            return v.type + " (" + v.typeId.ToString() + ") "
                + (v.location.IsNullOrEmpty() ? "" : ("[" + v.location + "] "))
                + Environment.NewLine + v.details;
        }

        /// <summary>
        /// Display only: converting back throws, so bindings using this converter must stay
        /// one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Joins the start and end display strings with " - " only when the start contributed text. If
    /// only the end exists it appears alone, and with neither timecode the result is an empty
    /// string rather than null.
    /// </summary>
    public class STRING_QuameRoMarkerTimecode_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Code.MainPlayer.Marker.QuameRoMarker marker = value as Code.MainPlayer.Marker.QuameRoMarker;
            if (marker == null) return null;

            var v = marker.entry;
            string res = "";
            if (v.startTimecode != null)
            {
                res += v.startTimecode.getDisplayString;
            }
            if (v.endTimecode != null)
            {
                res += (res.IsNullOrEmpty() ? "" : " - ") + v.endTimecode.getDisplayString;
            }
            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Keys are typed to this class, so themes can supply info, warning and reject brushes and
    /// icons under these names.
    /// </summary>
    public static class ResourceKeys
    {
        public static readonly ComponentResourceKey Brush_Alert_Info = new ComponentResourceKey(typeof(ResourceKeys), "Brush_Alert_Info");
        public static readonly ComponentResourceKey Brush_Alert_Warning = new ComponentResourceKey(typeof(ResourceKeys), "Brush_Alert_Warning");
        public static readonly ComponentResourceKey Brush_Alert_Reject = new ComponentResourceKey(typeof(ResourceKeys), "Brush_Alert_Reject");
        public static readonly ComponentResourceKey Icon_Alert_Info = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Alert_Info");
        public static readonly ComponentResourceKey Icon_Alert_Warning = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Alert_Warning");
        public static readonly ComponentResourceKey Icon_Alert_Reject = new ComponentResourceKey(typeof(ResourceKeys), "Icon_Alert_Reject");
    }

    public partial class QuameRoReport : UserControl
    {
        /// <summary>
        /// OnApplyTemplate looks up the template part by this name.
        /// </summary>
        public class ControlsName
        {
            public const string PART_DataGrid = "PART_DataGrid";
        }

        public class Commands
        {
            /// <summary>
            /// Both commands expect a DataEntry as their parameter; any other parameter is ignored
            /// by the handlers.
            /// </summary>
            public static RoutedUICommand GoToStartFrameNo = new RoutedUICommand("GoToStartFrameNo", "GoToStartFrameNo", typeof(Commands));
            public static RoutedUICommand GoToEndFrameNo = new RoutedUICommand("GoToEndFrameNo", "GoToEndFrameNo", typeof(Commands));
        }

        private DataGrid dataGrid;

        /// <summary>
        /// Makes the control pick up the default style keyed to its own type, which is where the
        /// template holding PART_DataGrid is expected to come from.
        /// </summary>
        static QuameRoReport()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuameRoReport), new FrameworkPropertyMetadata(typeof(QuameRoReport)));
        }

        public QuameRoReport()
        {
            // Bound on the control itself, so either command raised by an element inside it routes
            // up to these handlers.
            this.CommandBindings.Add(new CommandBinding(Commands.GoToStartFrameNo, GoToStartFrameNo_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.GoToEndFrameNo, GoToEndFrameNo_Executed));
            this.InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            // GetTemplateChild yields null when the template lacks the part; double-click
            // navigation is then simply not wired.
            this.dataGrid = this.GetTemplateChild(ControlsName.PART_DataGrid) as DataGrid;
            if (this.dataGrid != null)
            {
                // Removing before adding keeps a single subscription when the same grid comes
                // through a repeated template application.
                this.dataGrid.MouseDoubleClick -= DataGrid_MouseDoubleClick;
                this.dataGrid.MouseDoubleClick += DataGrid_MouseDoubleClick;
            }
            base.OnApplyTemplate();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A selected item that is not a DataEntry becomes null through the cast, and
            // GoToFrameNo then returns without seeking.
            if (this.dataGrid.SelectedItem == null) return;
            this.GoToFrameNo(this.dataGrid.SelectedItem as DataEntry);
        }

        private void GoToStartFrameNo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DataEntry entry = e.Parameter as DataEntry;
            if (entry == null) return;
            this.GoToFrameNo(entry);
        }

        private void GoToEndFrameNo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DataEntry entry = e.Parameter as DataEntry;
            if (entry == null) return;
            this.GoToEndFrameNo(entry);
        }

        private void GoToEndFrameNo(DataEntry entry)
        {
            this.GoToFrameNo(entry, true);
        }

        /// <summary>
        /// The flag picks endFrameNo over startFrameNo. An entry whose chosen frame is null leaves
        /// the player untouched, and the player is only paused when a frame is known.
        /// </summary>
        private void GoToFrameNo(DataEntry entry, bool goToEndFrameNo = false)
        {
            if (entry == null) return;
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            long? frameNo = goToEndFrameNo ? entry.endFrameNo : entry.startFrameNo;
            if (frameNo.HasValue)
            {
                axPlayerController.PauseAndGoToPosition(frameNo.Value);
            }
        }
    }
}
