/*
 * Plain data holder with no logic: upload location settings, Curio URI, user and password strings,
 * and location and container IDs.
 */
namespace CommonControls.Code.QCEye.Templates
{
    public class CurioTaskSettings
    {
        public UploadLocationSettings UploadLocationSettings { get; set; }

        public string CurioUri { get; set; }
        public string EncryptedCurioUser { get; set; }
        public string EncryptedCurioPassword { get; set; }
        public string LocationID { get; set; }
        public string ContainerID { get; set; }
    }
}
