/*
 * Extends the shared segment, typed to the IMF Video, Audio and Subtitle classes, with a list of
 * marker resources that starts empty. Replacing the list raises change notification; editing it in
 * place does not.
 */
#region

using IXVELIO.Object;
using System.Collections.Generic;

#endregion

namespace CommonControls.Code.IMF.Datas
{
    public class Segment : Code.PackageReader.Datas.Segment<Video, Audio, Subtitle>
    {
        private List<MarkerResource> _markerResources;

        public List<MarkerResource> markerResources
        {
            get => _markerResources;
            set
            {
                if (Equals(_markerResources, value))
                    return;
                _markerResources = value;
                OnPropertyChanged(nameof(markerResources));
            }
        }

        public Segment()
        {
            markerResources = new List<MarkerResource>();
        }
    }
}
