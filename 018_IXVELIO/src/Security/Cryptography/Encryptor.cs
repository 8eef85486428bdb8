using System;

namespace IXVELIO.Security.Cryptography
{
    /// <summary>
    /// Text in, text out encryption. A cipher derives from it and overrides both methods; an
    /// Encryptor built around another one hands every call to it.
    /// </summary>
    public class Encryptor
    {
        private readonly Encryptor inner;

        protected Encryptor()
        {
        }

        public Encryptor(Encryptor inner)
        {
            this.inner = inner ?? throw new ArgumentNullException(nameof(inner));
        }

        public virtual string Encrypt(string plainText)
        {
            return inner.Encrypt(plainText);
        }

        public virtual string Decrypt(string cipherText)
        {
            return inner.Decrypt(cipherText);
        }
    }
}
