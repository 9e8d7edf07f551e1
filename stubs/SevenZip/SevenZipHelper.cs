// Stand-in for SevenZip.Compression.LZMA.SevenZipHelper: LZMA through SharpCompress.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// LZMA "alone" layout: 5 bytes of coder properties, the uncompressed length as a
    /// little-endian 64-bit number, then the compressed data.
    /// </summary>
    public static class SevenZipHelper
    {
        public static byte[] Compress(byte[] inputBytes)
        {
            using (MemoryStream packed = new MemoryStream())
            {
                byte[] properties;
                using (MemoryStream body = new MemoryStream())
                {
                    using (LzmaStream encoder = new LzmaStream(new LzmaEncoderProperties(false, 1 << 23), false, body))
                    {
                        properties = encoder.Properties;
                        encoder.Write(inputBytes, 0, inputBytes.Length);
                    }
                    packed.Write(properties, 0, 5);
                    packed.Write(BitConverter.GetBytes((long)inputBytes.Length), 0, 8);
                    byte[] data = body.ToArray();
                    packed.Write(data, 0, data.Length);
                }
                return packed.ToArray();
            }
        }

        public static byte[] Decompress(byte[] inputBytes)
        {
            byte[] properties = new byte[5];
            Array.Copy(inputBytes, 0, properties, 0, 5);
            long outSize = BitConverter.ToInt64(inputBytes, 5);
            byte[] result = new byte[outSize];
            using (MemoryStream input = new MemoryStream(inputBytes, 13, inputBytes.Length - 13))
            using (LzmaStream decoder = new LzmaStream(properties, input, input.Length, outSize))
            {
                int read = 0;
                while (read < outSize)
                {
                    int n = decoder.Read(result, read, (int)(outSize - read));
                    if (n <= 0) throw new InvalidDataException("LZMA data ends before the stated length.");
                    read += n;
                }
            }
            return result;
        }
    }
}
