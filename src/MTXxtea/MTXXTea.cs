/*
 * Encrypt packs the string's UTF-8 bytes into words, appends the byte count as one more word,
 * scrambles all words in place with Encode under KeyWords, and unpacks every word, so its output
 * is four bytes per word. Decrypt packs the bytes without adding a word and runs Decode, which
 * undoes Encode step by step with the same Mix. It then reads the last word as the plain length
 * and unpacks only that many bytes. DecryptToString adds the UTF-8 decoding, and no state is kept
 * between calls.
 */
using System;
using QuabeRex.Utils;

namespace MTXxtea
{
    /// <summary>
    /// XXTEA (corrected block TEA) over little-endian 32-bit words. The key is the UTF-8 bytes of
    /// the key string, cut or zero-padded to 16 bytes. The plain data's byte length is stored as
    /// an extra last word before encrypting, so decryption restores the exact bytes and can tell a
    /// wrong key or damaged data, for which it gives null.
    /// </summary>
    public static class MTXXTea
    {
        private const uint DELTA = 0x9E3779B9;

        public static byte[] Encrypt(string data, string key)
        {
            if (string.IsNullOrEmpty(data))
            {
                // An empty string round-trips, because Decrypt returns an empty array unchanged.
                return new byte[0];
            }
            uint[] words = ToWords(FileUtil.utf8NoBOM.GetBytes(data), true);
            Encode(words, KeyWords(key));
            return ToBytes(words, words.Length * 4);
        }

        public static byte[] Decrypt(byte[] data, string key)
        {
            if (data == null || data.Length == 0)
            {
                return data;
            }
            // Any non-empty output of Encrypt is whole words and has at least two of them: one
            // data word and the length word.
            if (data.Length % 4 != 0 || data.Length < 8)
            {
                return null;
            }
            uint[] words = ToWords(data, false);
            Decode(words, KeyWords(key));
            long length = words[words.Length - 1];
            long capacity = (words.Length - 1) * 4L;
            // The stored length must end inside the last data word: with 12 bytes, capacity is 8,
            // so only lengths 5 to 8 pass.
            if (length > capacity || length < capacity - 3)
            {
                return null;
            }
            return ToBytes(words, (int)length);
        }

        public static string DecryptToString(byte[] data, string key)
        {
            byte[] plain = Decrypt(data, key);
            return plain == null ? null : FileUtil.utf8NoBOM.GetString(plain);
        }

        private static uint[] KeyWords(string key)
        {
            byte[] keyBytes = new byte[16];
            byte[] raw = FileUtil.utf8NoBOM.GetBytes(key ?? string.Empty);
            Buffer.BlockCopy(raw, 0, keyBytes, 0, Math.Min(raw.Length, 16));
            return ToWords(keyBytes, false);
        }

        private static uint[] ToWords(byte[] bytes, bool appendLength)
        {
            int count = (bytes.Length + 3) / 4;
            uint[] words = new uint[appendLength ? count + 1 : count];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Byte i goes into word i/4 at bit 8*(i%4), little-endian, so 5 bytes fill two
                // words and the second holds only byte 4.
                words[i >> 2] |= (uint)bytes[i] << ((i & 3) << 3);
            }
            if (appendLength)
            {
                words[count] = (uint)bytes.Length;
            }
            return words;
        }

        private static byte[] ToBytes(uint[] words, int length)
        {
            byte[] bytes = new byte[length];
            for (int i = 0; i < length; i++)
            {
                bytes[i] = (byte)(words[i >> 2] >> ((i & 3) << 3));
            }
            return bytes;
        }

        private static uint Mix(uint sum, uint y, uint z, int p, uint e, uint[] k)
        {
            return (((z >> 5) ^ (y << 2)) + ((y >> 3) ^ (z << 4))) ^ ((sum ^ y) + (k[(p & 3) ^ e] ^ z));
        }

        private static void Encode(uint[] v, uint[] k)
        {
            int n = v.Length;
            // Longer arrays get fewer rounds: 2 words get 32 and 3 words get 23.
            int rounds = 6 + 52 / n;
            uint sum = 0;
            uint z = v[n - 1];
            uint y;
            while (rounds-- > 0)
            {
                sum += DELTA;
                uint e = (sum >> 2) & 3;
                int p;
                for (p = 0; p < n - 1; p++)
                {
                    y = v[p + 1];
                    z = v[p] += Mix(sum, y, z, p, e, k);
                }
                y = v[0];
                // Here p equals n-1, and y is the first word as already updated in this round,
                // which closes the ring.
                z = v[n - 1] += Mix(sum, y, z, p, e, k);
            }
        }

        private static void Decode(uint[] v, uint[] k)
        {
            int n = v.Length;
            int rounds = 6 + 52 / n;
            // Starts from the sum that Encode reaches after the same number of rounds; the product
            // wraps around, hence unchecked.
            uint sum = unchecked((uint)rounds * DELTA);
            uint y = v[0];
            uint z;
            while (rounds-- > 0)
            {
                uint e = (sum >> 2) & 3;
                int p;
                for (p = n - 1; p > 0; p--)
                {
                    z = v[p - 1];
                    y = v[p] -= Mix(sum, y, z, p, e, k);
                }
                z = v[n - 1];
                y = v[0] -= Mix(sum, y, z, p, e, k);
                sum -= DELTA;
            }
        }
    }
}
