/*
 * Selects the predefined Dolby Vision target displays that suit the loaded asset. The first bound
 * value is the player controller, whose asset metadata yields the content mapping version of the
 * first Dolby Vision data entry. The second bound value is the candidate list. A null or missing
 * link anywhere in that chain returns null instead of a list.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.ContextMenus
{
    public class DolbyVisionPredefinedTargetDisplayCollectionConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
                return null;
            if (values.Length < 2)
                return null;
            var axPlayerController = values[0] as AXPlayerController;
            if (axPlayerController == null)
                return null;
            var validtargetDisplays = values[1] as List<DolbyVisionEachData.TargetDisplay>;
            if (validtargetDisplays == null)
                return null;
            Code.MainPlayer.Data.AssetMetadata assetMetadataObj = axPlayerController.assetMetadata;
            if (assetMetadataObj == null)
                return null;
            DolbyVisionData DVData = assetMetadataObj?.dolby?.dolbyVision;
            if (DVData == null)
                return null;
            var firstDVEachData = DVData.DolbyVisionEachDatas.FirstOrDefault();
            if (firstDVEachData == null)
                return null;
            // Only the major number of the content mapping version takes part in the match below.
            var cmVersion = firstDVEachData.ContentMappingVersion?.Major;
            if (cmVersion == null)
                return null;

            // A display is kept only if it is not the mastering display, has a predefined type,
            // and that type's SupportedDolbyVisionVersion attribute lists the major version.
            // Example: major 4 keeps a type listing 2 and 4, but drops a type listing only 2 or a
            // type with no attribute.
            return validtargetDisplays.Where(td => 
            {
                if (!td.IsMastering && td.PredefinedTargetDisplayType != null)
                {
                    var supportedSpecification = ((PredefinedTargetDisplayType)td.PredefinedTargetDisplayType).GetAttribute<SupportedDolbyVisionVersionAttribute>();
                    if (supportedSpecification == null)
                        return false;
                    var arr = supportedSpecification.versions;
                    if (arr.IsNullOrEmpty())
                        return false;
                    else
                    {
                        if (arr.Any(v => v == cmVersion))
                            return true;
                        else
                            return false;
                    }
                }

                return false;
            }).ToList();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
