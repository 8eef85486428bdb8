/*
 * Pairs a location type with S3 settings for an upload target.
 */
namespace CommonControls.Code.QCEye.Templates
{
    public class UploadLocationSettings
    {
        public LocationType LocationType { get; set; }
        public S3LocationSettings S3Settings { get; set; }

    }

}
