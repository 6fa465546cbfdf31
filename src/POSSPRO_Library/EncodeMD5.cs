using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace POSSPRO_Library
{
    public static class EncodeMD5
    {
        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 text.
        /// </summary>
        public static string Encode(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        /// <summary>
        /// Lower-case hex MD5 of the file, or string.Empty when there is no such file.
        /// </summary>
        public static string CalculateFileMD5(string path)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                return ToHex(md5.ComputeHash(stream));
            }
        }

        private static string ToHex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
        }
    }
}
