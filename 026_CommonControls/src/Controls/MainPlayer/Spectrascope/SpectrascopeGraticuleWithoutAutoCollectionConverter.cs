/*
 * Supplies graticule choices for a selector: every SpectrascopeGraticule item from EnumHelper
 * except Auto. The bound value is ignored, ToList builds a fresh list on each conversion, and
 * ConvertBack throws.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Spectrascope
{
    public class SpectrascopeGraticuleWithoutAutoCollectionConverter : IValueConverter
    {
        /// <summary>
        /// The cast assumes each item's Value holds a SpectrascopeGraticule.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => EnumHelper.GetItemsSourceFromEnumType(typeof(AXPlayerWrapper.SpectrascopeGraticule)).Where(r => (AXPlayerWrapper.SpectrascopeGraticule)r.Value != AXPlayerWrapper.SpectrascopeGraticule.Auto).ToList();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
