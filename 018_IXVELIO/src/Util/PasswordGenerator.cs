using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace IXVELIO.Util
{
    /// <summary>
    /// Random passwords of a length between minLength and maxLength holding at least the given
    /// numbers of lowercase, uppercase, numeric and special characters.
    /// </summary>
    public class PasswordGenerator
    {
        private const string LOWERCASE = "abcdefghijkmnopqrstuvwxyz";
        private const string UPPERCASE = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string NUMERIC = "23456789";
        private const string SPECIAL = "!@#$%&*?";

        private readonly int minLength, maxLength, minLowercase, minUppercase, minNumeric, minSpecial;

        public PasswordGenerator(int minLength = 8, int maxLength = 12, int minLowercase = 1, int minUppercase = 1, int minNumeric = 1, int minSpecial = 0)
        {
            this.minLength = minLength;
            this.maxLength = Math.Max(minLength, maxLength);
            this.minLowercase = minLowercase;
            this.minUppercase = minUppercase;
            this.minNumeric = minNumeric;
            this.minSpecial = minSpecial;
        }

        public string Generate()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                int length = minLength + Next(rng, maxLength - minLength + 1);
                length = Math.Max(length, minLowercase + minUppercase + minNumeric + minSpecial);

                var chars = new List<char>();
                AddRandom(rng, chars, LOWERCASE, minLowercase);
                AddRandom(rng, chars, UPPERCASE, minUppercase);
                AddRandom(rng, chars, NUMERIC, minNumeric);
                AddRandom(rng, chars, SPECIAL, minSpecial);
                AddRandom(rng, chars, LOWERCASE + UPPERCASE + NUMERIC + (minSpecial > 0 ? SPECIAL : ""), length - chars.Count);

                // Fisher-Yates, so the required characters are not grouped at the front.
                for (int i = chars.Count - 1; i > 0; i--)
                {
                    int j = Next(rng, i + 1);
                    char t = chars[i]; chars[i] = chars[j]; chars[j] = t;
                }
                return new string(chars.ToArray());
            }
        }

        private static void AddRandom(RandomNumberGenerator rng, List<char> chars, string set, int count)
        {
            for (int i = 0; i < count; i++)
                chars.Add(set[Next(rng, set.Length)]);
        }

        private static int Next(RandomNumberGenerator rng, int maxExclusive)
        {
            var bytes = new byte[4];
            rng.GetBytes(bytes);
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxExclusive);
        }
    }
}
