/*
 * Supplies a thumbnail image for a search result and starts a background fetch when none is loaded
 * yet. Convert needs three values: the item data, an already loaded BitmapImage, and the API
 * object. A ready bitmap is returned at once. Otherwise a new BackgroundWorker downloads the
 * thumbnail and the converter returns null. The worker writes the result back onto the item's
 * thumbnail object, creating thumbnailImage inside a Dispatcher.Invoke call on the application's
 * UI thread.
 */
using CurioAPI.Data.Search;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    public class ThumbnailFromSearchConverter : IMultiValueConverter
    {
        private string m_sThumbnailSprite = "sprite";

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Count() != 3)
                return null;

            CurioItemData     curioItemData = values[0] as CurioItemData;
            BitmapImage       bitmap        = values[1] as BitmapImage;
            CurioAPI.CurioAPI api           = values[2] as CurioAPI.CurioAPI;
            if (curioItemData == null || api == null)
                return null;

            if (bitmap != null)
            {
                return bitmap;
            }
            else
            {
                // A new worker is created on every call that lacks a bitmap, so repeated
                // conversions for one item each start their own fetch.
                BackgroundWorker m_backgroundWorkerGenerateThumbnails = new BackgroundWorker { WorkerSupportsCancellation = false };
                m_backgroundWorkerGenerateThumbnails.DoWork += new DoWorkEventHandler(backgroundWorkerGenerateThumbnails_DoWork);

                // Both inputs travel as a two-element list, in the order the DoWork handler reads
                // them: item first, API second.
                List<object> args = new List<object>();
                args.Add(curioItemData);
                args.Add(api);
                m_backgroundWorkerGenerateThumbnails.RunWorkerAsync(args);
            }

            return null;
        }


        private void backgroundWorkerGenerateThumbnails_DoWork(object sender, DoWorkEventArgs e)
        {

            var argument = e.Argument as List<object>;

            if (argument == null || argument.Count != 2)
                return;

            var result   = argument[0] as CurioItemData;
            var m_api    = argument[1] as CurioAPI.CurioAPI;
            if (m_api == null || result == null)
                return;

            // Errors in download, cropping or conversion are swallowed, leaving thumbnailImage
            // unset.
            try
            {
                if (result != null && result.thumbnail != null)
                {  
                    var bitmap = m_api.GetThumbnails(result._id, result.thumbnail.path);
                    if (bitmap != null)
                    {
                        //Update Thumbnail
                        if (result.thumbnail.type == m_sThumbnailSprite)
                        {
                            var bmp = ImageHelper.CropBitmap(bitmap, 0, 0, result.thumbnail.width, result.thumbnail.height);
                            result.thumbnail.bitmap = bmp;
                        }
                        else
                        {
                            result.thumbnail.bitmap = bitmap;
                        }

                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            result.thumbnail.thumbnailImage = ImageHelper.ConvertToBitmapImage(result.thumbnail.bitmap);
                        });
                    }
                }
                return;
            }
            catch (Exception exc)
            {
            }

            return;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
