/*
 * Checks MFAManager's one-time codes. A freshly generated secret and code verify together. A
 * changed code fails, and a secret that is not valid base32 fails too, with a debug message.
 */
using CommonControls.Code.MainPlayer.MultiFactorAuthentication;
using Xunit;

namespace CommonControls.Tests
{
    public class MFATests
    {
        [Fact]
        public void GeneratedCodeVerifiesAgainstItsSecret()
        {
            var data = MFAManager.GenerateTwoFactorAuthData();
            Assert.Matches("^[0-9]{6}$", data.otp);
            Assert.True(MFAManager.VerifyTwoFactorAuth(data).success);
        }

        [Fact]
        public void WrongCodeOrBadSecretFails()
        {
            var data = MFAManager.GenerateTwoFactorAuthData();
            // Adds one and wraps within six digits, so 999999 becomes 000000 and the code always
            // differs but keeps its form.
            var wrong = ((int.Parse(data.otp) + 1) % 1000000).ToString("D6");
            Assert.False(MFAManager.VerifyTwoFactorAuth(new MFAManager.TwoFactorAuthData { secretKey = data.secretKey, otp = wrong }).success);

            var bad = MFAManager.VerifyTwoFactorAuth(new MFAManager.TwoFactorAuthData { secretKey = "not base32!", otp = data.otp });
            Assert.False(bad.success);
            Assert.NotNull(bad.errorMsgForDebug);
        }
    }
}
