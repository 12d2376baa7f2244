// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GameServer
{
    /// <summary>A 1x1 PNG (one opaque white pixel), built in code: the placeholder for missing images.</summary>
    internal static class Png
    {
        private static readonly byte[] sSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static readonly uint[] sCrcTable = MakeCrcTable();
        private static byte[] sOnePixel;

        public static byte[] OnePixel()
        {
            if (sOnePixel == null)
                sOnePixel = Build(255, 255, 255, 255);
            return (byte[])sOnePixel.Clone();
        }

        public static byte[] Build(byte r, byte g, byte b, byte a)
        {
            using (var png = new MemoryStream())
            {
                png.Write(sSignature, 0, sSignature.Length);

                // IHDR: width 1, height 1, bit depth 8, colour type 6 (RGBA), deflate, no filter, no interlace.
                byte[] header = { 0, 0, 0, 1, 0, 0, 0, 1, 8, 6, 0, 0, 0 };
                WriteChunk(png, "IHDR", header);

                // One scanline: filter byte 0, then the pixel.
                byte[] raw = { 0, r, g, b, a };
                byte[] compressed;
                using (var deflated = new MemoryStream())
                {
                    using (var zlib = new ZLibStream(deflated, CompressionLevel.Optimal, true))
                    {
                        zlib.Write(raw, 0, raw.Length);
                    }

                    compressed = deflated.ToArray();
                }

                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            WriteBigEndian(stream, (uint)data.Length);
            stream.Write(typeBytes, 0, typeBytes.Length);
            stream.Write(data, 0, data.Length);

            uint crc = 0xFFFFFFFFu;
            crc = Update(crc, typeBytes);
            crc = Update(crc, data);
            WriteBigEndian(stream, crc ^ 0xFFFFFFFFu);
        }

        private static void WriteBigEndian(Stream stream, uint value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        private static uint Update(uint crc, byte[] bytes)
        {
            foreach (byte b in bytes)
                crc = sCrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        private static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }

            return table;
        }
    }
}
