/*
 * Computes the MD5-based crypt string. CryptMd5 reads the password and salt with ReadString and
 * mixes them through Md5 into a first digest. It then reworks that digest in 1000 rounds, and To64
 * spells the 16 digest bytes as 22 characters from Itoa64. Md5 hashes the concatenation of its
 * parts, so no state is shared between calls.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace TELBEVIO_ENCRYPT
{
    /// <summary>
    /// The MD5-based crypt ("$1$"): both inputs end at their first NUL (or the array's end).
    /// </summary>
    public class CryptImpl
    {
        private const string Magic = "$1$";
        private const string Itoa64 = "./0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// Returns "$1$" + salt + "$" + 22 characters. A leading "$1$" of the salt is skipped, and the
        /// salt ends at "$" or after 8 characters.
        /// </summary>
        public static string CryptMd5(ArrayPointer<byte> password, ArrayPointer<byte> salt)
        {
            // There is no length cap here, and stop 0 means only a NUL or the array's end ends the
            // password.
            byte[] pw = ReadString(password, int.MaxValue, 0);
            ArrayPointer<byte> saltStart = StartsWithMagic(salt) ? salt.Add(Magic.Length) : salt;
            // At most 8 bytes are read, so the salt "INSTALL-0001" becomes "INSTALL-", which
            // matches the test's expected "$1$INSTALL-$...".
            byte[] sl = ReadString(saltStart, 8, (byte)'$');
            byte[] magic = Encoding.ASCII.GetBytes(Magic);

            byte[] alternate = Md5(pw, sl, pw);
            List<byte> context = new List<byte>();
            context.AddRange(pw);
            context.AddRange(magic);
            context.AddRange(sl);
            // This adds one alternate byte per password byte, in pieces of up to 16, so a 41-byte
            // password adds 16, 16 and 9.
            for (int left = pw.Length; left > 0; left -= 16)
            {
                context.AddRange(Slice(alternate, left > 16 ? 16 : left));
            }
            // Walks the length's bits from the lowest. Length 8 (binary 1000) adds pw[0], pw[0],
            // pw[0] and then 0. An empty password skips the loop, so pw[0] is only read when it
            // exists.
            for (int i = pw.Length; i != 0; i >>= 1)
            {
                context.Add((i & 1) != 0 ? (byte)0 : pw[0]);
            }
            byte[] final = Md5(context.ToArray());

            for (int i = 0; i < 1000; i++)
            {
                // Round 0 hashes final + pw, because 0 is a multiple of both 3 and 7. Odd rounds
                // put the password first and the digest last.
                final = Md5((i & 1) != 0 ? pw : final,
                    (i % 3) != 0 ? sl : new byte[0],
                    (i % 7) != 0 ? pw : new byte[0],
                    (i & 1) != 0 ? final : pw);
            }

            StringBuilder result = new StringBuilder(Magic + Encoding.ASCII.GetString(sl) + "$");
            // Five groups of three bytes give 4 characters each and final[11] gives 2, which is 22
            // in all; each digest byte is used exactly once.
            To64(result, (final[0] << 16) | (final[6] << 8) | final[12], 4);
            To64(result, (final[1] << 16) | (final[7] << 8) | final[13], 4);
            To64(result, (final[2] << 16) | (final[8] << 8) | final[14], 4);
            To64(result, (final[3] << 16) | (final[9] << 8) | final[15], 4);
            To64(result, (final[4] << 16) | (final[10] << 8) | final[5], 4);
            To64(result, final[11], 2);
            return result.ToString();
        }

        private static bool StartsWithMagic(ArrayPointer<byte> salt)
        {
            for (int i = 0; i < Magic.Length; i++)
            {
                // The length is checked first, so a salt shorter than "$1$" is read unchanged.
                if (i >= salt.Length || salt[i] != Magic[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static byte[] ReadString(ArrayPointer<byte> text, int maxLength, byte stop)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < text.Length && bytes.Count < maxLength && text[i] != 0 && (stop == 0 || text[i] != stop); i++)
            {
                bytes.Add(text[i]);
            }
            return bytes.ToArray();
        }

        private static byte[] Slice(byte[] bytes, int count)
        {
            byte[] part = new byte[count];
            System.Array.Copy(bytes, part, count);
            return part;
        }

        private static byte[] Md5(params byte[][] parts)
        {
            List<byte> all = new List<byte>();
            foreach (byte[] part in parts)
            {
                all.AddRange(part);
            }
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(all.ToArray());
            }
        }

        private static void To64(StringBuilder result, int value, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // The low six bits come first, so a value of 0 gives "....".
                result.Append(Itoa64[value & 0x3f]);
                value >>= 6;
            }
        }
    }
}
