/*
 * Supplies the face thumbnail for a person shown on the timeline. If the person's bitmap is
 * already set, it is converted to a bitmap image at once. Otherwise null is returned, and a
 * BackgroundWorker fetches the thumbnail through the curio manager's API into People.bitmap, where
 * a later conversion finds it. bwDict records which items have a load running, so each converter
 * instance starts at most one load per item.
 */
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Controls.MainPlayer.Dialog.Curio.CurioInfo.CurioTimelineData;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    public class TimelinePeoplesImageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return null;
            }

            if (values[0] is not PeopleWithTimelineData peopleWithTimelineData)
            {
                return null;
            }

            CurioAPI.Data.People.People people = peopleWithTimelineData.People;
            if (people == null)
            {
                return null;
            }

            if (people.bitmap != null)
            {
                return ImageHelper.ConvertToBitmapImage(people.bitmap);
            }

            BackgroundWorker bw = new() { WorkerSupportsCancellation = true };
            lock (bwDict)
            {
                // A load for this item is already running, so the newly made worker is dropped
                // without being started.
                if (bwDict.ContainsKey(peopleWithTimelineData))
                {
                    return null;
                }

                bwDict.Add(peopleWithTimelineData, bw);
            }
            bw.DoWork += (object bw_sender, DoWorkEventArgs bw_e) =>
            {
                if (bw_e.Argument is not PeopleWithTimelineData pwtd)
                {
                    return;
                }

                var p = pwtd.People;
                var curioMan = AXPlayerController.Instance().curioManager;
                try
                {
                    // If the fetch fails, the exception is swallowed and bitmap stays null, so a
                    // later conversion starts a new load.
                    p.bitmap = curioMan.api.GetThumbnails(p.face_img_path);
                }
                catch (Exception)
                {
                }

                // The entry is removed whether or not the fetch succeeded. The lock is needed
                // because DoWork runs on a worker thread while Convert may touch bwDict at the
                // same time.
                lock (bwDict)
                {
                    if (bwDict.ContainsKey(pwtd))
                    {
                        bwDict.Remove(pwtd);
                    }
                }
            };
            bw.RunWorkerAsync(peopleWithTimelineData);
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private Dictionary<PeopleWithTimelineData, BackgroundWorker> bwDict = new Dictionary<PeopleWithTimelineData, BackgroundWorker>();
    }
}
