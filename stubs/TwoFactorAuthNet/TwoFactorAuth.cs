// Stand-in for TwoFactorAuth.Net's TwoFactorAuth class (namespace TwoFactorAuthNet): creates
// Base32 secrets and makes and checks time-based one-time codes, handing the work on to Otp.NET.
using System;
using System.Security.Cryptography;
using OtpNet;

namespace TwoFactorAuthNet
{
    public enum Algorithm
    {
        SHA1,
        SHA256,
        SHA512,
        MD5
    }

    public class TwoFactorAuth
    {
        private readonly int digits;
        private readonly int period;
        private readonly Algorithm algorithm;

        /// <summary>
        /// The issuer (only named in QR codes, which the code does not make) and the last three
        /// arguments (QR-code, RNG and time providers) are accepted and not used: codes come from
        /// the system clock and secrets from the system RNG.
        /// </summary>
        public TwoFactorAuth(string issuer = null, int digits = 6, int period = 30, Algorithm algorithm = Algorithm.SHA1,
            object qrcodeprovider = null, object rngprovider = null, object timeprovider = null)
        {
            if (digits <= 0) throw new ArgumentOutOfRangeException(nameof(digits));
            if (period <= 0) throw new ArgumentOutOfRangeException(nameof(period));
            this.digits = digits;
            this.period = period;
            this.algorithm = algorithm;
        }

        /// <summary>A random Base32 secret holding <paramref name="bits"/> bits (rounded up to whole bytes).</summary>
        public string CreateSecret(int bits = 80)
        {
            if (bits <= 0) throw new ArgumentOutOfRangeException(nameof(bits));
            var bytes = new byte[(bits + 7) / 8];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return Base32Encoding.ToString(bytes).TrimEnd('=');
        }

        public string GetCode(string secret)
        {
            return CreateTotp(secret).ComputeTotp(DateTime.UtcNow);
        }

        /// <summary>True when <paramref name="code"/> matches the current period or one period either side.</summary>
        public bool VerifyCode(string secret, string code, int discrepancy = 1)
        {
            if (secret == null || code == null)
                return false;
            long matched;
            return CreateTotp(secret).VerifyTotp(DateTime.UtcNow, code.Trim(), out matched, new VerificationWindow(discrepancy, discrepancy));
        }

        private Totp CreateTotp(string secret)
        {
            var key = Base32Encoding.ToBytes(secret);
            OtpHashMode mode;
            switch (algorithm)
            {
                case Algorithm.SHA256: mode = OtpHashMode.Sha256; break;
                case Algorithm.SHA512: mode = OtpHashMode.Sha512; break;
                case Algorithm.SHA1: mode = OtpHashMode.Sha1; break;
                default: throw new NotSupportedException("Algorithm " + algorithm + " is not supported");
            }
            return new Totp(key, period, mode, digits);
        }
    }
}
