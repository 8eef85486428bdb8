using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;

namespace IXVELIO.Security.Cryptography
{
    public static class HashHelper
    {
        /// <summary>
        /// The Base64 SHA-1 of the file (the form packing lists record). Read in blocks; when
        /// the worker given asks to cancel, reading stops and null is returned.
        /// </summary>
        public static string GetBase64EncodedSHA1Hash(string filePath, BackgroundWorker bw = null)
        {
            using (var sha1 = SHA1.Create())
            using (var stream = File.OpenRead(filePath))
            {
                byte[] buffer = new byte[1024 * 1024];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (bw != null && bw.CancellationPending)
                        return null;
                    sha1.TransformBlock(buffer, 0, read, null, 0);
                }
                sha1.TransformFinalBlock(buffer, 0, 0);
                return Convert.ToBase64String(sha1.Hash);
            }
        }
    }
}
