/*
 * Flattens a PhotonValidator.Result into one DisplayError per error across all entries, and tags
 * each error with the file path of its entry. The result is a ListCollectionView grouped on that
 * path, so a view can list errors under a header for each file. A value that is not a Result
 * yields null, and ConvertBack throws.
 */
using CommonControls.Code.IMF;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.PackageReader.Converters
{
    public class ListCollectionView_IMF_PhotonValidationResult : IValueConverter
    {
        /// <summary>
        /// Copies an error and adds the file path of its entry as a property that the grouping
        /// description can read; the setter notifies only when the path changes under ordinal
        /// comparison.
        /// </summary>
        public class DisplayError : PhotonValidator.Result.Error
        {
            private string _filePath;
            public string filePath
            {
                get { return this._filePath; }
                set
                {
                    if (string.Equals(this._filePath, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    this._filePath = value;
                    this.OnPropertyChanged(nameof(filePath));
                }
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PhotonValidator.Result result = value as PhotonValidator.Result;
            if (result == null)
            {
                return null;
            }

            List<DisplayError> ie = new List<DisplayError>();
            if (result.entries != null)
            {
                foreach (PhotonValidator.Result.ValidateEntry entry in result.entries)
                {
                    // Entries without errors add nothing, so a file forms a group only if it has
                    // at least one error.
                    if (entry.errors.IsNullOrEmpty())
                        continue;
                    foreach (PhotonValidator.Result.Error error in entry.errors)
                    {
                        DisplayError e = new DisplayError();
                        e.errorCode = error.errorCode;
                        e.errorLevel = error.errorLevel;
                        e.errorDescription = error.errorDescription;
                        e.filePath = entry.filePath;
                        ie.Add(e);
                    }
                }
            }

            // The group name "filePath" must match the DisplayError property name, because
            // PropertyGroupDescription looks it up by name.
            return new ListCollectionView(ie) { GroupDescriptions = { new PropertyGroupDescription("filePath") } };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
