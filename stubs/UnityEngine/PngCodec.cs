// Part of the Unity stand-in (not a Unity type): the PNG writer and reader behind ImageConversion's
// EncodeToPNG and LoadImage. It writes 8-bit RGB or RGBA images (zlib via ZLibStream, filter None) and
// reads non-interlaced 8-bit greyscale, RGB, grey+alpha and RGBA PNGs (any row filter); it reads no
// palette, 16-bit or interlaced images.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	internal static class PngCodec
	{
		static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		// pixels: RGBA, 4 bytes a pixel, row 0 at the bottom (Texture2D's layout).
		public static byte[] Encode(byte[] pixels, int width, int height, bool alpha)
		{
			int channels = alpha ? 4 : 3;
			int stride = width * channels;
			byte[] raw = new byte[(stride + 1) * height];
			for (int row = 0; row < height; row++)
			{
				// PNG stores the top row first.
				int y = height - 1 - row;
				int o = row * (stride + 1);
				raw[o++] = 0;
				for (int x = 0; x < width; x++)
				{
					int i = (y * width + x) * 4;
					for (int c = 0; c < channels; c++)
						raw[o++] = pixels[i + c];
				}
			}

			MemoryStream compressed = new MemoryStream();
			using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
				z.Write(raw, 0, raw.Length);

			MemoryStream png = new MemoryStream();
			png.Write(signature, 0, signature.Length);
			byte[] header = new byte[13];
			WriteUInt32(header, 0, (uint)width);
			WriteUInt32(header, 4, (uint)height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			header[10] = 0;
			header[11] = 0;
			header[12] = 0;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		public static bool IsPng(byte[] data)
		{
			if (data == null || data.Length < signature.Length)
				return false;
			for (int i = 0; i < signature.Length; i++)
				if (data[i] != signature[i])
					return false;
			return true;
		}

		// Returns the pixels in Texture2D's layout, or null when the data is not a PNG this reader handles.
		public static byte[] Decode(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (!IsPng(data))
				return null;
			int colorType = -1;
			MemoryStream idat = new MemoryStream();
			int p = signature.Length;
			bool ended = false;
			while (p + 12 <= data.Length && !ended)
			{
				int length = (int)ReadUInt32(data, p);
				if (length < 0 || p + 12 + length > data.Length)
					return null;
				string type = Encoding.ASCII.GetString(data, p + 4, 4);
				if (Crc32.Compute(data, p + 4, length + 4) != ReadUInt32(data, p + 8 + length))
					return null;
				int body = p + 8;
				if (type == "IHDR")
				{
					width = (int)ReadUInt32(data, body);
					height = (int)ReadUInt32(data, body + 4);
					int bitDepth = data[body + 8];
					colorType = data[body + 9];
					int interlace = data[body + 12];
					if (bitDepth != 8 || interlace != 0 || (colorType != 0 && colorType != 2 && colorType != 4 && colorType != 6))
						return null;
				}
				else if (type == "IDAT")
					idat.Write(data, body, length);
				else if (type == "IEND")
					ended = true;
				p += 12 + length;
			}
			if (colorType < 0 || width <= 0 || height <= 0)
				return null;

			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : 4;
			int stride = width * channels;
			byte[] raw = new byte[stride * height];
			try
			{
				idat.Position = 0;
				using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
				{
					byte[] previous = new byte[stride];
					byte[] line = new byte[stride];
					for (int row = 0; row < height; row++)
					{
						int filter = z.ReadByte();
						if (filter < 0 || filter > 4)
							return null;
						z.ReadExactly(line, 0, stride);
						Unfilter(filter, line, previous, channels);
						Buffer.BlockCopy(line, 0, raw, row * stride, stride);
						byte[] swap = previous;
						previous = line;
						line = swap;
					}
				}
			}
			catch (InvalidDataException)
			{
				return null;
			}
			catch (EndOfStreamException)
			{
				return null;
			}

			byte[] pixels = new byte[width * height * 4];
			for (int row = 0; row < height; row++)
			{
				int y = height - 1 - row;
				for (int x = 0; x < width; x++)
				{
					int s = row * stride + x * channels;
					int d = (y * width + x) * 4;
					switch (channels)
					{
						case 1:
							pixels[d] = pixels[d + 1] = pixels[d + 2] = raw[s];
							pixels[d + 3] = 255;
							break;
						case 2:
							pixels[d] = pixels[d + 1] = pixels[d + 2] = raw[s];
							pixels[d + 3] = raw[s + 1];
							break;
						case 3:
							pixels[d] = raw[s];
							pixels[d + 1] = raw[s + 1];
							pixels[d + 2] = raw[s + 2];
							pixels[d + 3] = 255;
							break;
						default:
							pixels[d] = raw[s];
							pixels[d + 1] = raw[s + 1];
							pixels[d + 2] = raw[s + 2];
							pixels[d + 3] = raw[s + 3];
							break;
					}
				}
			}
			return pixels;
		}

		static void Unfilter(int filter, byte[] line, byte[] previous, int bpp)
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
					case 4: add = Paeth(a, b, c); break;
					default: add = 0; break;
				}
				line[i] = (byte)(line[i] + add);
			}
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc)
				return a;
			return pb <= pc ? b : c;
		}

		static void WriteChunk(Stream s, string type, byte[] body)
		{
			byte[] chunk = new byte[body.Length + 12];
			WriteUInt32(chunk, 0, (uint)body.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			Buffer.BlockCopy(body, 0, chunk, 8, body.Length);
			WriteUInt32(chunk, 8 + body.Length, Crc32.Compute(chunk, 4, body.Length + 4));
			s.Write(chunk, 0, chunk.Length);
		}

		static void WriteUInt32(byte[] b, int o, uint v)
		{
			b[o] = (byte)(v >> 24);
			b[o + 1] = (byte)(v >> 16);
			b[o + 2] = (byte)(v >> 8);
			b[o + 3] = (byte)v;
		}

		static uint ReadUInt32(byte[] b, int o)
		{
			return ((uint)b[o] << 24) | ((uint)b[o + 1] << 16) | ((uint)b[o + 2] << 8) | b[o + 3];
		}
	}
}
