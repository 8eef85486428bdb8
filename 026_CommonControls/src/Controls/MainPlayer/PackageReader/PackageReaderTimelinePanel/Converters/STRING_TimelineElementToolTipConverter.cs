using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.PackageReader.PackageReaderTimelinePanel.Converters
{
    /// <summary>
    /// Null is returned when the bound value is not a TimelineElement, so no tooltip is shown for
    /// it.
    /// </summary>
    public class STRING_TimelineElementToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // On essaye de récupérer le type d'élément
            PackageReaderTimelinePanel.TimelineElement element = value as PackageReaderTimelinePanel.TimelineElement;

            // Si on n'a pas réussit
            if (element == null) return null;

            // On initialisa la chaîne de caractères
            string str = "";

            // On ajoute le type d'élément
            if (element.type == PackageReaderTimelinePanel.TimelineElementType.CPL) str += resources.Strings.PackageReader_CPL;
            else if(element.type == PackageReaderTimelinePanel.TimelineElementType.SEGMENT) str += resources.Strings.PackageReader_Segment;
            else if(element.type == PackageReaderTimelinePanel.TimelineElementType.VIDEO) str += resources.Strings.PackageReader_Video;
            else if(element.type == PackageReaderTimelinePanel.TimelineElementType.AUDIO) str += resources.Strings.PackageReader_Audio;
            else if(element.type == PackageReaderTimelinePanel.TimelineElementType.SUBTITLE) str += resources.Strings.PackageReader_Subtitle;

            // Any failure while reading the dynamic data (a missing member, a null TimeInfo or a
            // format error) is swallowed here, so the tooltip falls back to null instead of
            // throwing during binding.
            try
            {
                // Récupération des données de l'élément
                dynamic data = element.data;

                //On initialise la variable 'name' déterminant le nom de l'asset
                string name = null;

                // Vérification du type d'asset
                if (data is CommonControls.Code.PackageReader.Datas.MediaAsset && data.fileInformation != null)
                {
                    // Ajout du nom du fichier dans la tooltip
                    string formatFinal = string.Format(resources.Strings.PackageReaderTimelinePanel_ElementTooltip_FileInfo, System.IO.Path.GetFileName(data.filePath), data.fileInformation);

                    // name stays null for elements that are not a MediaAsset, or that have no
                    // fileInformation, so the format string gets a null argument in that slot and
                    // string.Format renders it as empty text.
                    name = formatFinal;
                }

                // Calcul du temps de départ et de fin 
                var startTime = string.Format("{0:hh\\:mm\\:ss\\.fff}", data.TimeInfo.StartTime);

                // Times are TimeSpan-style values printed as hours:minutes:seconds.milliseconds,
                // so a span of 1 h 2 min 3.5 s shows as 01:02:03.500 and any whole days are left
                // out.
                var endTime = string.Format("{0:hh\\:mm\\:ss\\.fff}", data.TimeInfo.EndTime);

                // Vérification de l'existence d'informations de frame
                if (data.TimeInfo.StartFrame != null)
                {
                    // Calcul du numéro des frames qui doivent être affichées
                    // Déclaration du numéro de frame de départ
                    var startFrame = data.TimeInfo.StartFrame + 1;

                    // Déclaration du numéro de frame de fin
                    var endFrame = data.TimeInfo.EndFrame + 1;

                    // Définition du format final
                    string formatFinal = string.Format(resources.Strings.PackageReaderTimelinePanel_ElementTooltip_WithFrameInfo_StringFormat, str, name, startTime, endTime, startFrame, endFrame);

                    // Retour de la chaîne trouvée
                    return formatFinal;
                }
                else  
                {
                    // Retour d'une chaîne de caractères qui met juste les informations de temps de départ et de temps de fin
                    // Définition du format final
                    string formatFinal = string.Format(resources.Strings.PackageReaderTimelinePanel_ElementTooltip_WithoutFrameInfo_StringFormat, str, name, startTime, endTime);

                    return formatFinal;
                }
            }
            catch (Exception) { }

            // Reached only when the dynamic access or the formatting has thrown.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter, for display only; binding it two-way throws.
            throw new System.NotSupportedException();
        }
    }
}
