/*
 * Supplies the row model behind the InstantMessaging annotation grid and the WPF converters its
 * bindings use to turn annotation data into text, brushes, images, flags and lookup results.
 * ProjectAnnotation holds one row's values and raises PropertyChanged only when a setter receives
 * a different value, so bound cells refresh without redundant notifications. The converters keep
 * no state between calls; most return a fixed fallback (the string "0", a default brush, null or
 * the undefined-detection marker) when a bound input is unset or null. Ten ConvertBack methods
 * throw, so those converters suit one-way bindings only, while the two byte-array converters
 * return Binding.DoNothing.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Dialog.Chat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{

    public partial class InstantMessaging : UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector, INotifyPropertyChanged
    {
        #region Classes
        #region ProjectAnnotation
        public partial class ProjectAnnotation : INotifyPropertyChanged
        {
            /// <summary>
            /// Last frame of the annotation. Each property in this class follows the same pattern:
            /// the setter stores the value and notifies only when it differs, so assigning the
            /// current value again raises no PropertyChanged.
            /// </summary>
            public long frameNumber_end
            {
                get
                {
                    return mframeNumber_end;
                }

                set
                {
                    if (this.mframeNumber_end != value)
                    {
                        this.mframeNumber_end = value;

                        this.OnPropertyChanged("frameNumber_end");
                    }
                }
            }
            /// <summary>
            /// string.Equals here is an ordinal, case-sensitive comparison, so "a" to "A" notifies
            /// while null to null does not.
            /// </summary>
            public string start
            {
                get
                {
                    return mstart;
                }

                set
                {
                    if (!string.Equals(this.mstart, value))
                    {
                        this.mstart = value;

                        this.OnPropertyChanged("start");
                    }
                }
            }
            public string end
            {
                get
                {
                    return mend;
                }

                set
                {
                    if (!string.Equals(this.mend, value))
                    {
                        this.mend = value;

                        this.OnPropertyChanged("end");
                    }
                }
            }
            public string duration
            {
                get
                {
                    return mduration;
                }

                set
                {
                    if (!string.Equals(this.mduration, value))
                    {
                        this.mduration = value;

                        this.OnPropertyChanged("duration");
                    }
                }
            }
            /// <summary>
            /// Stored as given; nothing in this class changes it, so callers that read or clear
            /// messages must set it themselves.
            /// </summary>
            public int unreadMessages
            {
                get
                {
                    return munreadMessages;
                }

                set
                {
                    if (this.munreadMessages != value)
                    {
                        this.munreadMessages = value;

                        this.OnPropertyChanged("unreadMessages");
                    }
                }
            }
            public int priority
            {
                get
                {
                    return mpriority;
                }

                set
                {
                    if (this.mpriority != value)
                    {
                        this.mpriority = value;

                        this.OnPropertyChanged("priority");
                    }
                }
            }

            /// <summary>
            /// object.Equals returns true for the same reference, so reassigning the same
            /// DataDetection instance raises nothing, even if its list was changed in place.
            /// </summary>
            public Annotation.DataDetection dataDetections
            {
                get
                {
                    return mdataDetections;
                }

                set
                {
                    if (!object.Equals(this.mdataDetections, value))
                    {
                        this.mdataDetections = value;

                        this.OnPropertyChanged("dataDetections");
                    }
                }
            }

            /// <summary>
            /// Kept apart from dataDetections and never recomputed from it here, so whoever sets
            /// dataDetections must also update this count if the two should agree.
            /// </summary>
            public int CountDataDetections
            {
                get
                {
                    return mCountDataDetections;
                }

                set
                {
                    if (this.mCountDataDetections != value)
                    {
                        this.mCountDataDetections = value;

                        this.OnPropertyChanged("CountDataDetections");
                    }
                }
            }

            public bool Edited
            {
                get
                {
                    return mEdited;
                }
                set
                {
                    if (this.mEdited != value)
                    {
                        this.mEdited = value;

                        this.OnPropertyChanged("Edited");
                    }
                }
            }

            /// <summary>
            /// Only replacing the ChatHistory instance notifies; changes made inside the existing
            /// history do not raise PropertyChanged from this object.
            /// </summary>
            public ChatHistory QCMessages
            {
                get
                {
                    return mQCMessages;
                }

                set
                {
                    if (!object.Equals(this.mQCMessages, value))
                    {
                        this.mQCMessages = value;

                        this.OnPropertyChanged("QCMessages");
                    }
                }
            }

            public ExtendedTCDisplay extendedTC
            {
                get
                {
                    return mextendedTC;
                }

                set
                {
                    if (!object.Equals(this.mextendedTC, value))
                    {
                        this.mextendedTC = value;

                        this.OnPropertyChanged("extendedTC");
                    }
                }
            }

            public Annotation.ANNOTATION_TYPE type
            {
                get
                {
                    return mtype;
                }

                set
                {
                    if (this.mtype != value)
                    {
                        this.mtype = value;

                        this.OnPropertyChanged("type");
                    }
                }
            }

            /// <summary>
            /// The attribute targets the event's backing field, so serializing an annotation with a
            /// formatter that honours NonSerialized skips the list of subscribers.
            /// </summary>
            [field: NonSerialized()]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Setters pass their own names as string literals, so renaming a property without
            /// updating its literal leaves bindings on the new name un-notified.
            /// </summary>
            public virtual void OnPropertyChanged(string propertyName)
            {
                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            /// <summary>
            /// Backing fields start at the CLR defaults: zero for the numbers, false for mEdited
            /// and null for every reference, so start, end and duration read as null until set.
            /// </summary>
            private long mframeNumber_end;
            private string mstart;
            private string mend;
            private string mduration;
            private int munreadMessages;
            private int mpriority;
            private Annotation.DataDetection mdataDetections;
            private int mCountDataDetections;
            private bool mEdited;
            private ChatHistory mQCMessages;
            private ExtendedTCDisplay mextendedTC;
            private Annotation.ANNOTATION_TYPE mtype;
        }
        #endregion
        #region Checked
        public partial class Checked
        {
            /// <summary>
            /// Pairs an ID with a selection flag; both are plain auto-properties with no change
            /// notification, so a binding won't see later edits.
            /// </summary>
            public int ID { get; set; }
            public Boolean select { get; set; }
        }
        #endregion
        /// <summary>
        /// Members take implicit values 0 to 3 in declaration order, so inserting a member shifts
        /// the numeric value of those after it.
        /// </summary>
        public enum AnnotationTabHeaderDisplayMode
        {
            FRAMES,
            TC,
            CTC,
            TIME
        }
        #endregion
        #region Enumerations
        // EDIT_TIMING_RESULT is declared in InstantMessaging.cs.
        #endregion


        #region Edit annotation
        // eRecalculateMode is declared in InstantMessaging.AnnotationsGrid.xaml.cs.
        /// <summary>
        /// The numbers are grid column positions, and they start at 1. Reordering the columns in
        /// XAML must be matched here.
        /// </summary>
        private enum CellColumnIndex
        {
            preview = 1,
            priority = 2,
            count = 3,
            data_detection = 4,
            start = 5,
            end = 6,
            duration = 7
        };
        #endregion
    }
    #region Infobulle annotations
    #region DataDetectionCountConverter
    /// <summary>
    /// values[0] is expected to map detection types to counts and values[1] is the row's
    /// DataDetection. Only the first entry of the row's DataDetectionList is looked up. Example:
    /// map {"X": 3} with list ["X", "Y"] returns "3"; list ["Z"] returns "1"; an empty or null
    /// list, or a wrong number of inputs, returns "0". The result is always a string, for tooltip
    /// text.
    /// </summary>
    public class DataDetectionCountConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both inputs must be present and real; during binding setup either may still be
            // UnsetValue, which falls through to "0".
            if (values.Length == 2 &&
                values[0] != DependencyProperty.UnsetValue && values[0] != null
                && values[1] != DependencyProperty.UnsetValue && values[1] != null)
            {
                Dictionary<string, int> dicAllDetections = values[0] as Dictionary<string, int>;
                Annotation.DataDetection detectionPacket = values[1] as Annotation.DataDetection;
                // If values[0] is not a Dictionary<string, int>, the as-cast yields null and
                // ContainsKey throws; the catch swallows that, so such input also ends with "0".
                try
                {
                    if (detectionPacket != null && detectionPacket.DataDetectionList != null && detectionPacket.DataDetectionList.Count > 0)
                    {
                        // Check if the detection is in the dictionary
                        if (dicAllDetections.ContainsKey(detectionPacket.DataDetectionList[0]))
                        {
                            // Get the count of this detections
                            int count = dicAllDetections[detectionPacket.DataDetectionList[0]];

                            // Return this count AS string for the infobulle
                            return count.ToString();
                        }
                        else
                        {
                            // No detections of this type, return 1.
                            return "1";
                        }
                    }
                }
                catch (Exception)
                {
                    // No related data detection - will occur, ignore
                }
            }


            // Return zero
            return "0";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
    #endregion
    #region Binding converters
    /// <summary>
    /// Maps a true flag to "Red" and anything else to "Transparent". The result is a colour name
    /// string, not a Brush.
    /// </summary>
    public class DurationInvalidConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string background = "Transparent";
            // null gives Transparent; otherwise Convert.ToBoolean decides, so a bool true or the
            // string "True" yields Red, while a string it can't parse throws out of this method.
            if (value != null && System.Convert.ToBoolean(value))
            {
                background = "Red";
            }
            return background;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #region ByteArrayToImageConverter
    /// <summary>
    /// Decodes an image byte array into a frozen BitmapImage; null, empty or undecodable input
    /// gives null, so the bound Image simply shows nothing.
    /// </summary>
    public class ByteArrayToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            byte[] png_bytes = value as byte[];
            if (png_bytes != null && png_bytes.Length > 0)
            {
                try
                {
                    // Create the result
                    BitmapImage result = new BitmapImage();
                    using (MemoryStream memoryStream = new MemoryStream(png_bytes))
                    {
                        result.BeginInit();
                        // OnLoad makes EndInit read the whole stream at once; without it, decoding
                        // could be deferred until after the using block has disposed the
                        // MemoryStream.
                        result.CacheOption = BitmapCacheOption.OnLoad;
                        result.StreamSource = memoryStream;
                        result.EndInit();
                    }
                    // Freezing makes the bitmap read-only and usable from threads other than the
                    // one that created it.
                    result.Freeze();

                    return result;
                }
                catch
                {
                    // Ignore errors from bad images...
                }
            }

            return null;
        }

        /// <summary>
        /// DoNothing tells the binding engine to leave the source untouched, so an edited image
        /// never writes back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }
    }
    #endregion
    #region ByteArrayHasContentConverter
    /// <summary>
    /// Reports whether a byte array is non-null and non-empty. A string ConverterParameter adjusts
    /// the output: any case-insensitive "Invert" flips the result, and "Visibility" returns
    /// Visible/Collapsed instead of a bool. Example: parameter "InvertVisibility" with an empty
    /// array gives hasContent false, inverted to true, returned as Visible. A non-string parameter
    /// is ignored.
    /// </summary>
    public class ByteArrayHasContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool hasContent;

            // if value is a byte array with non-zero length, then this byte array has content ;)
            byte[] bytes = value as byte[];
            hasContent = (bytes != null && bytes.Length > 0);

            // Examine parameter (must be a string to be of any use)
            string parameterString = parameter as string;

            // Do we need to invert result?
            bool invertResult = (parameterString != null && parameterString.IndexOf("Invert", StringComparison.OrdinalIgnoreCase) >= 0);

            // Output required as a Visibility value?
            bool visibilityRequired = (parameterString != null && parameterString.IndexOf("Visibility", StringComparison.OrdinalIgnoreCase) >= 0);

            // Update final bool
            bool bReturnBool = invertResult ? !hasContent : hasContent;
            if (visibilityRequired)
            {
                return bReturnBool ? Visibility.Visible : Visibility.Collapsed;
            }

            return bReturnBool;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }
    }
    #endregion
    #region HasAnnotationConverter
    /// <summary>
    /// True only for a non-empty ObservableCollection of Annotation; any other type, including a
    /// List, yields false. A binding on the collection itself re-runs only when a different
    /// instance is supplied, not when items are added or removed.
    /// </summary>
    public class HasAnnotationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ObservableCollection<CommonControls.Code.MainPlayer.Data.Annotation> annotations = value as ObservableCollection<CommonControls.Code.MainPlayer.Data.Annotation>;
            if (annotations != null)
            {
                return (annotations.Count > 0);
            }

            return false;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
    #region AnnotationPriorityColorConverter
    /// <summary>
    /// values[0] is the priority and values[1] the list of ColorCode entries. The brush takes the
    /// colour of the first entry whose value equals the priority, so with duplicate values the
    /// earliest wins; no match gives black. A new brush is created on every call.
    /// </summary>
    public class AnnotationPriorityColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue || values[0] == null || values[1] == null)
            {
                // While either input is missing, the brush comes from
                // InstantMessaging.GetPriorityColorBrush, called with the number of entries in
                // WorkspaceDetails.Settings.colorCodes.
                return InstantMessaging.GetPriorityColorBrush(WorkspaceDetails.Settings.colorCodes.Count);
            }

            // Get the the color for the corresponding priority
            List<WorkspaceDetails.Settings.ColorCode> availableColorCodes = values[1] as List<WorkspaceDetails.Settings.ColorCode>;
            // Convert.ToInt32 accepts boxed numbers and numeric strings, so a priority bound as
            // "2" matches a ColorCode with value 2.
            int priority = System.Convert.ToInt32(values[0]);
            WorkspaceDetails.Settings.ColorCode colorCode = availableColorCodes.FirstOrDefault<WorkspaceDetails.Settings.ColorCode>(cc => cc.value == priority);
            if (null != colorCode)
            {
                return new SolidColorBrush() { Color = colorCode.color };
            }

            return new SolidColorBrush(Colors.Black);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
    #region AnnotationPriorityForeColorConverter
    /// <summary>
    /// Chooses black or white text for a row, using the same priority lookup as
    /// AnnotationPriorityColorConverter so the text contrasts with that row's background. When an
    /// input is missing or no ColorCode matches, the text is white.
    /// </summary>
    public class AnnotationPriorityForeColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool bUseFallback = false;

            // Check correctness
            if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue && values[0] != null && values[1] != null && !bUseFallback)
            {
                // Get the the color for the corresponding priority
                List<WorkspaceDetails.Settings.ColorCode> availableColorCodes = values[1] as List<WorkspaceDetails.Settings.ColorCode>;
                int priority = System.Convert.ToInt32(values[0]);
                WorkspaceDetails.Settings.ColorCode colorCodeFromAnnotation = availableColorCodes.FirstOrDefault<WorkspaceDetails.Settings.ColorCode>(cc => cc.value == priority);
                if (colorCodeFromAnnotation != null)
                {
                    return new SolidColorBrush() { Color = IdealTextColor(colorCodeFromAnnotation.color) };
                }
            }

            return new SolidColorBrush(Colors.White);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Computes luma as 0.299R + 0.587G + 0.114B, rounded to an int, and picks white when 255
        /// minus luma is at least 105, that is when luma is 150 or lower. Example: yellow
        /// (255,255,0) gives 226, 255-226 = 29, so black; navy (0,0,128) gives 15, so white. Alpha
        /// is ignored.
        /// </summary>
        private static Color IdealTextColor(Color bg)
        {
            int nThreshold = 105;
            int bgDelta = System.Convert.ToInt32((bg.R * 0.299) + (bg.G * 0.587) + (bg.B * 0.114));
            if (255 - bgDelta >= nThreshold)
            {
                // Builds a WPF Color from the components of System.Drawing.Color.White, giving
                // opaque white; the black branch below does the same for black.
                return Color.FromArgb(System.Drawing.Color.White.A, System.Drawing.Color.White.R, System.Drawing.Color.White.G, System.Drawing.Color.White.B);
            }
            return Color.FromArgb(System.Drawing.Color.Black.A, System.Drawing.Color.Black.R, System.Drawing.Color.Black.G, System.Drawing.Color.Black.B);
        }
    }
    #endregion
    #region PriorityDescriptionConverter
    /// <summary>
    /// Ignores the bound value: the priority comes from ConverterParameter and descriptions from
    /// the controller's current workspace at call time. Example: parameter "2" converts to 2 and
    /// returns the description of the first entry with value 2. A null parameter, no current
    /// workspace or no match returns null. Since nothing bound changes when the workspace does, the
    /// text is not refreshed on its own.
    /// </summary>
    public class PriorityDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                return null;
            }

            int priority = System.Convert.ToInt32(parameter);

            // Get all defined priority
            WorkspaceDetails currentWorkspace = AXPlayerController.Instance(null, false, null).annotations.currentWorkspace;
            if (currentWorkspace == null)
            {
                return null;
            }

            // Try to get description for this priority
            WorkspaceDetails.Settings.ColorCode colorCode = currentWorkspace.WorkspaceSettings.colorCodesDescriptions.FirstOrDefault<WorkspaceDetails.Settings.ColorCode>(cc => cc.value == priority);
            if (colorCode != null)
            {
                return colorCode.description;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
    #region PriorityDescriptionTooltipConverter
    /// <summary>
    /// Multi-binding variant of PriorityDescriptionConverter: values[0] is the priority and
    /// values[1] the list of described ColorCode entries. Missing inputs or no match give "priority
    /// not yet defined"; a match returns its description as stored, even when that is null.
    /// </summary>
    public class PriorityDescriptionTooltipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool bUseFallback = false;
            string description = "priority not yet defined";

            // Check correctness
            if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue && values[0] != null && values[1] != null && !bUseFallback)
            {
                // Get the the color for the corresponding priority
                List<WorkspaceDetails.Settings.ColorCode> availableColorCodesDescriptions = values[1] as List<WorkspaceDetails.Settings.ColorCode>;
                int priority = System.Convert.ToInt32(values[0]);
                WorkspaceDetails.Settings.ColorCode colorCodeFromAnnotation = availableColorCodesDescriptions.FirstOrDefault<WorkspaceDetails.Settings.ColorCode>(cc => cc.value == priority);
                if (colorCodeFromAnnotation != null)
                {
                    description = colorCodeFromAnnotation.description;
                }
            }

            return description;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
    #region DataDetectionConverter2
    /// <summary>
    /// values[0] holds the row's detection type names and values[1] a view of
    /// DataDetectionTypeAndGroup items. Returns the first item whose dataDetectionType equals the
    /// first name, compared as strings with ==; empty lists, inputs of other types or no match
    /// return null.
    /// </summary>
    public class DataDetectionConverter2 : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue passes this check, but the as-casts below turn it into null and the
            // method still returns null.
            if (values[0] == null || values[1] == null)
            {
                return null;
            }

            // Try to retrieve the data detection from the list
            List<string> dataDetectionsList = values[0] as List<string>;
            // Cast<> below expects every item in the view to be a DataDetectionTypeAndGroup;
            // FirstOrDefault stops at the first match, so later items are not examined.
            ListCollectionView availableDataDetectionList = values[1] as ListCollectionView;
            if (dataDetectionsList != null && dataDetectionsList.Count > 0
                && availableDataDetectionList != null && availableDataDetectionList.Count > 0)
            {
                // Find the corresponding data detection
                CommonControls.Code.MainPlayer.Data.Annotations.DataDetectionTypeAndGroup dataDetectionType = availableDataDetectionList.Cast<CommonControls.Code.MainPlayer.Data.Annotations.DataDetectionTypeAndGroup>().FirstOrDefault(x => x.dataDetectionType == dataDetectionsList[0]);
                if (dataDetectionType != null)
                {
                    return dataDetectionType;
                }
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
    #region DataDetectionConverter
    /// <summary>
    /// Returns the first detection type name of a row as its display value; a null value, a
    /// non-list value or an empty list all give sUndefinedDataDetectionType.
    /// </summary>
    public class DataDetectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return CommonControls.Code.MainPlayer.Data.Annotations.sUndefinedDataDetectionType;
            }

            // Get the Data detection list
            List<string> dataDetectionsList = value as List<string>;
            if (dataDetectionsList != null && dataDetectionsList.Count > 0)
            {
                // Use the first one as default
                return dataDetectionsList[0];
            }

            return CommonControls.Code.MainPlayer.Data.Annotations.sUndefinedDataDetectionType;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
    #region DataDetectionSourceConverter
    /// <summary>
    /// Takes a whole ProjectAnnotation and returns its DataDetectionList itself, not a copy. The
    /// result type varies: a List&lt;string&gt; when the list exists, otherwise the
    /// sUndefinedDataDetectionType marker, so a target bound to it must accept both a list and that
    /// value.
    /// </summary>
    public class DataDetectionSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return CommonControls.Code.MainPlayer.Data.Annotations.sUndefinedDataDetectionType;
            }

            // A value that is not a ProjectAnnotation gets the same marker as a null one, so
            // binding to the wrong data context shows the undefined type rather than failing.
            InstantMessaging.ProjectAnnotation annotation = value as InstantMessaging.ProjectAnnotation;
            if (annotation == null || annotation.dataDetections == null)
            {
                return CommonControls.Code.MainPlayer.Data.Annotations.sUndefinedDataDetectionType;
            }

            List<string> dataDetectionsList = annotation.dataDetections.DataDetectionList;
            if (dataDetectionsList != null)
            {
                return dataDetectionsList;
            }

            return CommonControls.Code.MainPlayer.Data.Annotations.sUndefinedDataDetectionType;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    #endregion
    #endregion
}
