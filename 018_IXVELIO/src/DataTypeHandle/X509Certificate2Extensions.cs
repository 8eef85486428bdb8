using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVELIO.DataTypeHandle
{
	public static class X509Certificate2Extensions
	{
		/// <summary>
		/// Decrypt a string that was encrypted with the public key of the certificate
		/// </summary>
		/// <param name="x509"></param>
		/// <param name="encryptedString"></param>
		/// <param name="OAEP"></param>
		/// <returns></returns>
		public static Byte[] DecryptWithPrivateKey(this X509Certificate2 x509, string encryptedString, bool OAEP = true)
		{
			// An empty string is refused together with a null certificate.
			if (x509 == null || string.IsNullOrEmpty(encryptedString))
			{
				throw new Exception("A x509 certificate and string for decryption must be provided");
			}

			if (!x509.HasPrivateKey)
			{
				throw new Exception("x509 certicate does not contain a private key for decryption");
			}

			// The cast throws when the private key is not an RSACryptoServiceProvider.
			RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)x509.PrivateKey;
			var bytestodecrypt = Convert.FromBase64String(encryptedString);
			// OAEP must match the padding used for encryption, or decryption fails.
			return rsa.Decrypt(bytestodecrypt, OAEP);
		}
	}
}
