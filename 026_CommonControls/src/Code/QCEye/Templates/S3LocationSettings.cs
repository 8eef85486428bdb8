/*
 * Plain holder for S3 access: access and secret key strings, region and bucket.
 */
namespace CommonControls.Code.QCEye.Templates
{
    public class S3LocationSettings
    {
        public string EncryptedAccessKey { get; set; }
        public string EncryptedSecretKey { get; set; }
        public string AWSRegion { get; set; }
        public string AWSBucket { get; set; }
    }
}
