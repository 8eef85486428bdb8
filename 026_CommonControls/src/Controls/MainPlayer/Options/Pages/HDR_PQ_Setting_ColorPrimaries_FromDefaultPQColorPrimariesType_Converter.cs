/*
 * Picks the HDR PQ colour primaries to show for a primaries type. For Custom it returns the bound
 * custom primaries object itself; for any other type it returns the preset from
 * HDR_PQ_Setting_ColorPrimariesDict passed through CloneByJsonSerialization.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;

namespace CommonControls.Controls.MainPlayer.Options.Pages;

public class HDR_PQ_Setting_ColorPrimaries_FromDefaultPQColorPrimariesType_Converter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values.IsNullOrEmpty()) return null;
        if (values.Count() < 2) return null;

        if (values[0] is not HDR_PQ_Setting_ColorPrimaryType hdrColorPrimaryType) return null;
        // An as-cast, so a mistyped second value becomes null, and Custom then returns null.
        var hdrColorPrimaries = values[1] as HDR_PQ_Setting_ColorPrimaries;

        switch (hdrColorPrimaryType)
        {
            case HDR_PQ_Setting_ColorPrimaryType.Custom:
                return hdrColorPrimaries;

            default:
                // The dictionary indexer throws KeyNotFoundException for a non-Custom type that
                // has no entry.
                return HDR_PQ_Setting_ColorPrimariesDict[hdrColorPrimaryType].CloneByJsonSerialization();

        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
