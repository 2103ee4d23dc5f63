/*
 * Creates password strings with a fresh 8-byte random salt. It verifies a password by running the
 * derivation again with the salt and iteration count read from the stored string, then comparing
 * the two whole strings.
 */
using System;
using System.Security.Cryptography;

namespace AlmeVo
{
    /// <summary>
    /// Database user passwords stored as "SHA-256:salt:iterations:hash" (hex): a salted, iterated
    /// SHA-256 (PBKDF2-HMAC-SHA256).
    /// </summary>
    public static class P6PasswdTool
    {
        public static bool isP6PasswdEqual(string plain, string stored)
        {
            string[] parts = stored.Split(':');
            if (parts.Length != 4) return false;
            // The iteration count is read as hex, matching encrypt's ToString("X"), and the
            // comparison ignores hex case. A malformed salt or count makes the parsing throw
            // rather than return false.
            return encrypt(plain, fromHex(parts[1]), Convert.ToInt32(parts[2], 16)).Equals(stored, StringComparison.OrdinalIgnoreCase);
        }

        public static string encrypt(string plain)
        {
            byte[] salt = new byte[8];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            // 0x2710 is 10000 iterations, which appear in the result as 2710.
            return encrypt(plain, salt, 0x2710);
        }

        private static string encrypt(string plain, byte[] salt, int iterations)
        {
            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(plain, salt, iterations, HashAlgorithmName.SHA256))
                return "SHA-256:" + BitConverter.ToString(salt).Replace("-", "") + ":" + iterations.ToString("X") + ":" + BitConverter.ToString(pbkdf2.GetBytes(32)).Replace("-", "");
        }

        private static byte[] fromHex(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }
    }
}
