using Amazon.S3;
using Amazon.S3.IO;
using Amazon.S3.Transfer;

namespace IXVELIO.AWS
{
    public class AWSS3Services
    {
        #region Member Variables

        /// <summary>
        /// Name of the target bucket.
        /// </summary>
        private readonly string bucketName;

        /// <summary>
        /// Storage client facilitating access to S3.
        /// </summary>
        private readonly IAmazonS3 awsS3Client;

        private AWSS3Services s3Service;
        private AWSS3Configuration configuration;

        #endregion

        /// <summary>
        /// Keeps the credentials in a configuration object so UploadDocumentToS3 can build a second
        /// client with the same settings; the region must be a system name accepted by
        /// RegionEndpoint.GetBySystemName.
        /// </summary>
        public AWSS3Services(string awsAccessKeyId, string awsSecretAccessKey, string region, string bucketName)
        {
            configuration = new AWSS3Configuration();

            configuration.AwsAccessKey = awsAccessKeyId;
            configuration.AwsSecretAccessKey = awsSecretAccessKey;
            configuration.Region = region;
            configuration.BucketName = bucketName;

            this.bucketName = bucketName;
            awsS3Client = new AmazonS3Client(awsAccessKeyId, awsSecretAccessKey, Amazon.RegionEndpoint.GetBySystemName(region));
        }

        /// <summary>
        /// Deletes an object from the target bucket.
        /// </summary>
        /// <param name="sBucketName">Name of the bucket.</param>
        /// <param name="sKey">The key or filename for the file to be deleted.</param>
        public void DeleteFile(string sBucketName, string sKey)
        {
            // Takes the bucket as a parameter, so this can delete from any bucket the credentials
            // reach, not only the one given to the constructor.
            awsS3Client.DeleteObject(sBucketName, sKey);
        }

        /// <summary>
        /// Verifies the specified file exists in the specified bucket.
        /// </summary>
        /// <param name="sBucketName">Name of the bucket.</param>
        /// <param name="sKey">Key or filename to check.</param>
        /// <returns>True if the file exists, false if it does not.</returns>
        public bool FileExists(string sBucketName, string sKey)
        {
            // Existence is read through S3FileInfo on the same client, so the check uses this
            // instance's credentials and region.
            S3FileInfo s3FileInfo = new S3FileInfo(awsS3Client, sBucketName, sKey);
            return s3FileInfo.Exists;
        }

        /// <summary>
        /// Uploads the specified file from the local filesystem into the target bucket.
        /// </summary>
        /// <param name="sFilePath">Path to the file to be uploaded.</param>
        /// <param name="sKey">The name to give the file once stored in the bucket.</param>
        public bool UploadFile(string sFilePath, string sKey)
        {
            try
            {
                TransferUtility utility = new TransferUtility(awsS3Client);
                utility.Upload(sFilePath, bucketName, sKey);
                return true;
            }
            catch (System.Exception)
            {
                throw;
            }           
        }

        /// <summary>
        /// Unlike UploadFile, this never throws: any exception, including one from a null sFile, is
        /// swallowed and reported as false.
        /// </summary>
        public bool UploadDocumentToS3(string sFile, string sKey)
        {
            try
            {
                string.IsNullOrEmpty(sFile.Trim());
                // Builds a new service from the stored configuration for each call and keeps it in
                // s3Service, replacing the previous one.
                s3Service = new AWSS3Services(configuration.AwsAccessKey, configuration.AwsSecretAccessKey
                    , configuration.Region, configuration.BucketName);

                return s3Service.UploadFile(sFile, sKey);
            }
            catch (System.Exception)
            {
                
            }
            return false;
        }
    }
}
