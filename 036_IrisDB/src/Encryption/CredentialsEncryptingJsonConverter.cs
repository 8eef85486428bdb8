/*
 * Gives the JSON converter base class a CredentialsEncryptor, which hands two constant strings to
 * its base constructor.
 */
using IXVELIO.Security.Cryptography;
using IXVELIO.Serialization.JsonNet;

namespace IrisDB.Encryption
{
  public class CredentialsEncryptingJsonConverter : EncryptingJsonConverter
  {
    public override void SetEncryptor()
    {
      this.encryptor = new CredentialsEncryptor();
    }
  }

  public class CredentialsEncryptor : AES256CBCEncryptor
  {
    public const string SECRET_KEY = "<SECRET_KEY>";

    public const string SECRET_IV = "<SECRET_IV>";

    public CredentialsEncryptor() : base(SECRET_KEY, SECRET_IV)
    {
    }
  }
}
