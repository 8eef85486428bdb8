using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using IXVELIO.WPF.Util;

namespace IXVELIO.DataTypeHandle
{
    /// <summary>
    /// Thin extension wrapper. The merge rules live in StyleHelper.GetMergedStyle, so change them
    /// there.
    /// </summary>
    public static class StyleExtensions
    {
        /// <summary>
        /// Merge merge style and return the style.
        /// If setter conflict with the same property, setter from merge style is used.
        /// </summary>
        /// <param name="self"></param>
        /// <param name="mergeStyle"></param>
        /// <returns></returns>
        public static Style GetMergedStyle(this Style self, Style mergeStyle) => StyleHelper.GetMergedStyle(self, mergeStyle);
    }
}
