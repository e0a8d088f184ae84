// Stand-in for Unity's Texture2D: keeps its size and the encoded bytes it was loaded from; reading the screen draws nothing.
using System;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private byte[] _encoded;

        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
                return false;
            _encoded = data;
            int w, h;
            if (TryReadSize(data, out w, out h))
            {
                _width = w;
                _height = h;
            }
            return true;
        }

        /// <summary>
        /// Copies no pixels here; Unity reads them from the active render target into this texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        /// <summary>
        /// Returns the bytes last loaded, unchanged and in whatever format they had, or an empty
        /// array; Unity encodes the texture's current pixels.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            return _encoded ?? Array.Empty<byte>();
        }

        public byte[] EncodeToJPG()
        {
            return _encoded ?? Array.Empty<byte>();
        }

        private static bool TryReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return w > 0 && h > 0;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
                return false;
            int i = 2;
            while (i + 9 < d.Length && d[i] == 0xFF)
            {
                byte marker = d[i + 1];
                int length = (d[i + 2] << 8) | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return w > 0 && h > 0;
                }
                i += 2 + length;
            }
            return false;
        }
    }
}
