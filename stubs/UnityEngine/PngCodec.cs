// Stand-in for the Unity engine (UnityEngine): the PNG reading and writing behind
// Texture2D.LoadImage and EncodeToPNG (the stand-in's own; Unity does this natively).
// Reads 8-bit, non-interlaced PNGs of every colour type; writes 8-bit RGBA.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class PngCodec
    {
        private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] _crcTable;

        public static bool IsPng(byte[] data)
        {
            if (data == null || data.Length < 8) return false;
            for (int i = 0; i < 8; i++)
                if (data[i] != Signature[i]) return false;
            return true;
        }

        private static int ReadInt(byte[] d, int at)
        {
            return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3];
        }

        public static bool TryReadSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (!IsPng(data) || data.Length < 24) return false;
            width = ReadInt(data, 16);
            height = ReadInt(data, 20);
            return width > 0 && height > 0;
        }

        // Unity's textures start at the bottom row; PNG files at the top one.
        public static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            try
            {
                return Decode(data, out width, out height, out pixels);
            }
            catch (Exception)
            {
                pixels = null;
                return false;
            }
        }

        private static bool Decode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0;
            pixels = null;
            if (!IsPng(data)) return false;
            int pos = 8, bitDepth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, alphas = null;
            MemoryStream idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int length = ReadInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int body = pos + 8;
                if (length < 0 || body + length > data.Length) return false;
                if (type == "IHDR")
                {
                    width = ReadInt(data, body);
                    height = ReadInt(data, body + 4);
                    bitDepth = data[body + 8];
                    colorType = data[body + 9];
                    interlace = data[body + 12];
                }
                else if (type == "PLTE") { palette = new byte[length]; Array.Copy(data, body, palette, 0, length); }
                else if (type == "tRNS") { alphas = new byte[length]; Array.Copy(data, body, alphas, 0, length); }
                else if (type == "IDAT") idat.Write(data, body, length);
                else if (type == "IEND") break;
                pos = body + length + 4;
            }
            if (width <= 0 || height <= 0 || bitDepth != 8 || interlace != 0) return false;
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; if (palette == null) return false; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            int stride = width * channels;
            byte[] raw;
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                z.CopyTo(output);
                raw = output.ToArray();
            }
            if (raw.Length < (stride + 1) * height) return false;
            byte[] previous = new byte[stride];
            byte[] line = new byte[stride];
            pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                Array.Copy(raw, y * (stride + 1) + 1, line, 0, stride);
                Unfilter(filter, line, previous, channels);
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                {
                    int i = x * channels;
                    Color32 c;
                    switch (colorType)
                    {
                        case 0: c = new Color32(line[i], line[i], line[i], 255); break;
                        case 2: c = new Color32(line[i], line[i + 1], line[i + 2], 255); break;
                        case 3:
                            int p = line[i];
                            c = new Color32(palette[p * 3], palette[p * 3 + 1], palette[p * 3 + 2],
                                alphas != null && p < alphas.Length ? alphas[p] : (byte)255);
                            break;
                        case 4: c = new Color32(line[i], line[i], line[i], line[i + 1]); break;
                        default: c = new Color32(line[i], line[i + 1], line[i + 2], line[i + 3]); break;
                    }
                    pixels[row + x] = c;
                }
                byte[] swap = previous;
                previous = line;
                line = swap;
            }
            return true;
        }

        private static void Unfilter(int filter, byte[] line, byte[] previous, int bpp)
        {
            for (int i = 0; i < line.Length; i++)
            {
                int a = i >= bpp ? line[i - bpp] : 0;
                int b = previous[i];
                int c = i >= bpp ? previous[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 1: add = a; break;
                    case 2: add = b; break;
                    case 3: add = (a + b) / 2; break;
                    case 4:
                        int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
                        add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                        break;
                    default: add = 0; break;
                }
                line[i] = (byte)(line[i] + add);
            }
        }

        public static byte[] Encode(int width, int height, Color32[] pixels)
        {
            width = Math.Max(width, 0);
            height = Math.Max(height, 0);
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(Signature, 0, Signature.Length);
                byte[] header = new byte[13];
                WriteInt(header, 0, width);
                WriteInt(header, 4, height);
                header[8] = 8;
                header[9] = 6;
                WriteChunk(png, "IHDR", header);
                byte[] raw = new byte[(width * 4 + 1) * height];
                for (int y = 0; y < height; y++)
                {
                    int at = y * (width * 4 + 1);
                    raw[at++] = 0;
                    int row = (height - 1 - y) * width;
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[row + x];
                        raw[at++] = c.r;
                        raw[at++] = c.g;
                        raw[at++] = c.b;
                        raw[at++] = c.a;
                    }
                }
                using (MemoryStream deflated = new MemoryStream())
                {
                    using (ZLibStream z = new ZLibStream(deflated, CompressionLevel.Optimal, true))
                        z.Write(raw, 0, raw.Length);
                    WriteChunk(png, "IDAT", deflated.ToArray());
                }
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static void WriteInt(byte[] d, int at, int value)
        {
            d[at] = (byte)(value >> 24);
            d[at + 1] = (byte)(value >> 16);
            d[at + 2] = (byte)(value >> 8);
            d[at + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] body)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            stream.Write(head, 0, 8);
            stream.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFFu;
            crc = Crc(crc, head, 4, 4);
            crc = Crc(crc, body, 0, body.Length);
            byte[] tail = new byte[4];
            WriteInt(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            stream.Write(tail, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data, int offset, int count)
        {
            if (_crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                _crcTable = table;
            }
            for (int i = offset; i < offset + count; i++)
                crc = _crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}
