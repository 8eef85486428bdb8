/*
 * Supporting types for a subtitle grid view. A DataGrid subclass ignores the Enter key. Value
 * converters map a subtitle object, a subtitle type code, or a list of subtitle rows to
 * Visibility. A multi-value converter loads an image file into a bitmap and sets the height of the
 * target Image control. An attached bool property lets an element be flagged as the current
 * subtitle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace CommonControls.Controls.MainPlayer.Dialog.Subtitles
{
    public class cDataGrid : System.Windows.Controls.DataGrid
    {
        public cDataGrid()
        {
            // The default style is looked up by key as a dynamic resource reference, so the grid
            // takes the style defined in resources and follows later changes to that resource.
            this.SetResourceReference(Control.StyleProperty, IXVELIO.WPF.Controls.ControlHelper.GetDefaultStyleKey(this));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Return key events never reach the base DataGrid, so its built-in Enter handling,
            // such as committing an edit and moving to the next row, does not run. All other keys
            // pass through.
            if(e.Key != Key.Return)
                base.OnKeyDown(e);
        }
    }

    /// <summary>
    /// Not inverts each result, except for values that are not Subtitle objects, which always give
    /// Visible.
    /// </summary>
    public class UseGraphicsConverter : System.Windows.Data.IValueConverter
    {
        bool _not = false;
        public bool Not { get => _not; set => _not = value; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Dorvorio.SubtitleEdit.Logic.Subtitle sub)
            {
                // A subtitle with FriendlyName2 set and isEBUSTL true is shown, or hidden when Not
                // is set, whatever its type.
                if(sub.FriendlyName2 != null && sub.isEBUSTL == true)
                {
                    if (Not == true)
                        return Visibility.Collapsed;
                    return Visibility.Visible;
                }
                    
                // Otherwise the outcome depends on whether SubtitleType equals Unknown: Unknown
                // gives Collapsed, any other type gives Visible, and Not swaps the two. For
                // example, with Not false, an Unknown-type subtitle with no FriendlyName2 gives
                // Collapsed.
                if (Not == false)
                    return (sub.SubtitleType == (int)Dorvorio.SubtitleEdit.Core.SubtitleFormats.SubtitleType.Unknown) ? Visibility.Collapsed : Visibility.Visible;
                return (sub.SubtitleType == (int)Dorvorio.SubtitleEdit.Core.SubtitleFormats.SubtitleType.Unknown) ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class SubtitleTypeConverter : System.Windows.Data.IValueConverter
    {
        bool _not = false;
        public bool Not { get => _not; set => _not = value; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Convert.ToInt32 turns null into 0 and throws for values it cannot convert; the int
            // is then cast to the enum.
            Dorvorio.SubtitleEdit.Core.SubtitleFormats.SubtitleType subtitleType = (Dorvorio.SubtitleEdit.Core.SubtitleFormats.SubtitleType)System.Convert.ToInt32(value);

            // With Not true, the element is shown only for Unknown; otherwise it is shown for
            // every type except Unknown.
            if (Not == true)
                return (subtitleType == Dorvorio.SubtitleEdit.Core.SubtitleFormats.SubtitleType.Unknown) ? Visibility.Visible : Visibility.Collapsed;
            return (subtitleType == Dorvorio.SubtitleEdit.Core.SubtitleFormats.SubtitleType.Unknown) ? Visibility.Collapsed : Visibility.Visible;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// values[0] is the target Image control, whose Height this converter sets as a side effect,
    /// and values[1] is the path of the image file.
    /// </summary>
    public class FileToImageConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            // Prevent binding from retrieving the default for DependencyProperty 
            if (values[1] == null)
                return null;

            System.Windows.Controls.Image img = values[0] as System.Windows.Controls.Image;
            string path = values[1].ToString();
            if (img != null && path != null)
            {
                // Read or decode failures, such as a missing file, fall into the empty catch, and
                // the result is null.
                try
                {
                    BitmapImage src = new BitmapImage();
                    // OnLoad makes EndInit read the whole file, so the stream can close at the end
                    // of the using block without losing the image.
                    using (var stream = System.IO.File.OpenRead(path))
                    {
                        src.BeginInit();
                        src.StreamSource = stream;
                        src.CacheOption = BitmapCacheOption.OnLoad;
                        src.EndInit();
                    }

                    if(src != null)
                    {
                        // Heights above 200 become 100. Heights above 50 scale to height/50*15, so
                        // 120 gives 36 and 200 gives 60. Heights of 50 or less are kept, so 40
                        // stays 40.
                        if(src.Height > 200)
                        {
                            img.Height = 100;
                        }
                        else if (src.Height > 50)
                        {
                            img.Height = (src.Height / 50.0) * 15.0;
                        }
                        else
                        {
                            img.Height = src.Height;
                        }
                    }
                    return src;
                }
                catch (Exception)
                {
                }
            }

            return null;
        }
        
        public object[] ConvertBack(object value, Type[] targetTypes,
                                    object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class ShowSubtitleViewerConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a non-empty List<SubtitleRow> gives Visible; null, any other type or an empty
            // list gives Collapsed.
            if (value == null)
                return Visibility.Collapsed;

            var subtitleRows = value as System.Collections.Generic.List<SubtitlesViewer.SubtitleRow>;
            if (subtitleRows == null)
                return Visibility.Collapsed;

            if (subtitleRows.Count > 0)
                return Visibility.Visible;
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class SubtitleViewerProperties
    {
        /// <summary>
        /// Attached bool with a default of false that any UIElement can carry; the static Set and
        /// Get methods let XAML set and read it through attached-property syntax.
        /// </summary>
        public static readonly DependencyProperty IsCurrentSubtitleProperty = DependencyProperty.RegisterAttached("IsCurrentSubtitle", typeof(bool), typeof(SubtitleViewerProperties), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        public static void SetIsCurrentSubtitle(UIElement element, bool value)
        {
            element.SetValue(IsCurrentSubtitleProperty, value);
        }

        public static bool GetIsCurrentSubtitle(UIElement element)
        {
            return (bool)element.GetValue(IsCurrentSubtitleProperty);
        }

    }
}
