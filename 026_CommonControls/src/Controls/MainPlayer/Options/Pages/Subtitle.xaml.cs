/*
 * Subtitle options page: a routed Browse command lets the user pick a subtitle cache folder and
 * writes it into the Subtitle settings bound to the invoking element. ShowSubtitleAsConverter
 * converts, for a multi-binding, between a pair of bool flags and a single ShowSubtitlesAs value.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.resources;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Windows.Data;
using System.ComponentModel.DataAnnotations;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    public partial class Subtitle : UserControl, INotifyPropertyChanged
    {
        //Local ICommands
        public static readonly System.Windows.Input.RoutedUICommand CacheFolderBrowse = new RoutedUICommand(Strings.Browse, "CacheFolderBrowse", typeof(Subtitle));

        /// <summary>
        /// Binding the command on this control lets any element inside the page that raises
        /// CacheFolderBrowse be handled here as the routed command bubbles up.
        /// </summary>
        public Subtitle()
        {
            //Bind our local command to their execute and previewExecute
            this.CommandBindings.Add(new CommandBinding(Subtitle.CacheFolderBrowse, (sender, e) => CacheFolderBrowse_Executed(sender, e)));

            InitializeComponent();
        }

        //Commands triggers
        internal void CacheFolderBrowse_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The settings object comes from the DataContext of the element that raised the
            // command, so that element must be bound to an AppSettings.Subtitle.
            AppSettings.Subtitle subtitle = (e.OriginalSource as FrameworkElement).DataContext as AppSettings.Subtitle;

            CommonOpenFileDialog cofd = new CommonOpenFileDialog();
            cofd.IsFolderPicker = true;
            cofd.Title = Strings.SubtitleCacheFolder_BrowseDialog_Description;

            var dialogResult = cofd.ShowDialog();
            // Cancelling the dialog leaves storageFolder unchanged; only Ok writes the chosen
            // folder path.
            if (dialogResult == CommonFileDialogResult.Ok)
            {
                subtitle.subtitleCache.storageFolder = cofd.FileName;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ShowSubtitleAsConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects exactly three values: two bools and the Subtitle object. Anything else, such
            // as an unset binding value, falls back to TCR.
            if (values.Length != 3 || !(values[0] is bool) || !(values[1] is bool) || !(values[2] is AppSettings.Subtitle))
            {
                return ShowSubtitlesAs.TCR;
            }
            else
            {
                bool TCRonly = (bool)values[0];
                bool CTConly = (bool)values[1];

                // CTConly takes priority: values (true, true, subtitle) yield CTC, (true, false,
                // subtitle) yield TCR, and (false, false, subtitle) yield Time.
                if (CTConly)
                {
                    return ShowSubtitlesAs.CTC;
                }
                else if (TCRonly)
                {
                    return ShowSubtitlesAs.TCR;
                }
                else
                {
                    return ShowSubtitlesAs.Time;
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            ShowSubtitlesAs subtitlesAs;
            // A value that is not a ShowSubtitlesAs maps to (false, false), the same pair as Time.
            if (value is ShowSubtitlesAs)
            {
                subtitlesAs = (ShowSubtitlesAs)value;
            }
            else
            {
                return new object[] { false, false };
            }

            // Produces only the two flag values; for example, CTC becomes (false, true), which
            // Convert turns back into CTC.
            switch (subtitlesAs)
            {
                case ShowSubtitlesAs.TCR:
                    return new object[] { true, false };
                case ShowSubtitlesAs.CTC:
                    return new object[] { false, true };
                case ShowSubtitlesAs.Time:
                    return new object[] { false, false };
                // Values outside the three named members are treated like TCR.
                default:
                    return new object[] { true, false };
            }
        }
        #endregion
    }
}
