// Stand-in for Microsoft.AspNet.Identity: the password hasher and the operation result that
// WeOnlineApp and the IwbZero stand-in use. Passwords are salted PBKDF2-SHA256 hashes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Microsoft.AspNet.Identity
{
    public enum PasswordVerificationResult
    {
        Failed = 0,
        Success = 1
    }

    public class PasswordHasher
    {
        private const int SaltSize = 16;
        private const int HashSize = 32;
        private const int Iterations = 10000;

        /// <summary>
        /// Output is base64 of salt then hash with no version byte; ASP.NET Identity's
        /// PasswordHasher prepends a zero byte and uses HMAC-SHA1 at 1000 iterations, so hashes do
        /// not verify across the two.
        /// </summary>
        public virtual string HashPassword(string password)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            var hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, HashSize);
            return Convert.ToBase64String(salt.Concat(hash).ToArray());
        }

        public virtual PasswordVerificationResult VerifyHashedPassword(string hashedPassword, string providedPassword)
        {
            if (hashedPassword == null || providedPassword == null)
            {
                return PasswordVerificationResult.Failed;
            }
            byte[] stored;
            try
            {
                stored = Convert.FromBase64String(hashedPassword);
            }
            catch (FormatException)
            {
                return PasswordVerificationResult.Failed;
            }
            if (stored.Length != SaltSize + HashSize)
            {
                return PasswordVerificationResult.Failed;
            }
            var hash = Rfc2898DeriveBytes.Pbkdf2(providedPassword, stored.Take(SaltSize).ToArray(), Iterations, HashAlgorithmName.SHA256, HashSize);
            return CryptographicOperations.FixedTimeEquals(hash, stored.Skip(SaltSize).ToArray())
                ? PasswordVerificationResult.Success
                : PasswordVerificationResult.Failed;
        }
    }

    public class IdentityResult
    {
        public IdentityResult(IEnumerable<string> errors)
        {
            Errors = (errors ?? Enumerable.Empty<string>()).ToList();
            Succeeded = !Errors.Any();
        }

        public bool Succeeded { get; }

        public IEnumerable<string> Errors { get; }

        public static IdentityResult Success => new IdentityResult(null);

        public static IdentityResult Failed(params string[] errors)
        {
            return new IdentityResult(errors);
        }
    }
}
