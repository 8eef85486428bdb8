/*
 * Builds the multi-line tooltip text for a playlist item. It always includes a description line.
 * Network streams and image sequences get a kind label above it, and the text then lists the
 * stream URL, the image-sequence folders or the video file paths. The flags are checked in order,
 * so an item marked both as network stream and image sequence is shown as a network stream.
 */
using CommonControls.Code.MainPlayer.Playlist;
using CommonControls.resources;
using IXVELIO.DataTypeHandle;
using System;
using System.Globalization;
using System.Windows.Data;
using static CommonControls.Code.MainPlayer.Playlist.Playlist;

namespace CommonControls.Controls.MainPlayer.Playlist
{
    public class STRING_PlaylistItemHeaderTooltipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as PlaylistItem;
            // Any value that is not a PlaylistItem gives no tooltip.
            if (item == null)
                return null;

            string str = "Description : " + item.description;
            if (item.isNetworkStream)
            {
                str = Strings.Playlist_NetworkStream + Environment.NewLine + str;
                // With no stream object the null-conditional yields null, which concatenates as an
                // empty string, so the line reads "URL : " instead of throwing.
                str += Environment.NewLine + "URL : " + item.networkStream?.Url;
            }
            else if (item.isImageSequence)
            {
                str = Strings.Playlist_ImageSequence + Environment.NewLine + str;
                if (!item.imageSequences.IsNullOrEmpty())
                {
                    str += Environment.NewLine + "Folders : ";
                    foreach (var imageSeq in item.imageSequences)
                    {
                        str += Environment.NewLine + imageSeq.dirPath;
                    }
                }
            }
            else
            {
                // Plain items get no kind label, and the "Files : " header and paths are added
                // only when IsNullOrEmpty reports a non-empty video list.
                if (!item.videos.IsNullOrEmpty())
                {
                    str += Environment.NewLine + "Files : ";
                    foreach (var video in item.videos)
                    {
                        str += Environment.NewLine + video.path;
                    }
                }
            }


            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
