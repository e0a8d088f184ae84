using System;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Decoder for LZF data (liblzf format): a control byte below 32 starts a run of that many
    /// plus one literal bytes; any other control byte is a back reference whose top three bits
    /// give the length (7 means an extra length byte follows) and whose low five bits and the next
    /// byte give the offset.
    /// </summary>
    public class LZF
    {
        /// <summary>
        /// Decompresses the first len bytes of data; corrupt input throws a FormatException.
        /// </summary>
        public byte[] DecompressBytes(byte[] data, int len)
        {
            byte[] output = new byte[Math.Max(64, len * 4)];
            int inPos = 0;
            int outPos = 0;
            while (inPos < len)
            {
                int ctrl = data[inPos++];
                if (ctrl < 32)
                {
                    int run = ctrl + 1;
                    if (inPos + run > len)
                    {
                        throw new FormatException("LZF literal run past the end of the input");
                    }
                    EnsureCapacity(ref output, outPos + run);
                    Buffer.BlockCopy(data, inPos, output, outPos, run);
                    inPos += run;
                    outPos += run;
                }
                else
                {
                    int length = ctrl >> 5;
                    if (length == 7)
                    {
                        if (inPos >= len)
                        {
                            throw new FormatException("LZF length byte past the end of the input");
                        }
                        length += data[inPos++];
                    }
                    length += 2;
                    if (inPos >= len)
                    {
                        throw new FormatException("LZF offset byte past the end of the input");
                    }
                    int refPos = outPos - ((ctrl & 0x1f) << 8) - 1 - data[inPos++];
                    if (refPos < 0)
                    {
                        throw new FormatException("LZF back reference before the start of the output");
                    }
                    EnsureCapacity(ref output, outPos + length);
                    for (int k = 0; k < length; k++)
                    {
                        output[outPos++] = output[refPos++];
                    }
                }
            }
            byte[] result = new byte[outPos];
            Buffer.BlockCopy(output, 0, result, 0, outPos);
            return result;
        }

        private static void EnsureCapacity(ref byte[] buffer, int size)
        {
            if (size > buffer.Length)
            {
                Array.Resize(ref buffer, Math.Max(size, buffer.Length * 2));
            }
        }
    }
}
