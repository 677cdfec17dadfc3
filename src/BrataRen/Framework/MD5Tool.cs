/*
 * Turns a string into the lower-case hex text of the MD5 digest of its UTF-8 bytes; MD5 gives 16
 * bytes, so the result is always 32 characters.
 */
using System.Security.Cryptography;
using System.Text;

namespace BrataRen.Framework
{
    public static class MD5Tool
    {
        /// <summary>
        /// Lower-case hex MD5 digest of the UTF-8 bytes of input.
        /// </summary>
        public static string CalculateMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    // "x2" pads each byte to two lower-case hex digits, so byte 10 becomes "0a".
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
