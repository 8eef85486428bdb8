/*
 * AES-256 CBC encryptor preset with this class's fixed key and IV constants, shared by every
 * instance.
 */
using IXVELIO.Security.Cryptography;

namespace CommonControls.Code.MainPlayer.WebSocket {
    public class Encryptor : AES256CBCEncryptor {
        public const string SECRET_KEY = "<SECRET_KEY>";
        public const string SECRET_IV = "<SECRET_IV>";

        public Encryptor() : base(SECRET_KEY, SECRET_IV) {
        }
    }
}
