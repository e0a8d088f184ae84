/*
 * Hashes either a string's bytes, encoded by FileUtil.utf8NoBOM, or a file's contents with MD5.
 * The 16-byte digest is returned as 32 lowercase hex characters built by ToHex.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QuabeRex.Utils
{
    /// <summary>
    /// MD5 digests as lowercase hex, used to sign requests and check downloaded files.
    /// </summary>
    public static class MTSecurity
    {
        public static string Md5Sum(string str)
        {
            return ToHex(MD5.HashData(FileUtil.utf8NoBOM.GetBytes(str)));
        }

        public static string Md5File(string path)
        {
            // The using block closes the file even if hashing throws.
            using (FileStream stream = File.OpenRead(path))
            {
                return ToHex(MD5.HashData(stream));
            }
        }

        private static string ToHex(byte[] hash)
        {
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                // "x2" pads each byte to two digits, so 10 becomes "0a".
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
