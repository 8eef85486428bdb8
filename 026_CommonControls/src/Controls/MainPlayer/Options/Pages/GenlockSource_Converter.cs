/*
 * Builds the genlock-source choices from the GenlockSource enum's value/display-name items. When
 * the bound card type is AJA, it renames the Analog entry to "Ref In" and the Digital entry to
 * "Free Run"; other card types keep the enum's own names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using IXVELIO.DataTypeHandle;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;

namespace CommonControls.Controls.MainPlayer.Options.Pages;

public class GenlockSource_Converter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is not an SDICardType becomes null here, so the renaming branch is skipped
        // and the default names are returned.
        SDICardType? cardType = value as SDICardType?;

        List<EnumHelper.ValueDisplayNameData> genlockSources = EnumHelper.GetItemsSourceFromEnumType(typeof(GenlockSource)).ToList();
        if (cardType is SDICardType.AJA)
        {
            var analogSource = genlockSources.FirstOrDefault(r => r.Value as GenlockSource? == GenlockSource.Analog);
            if (analogSource is not null) analogSource.DisplayName = "Ref In";
            var digitalSource = genlockSources.FirstOrDefault(r => r.Value as GenlockSource? == GenlockSource.Digital);
            if (digitalSource is not null) digitalSource.DisplayName = "Free Run";
        }

        return genlockSources;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // One-way only; a binding that tries to write back throws.
        throw new NotImplementedException();
    }
}
