namespace IXVELIO.AWS
{
    /// <summary>
    /// The settings an AWSS3Services is made from, kept so a second client can be built with the
    /// same credentials, region and bucket.
    /// </summary>
    public class AWSS3Configuration
    {
        public string AwsAccessKey { get; set; }
        public string AwsSecretAccessKey { get; set; }
        public string Region { get; set; }
        public string BucketName { get; set; }
    }
}
