/*
 * Picks the header text for a package tree node from a two-value binding: the node in values[0]
 * and the package AData in values[1]. Raw XML nodes keep their own header, and video nodes show
 * the file name of their data's path. Asset nodes try their annotation, then the asset file name
 * from the package, then the id for media assets, and fall back to the node header.
 */
using CommonControls.Code.PackageReader.Datas;
using IXVELIO.DataTypeHandle;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.PackageReader.Converters
{
    public class STRING_HeaderConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object object_TData = values[0];
            if (object_TData == null)
            {
                return null;
            }
            // A non-null first value must be a TData; any other type makes the cast throw.
            TData tdata = (TData)object_TData;
            if (tdata.Type == TData.NodeType.RAW_XML)
            {
                return tdata.Header;
            }
            if (tdata.Type == TData.NodeType.VIDEO)
            {
                return Path.GetFileName((tdata.data as AData).GetFilePath());
            }
            else if (tdata.data is BaseAsset)
            {
                BaseAsset ba = (BaseAsset)tdata.data;
                string str_title = ba.Annotation;
                AData audata = values[1] as AData;
                if (str_title.IsNullOrEmpty(false))
                {
                    //如果是有從Edit更新過的過資料，以OriginalFilePath為主
                    str_title = Path.GetFileName(audata.GetAssetFilePath(ba.Id));
                }
                if (tdata.data is MediaAsset && str_title.IsNullOrEmpty(false))
                {
                    str_title = ba.Id;
                }
                // Each fallback runs only while the title is still empty, so the first non-empty
                // source wins.
                if (!str_title.IsNullOrEmpty(false))
                {
                    return str_title;
                }
            }
            return tdata.Header;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
