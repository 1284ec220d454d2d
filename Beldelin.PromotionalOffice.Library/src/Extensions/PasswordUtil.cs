using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Beldelin.PromotionalOffice.Common.Extensions
{
    /// <summary>
    /// Salted password hashes as kept in [User].[PasswordHashWithSalt]: Base64 of the hash of the
    /// UTF-8 password followed by the salt, then the salt itself.
    /// </summary>
    public static class PasswordUtil
    {
        /// <summary>
        /// Used when no hash algorithm name is given.
        /// </summary>
        private const string DefaultHashAlgorithm = "SHA256";

        public static string ComputeHash(this string plainText, string hashAlgorithm, byte[] salt)
        {
            using (var algorithm = HashAlgorithm.Create(hashAlgorithm ?? DefaultHashAlgorithm))
            {
                var hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(plainText).Concat(salt).ToArray());
                return Convert.ToBase64String(hash.Concat(salt).ToArray());
            }
        }

        /// <summary>
        /// True when hashing the password with the salt stored in hashWithSalt gives hashWithSalt
        /// again; an empty or malformed stored value never matches.
        /// </summary>
        public static bool VerifyHash(this string plainText, string hashAlgorithm, string hashWithSalt)
        {
            byte[] stored;
            try
            {
                stored = Convert.FromBase64String(hashWithSalt ?? string.Empty);
            }
            catch (FormatException)
            {
                return false;
            }

            int hashLength;
            using (var algorithm = HashAlgorithm.Create(hashAlgorithm ?? DefaultHashAlgorithm))
            {
                hashLength = algorithm.HashSize / 8;
            }

            if (stored.Length <= hashLength)
            {
                return false;
            }

            return plainText.ComputeHash(hashAlgorithm, stored.Skip(hashLength).ToArray()) == hashWithSalt;
        }
    }
}
