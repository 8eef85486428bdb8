/*
 * Creates and checks time-based one-time codes with the TwoFactorAuthNet library, always through
 * one shared setup: a fixed issuer label, 6-digit codes, a 300-second period and SHA1.
 */
using TwoFactorAuthNet;

namespace CommonControls.Code.MainPlayer.MultiFactorAuthentication
{
    public class MFAManager
    {
        public static TwoFactorAuth GetTwoFactorAuth()
        {
            return new TwoFactorAuth("DorsaDex", 6, 300, Algorithm.SHA1, null, null, null);
        }
        /// <summary>
        /// Makes an 80-bit secret and the code valid for it right now, and returns both as a pair
        /// for VerifyTwoFactorAuth.
        /// </summary>
        public static TwoFactorAuthData GenerateTwoFactorAuthData()
        {
            var tfa = GetTwoFactorAuth();
            var secretKey = tfa.CreateSecret(80);
            var otp = tfa.GetCode(secretKey);

            return new TwoFactorAuthData() { secretKey = secretKey, otp = otp };
        }

        /// <summary>
        /// An exception during verification leaves success false and keeps only its message.
        /// </summary>
        public static TwoFactorAuthVerifyResult VerifyTwoFactorAuth(TwoFactorAuthData data)
        {
            TwoFactorAuthVerifyResult result = new TwoFactorAuthVerifyResult();
            try
            {
                var tfa = GetTwoFactorAuth();
                result.success = tfa.VerifyCode(data.secretKey, data.otp);
            }
            catch (System.Exception e)
            {
                result.errorMsgForDebug = e.Message;
            }
            return result;
        }

        public class TwoFactorAuthData
        {
            public string secretKey;
            public string otp;
        }

        public class TwoFactorAuthVerifyResult
        {
            public bool success;
            public string errorMsgForDebug;
        }
    }
}
