/*
 * Maps between a metadata template ID and the matching entry of the validation manager's sorted
 * online template list. Convert looks the ID up in that list, and ConvertBack reads the ID back
 * off a chosen template.
 */
using System;
using System.Linq;
using System.Windows.Data;
using CommonControls.Code.MainPlayer;
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;

namespace CommonControls.Controls.MainPlayer.AnnotationProject.ManageWorkspaceSettings.Converters
{
    public class MetadataTemplateID_TemplateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var templateID = value as Nullable<int>;
            if (value == null)
                return null;

            // Each list entry is cast to OnlineTemplate, and entries with no onlineData never
            // match. FirstOrDefault yields null when no entry has this ID.
            return Singleton<ValidationManager>.Instance.sortedOnlineTemplateList.FirstOrDefault(t => {
                var onlineT = t as OnlineTemplate;
                if (onlineT.onlineData == null)
                    return false;
                return onlineT.onlineData.id == templateID;
            
            });
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not an OnlineTemplate, or that has no onlineData, gives null back
            // to the source.
            var onlineT = value as OnlineTemplate;
            if (onlineT == null)
                return null;
            if (onlineT.onlineData == null)
                return null;
            return onlineT.onlineData.id;
        }
    }
}
