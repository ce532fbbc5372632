// Part of the Unity stand-in (not a Unity type): the JPEG writer and reader behind ImageConversion's
// EncodeToJPG and LoadImage. It writes baseline JFIF (YCbCr, no subsampling, the standard Huffman
// tables, quality 75 by default) and reads baseline Huffman JPEGs (greyscale or YCbCr, any sampling,
// restart markers); it reads no progressive or arithmetic-coded files.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	internal static class JpegCodec
	{
		static readonly int[] zigzag = {
			0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5,
			12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
			35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51,
			58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };

		static readonly int[] lumQuant = {
			16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55,
			14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
			18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92,
			49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };

		static readonly int[] chromQuant = {
			17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99,
			24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
			99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };

		static readonly byte[] dcLumBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
		static readonly byte[] dcLumVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		static readonly byte[] dcChromBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
		static readonly byte[] dcChromVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
		static readonly byte[] acLumBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
		static readonly byte[] acLumVals = {
			0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
			0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
			0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
			0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
			0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
			0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
			0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
			0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
			0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
			0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
			0xf9, 0xfa };
		static readonly byte[] acChromBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
		static readonly byte[] acChromVals = {
			0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
			0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
			0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
			0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
			0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
			0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
			0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
			0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
			0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
			0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
			0xf9, 0xfa };

		// cosTable[x, u] = C(u)/2 * cos((2x+1) u pi / 16), the 1-D DCT basis.
		static readonly float[,] cosTable = MakeCosTable();

		static float[,] MakeCosTable()
		{
			float[,] t = new float[8, 8];
			for (int x = 0; x < 8; x++)
				for (int u = 0; u < 8; u++)
					t[x, u] = (float)((u == 0 ? Math.Sqrt(0.5) : 1.0) * 0.5 * Math.Cos((2 * x + 1) * u * Math.PI / 16));
			return t;
		}

		// ---- Writer ----

		// pixels: RGBA, 4 bytes a pixel, row 0 at the bottom (Texture2D's layout); alpha is dropped.
		public static byte[] Encode(byte[] pixels, int width, int height, int quality)
		{
			quality = Math.Min(Math.Max(quality, 1), 100);
			int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
			int[] qLum = ScaleQuant(lumQuant, scale);
			int[] qChrom = ScaleQuant(chromQuant, scale);

			MemoryStream s = new MemoryStream();
			// SOI and a JFIF APP0.
			s.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 }, 0, 20);
			WriteQuant(s, 0, qLum);
			WriteQuant(s, 1, qChrom);
			// SOF0: 8-bit, height, width, 3 components without subsampling.
			s.Write(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3,
				1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 }, 0, 19);
			WriteHuffman(s, 0x00, dcLumBits, dcLumVals);
			WriteHuffman(s, 0x10, acLumBits, acLumVals);
			WriteHuffman(s, 0x01, dcChromBits, dcChromVals);
			WriteHuffman(s, 0x11, acChromBits, acChromVals);
			s.Write(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 }, 0, 14);

			int[][] dcLum = BuildCodes(dcLumBits, dcLumVals), acLum = BuildCodes(acLumBits, acLumVals);
			int[][] dcChrom = BuildCodes(dcChromBits, dcChromVals), acChrom = BuildCodes(acChromBits, acChromVals);
			BitWriter bits = new BitWriter(s);
			float[][] block = { new float[64], new float[64], new float[64] };
			int[] predictor = new int[3];
			for (int by = 0; by < height; by += 8)
			{
				for (int bx = 0; bx < width; bx += 8)
				{
					for (int yy = 0; yy < 8; yy++)
					{
						// JPEG rows run top down; edge blocks repeat the last row and column.
						int y = height - 1 - Math.Min(by + yy, height - 1);
						for (int xx = 0; xx < 8; xx++)
						{
							int x = Math.Min(bx + xx, width - 1);
							int i = (y * width + x) * 4;
							float r = pixels[i], g = pixels[i + 1], b = pixels[i + 2];
							block[0][yy * 8 + xx] = 0.299f * r + 0.587f * g + 0.114f * b - 128f;
							block[1][yy * 8 + xx] = -0.168736f * r - 0.331264f * g + 0.5f * b;
							block[2][yy * 8 + xx] = 0.5f * r - 0.418688f * g - 0.081312f * b;
						}
					}
					for (int c = 0; c < 3; c++)
					{
						int[] q = c == 0 ? qLum : qChrom;
						predictor[c] = EncodeBlock(bits, block[c], q, predictor[c], c == 0 ? dcLum : dcChrom, c == 0 ? acLum : acChrom);
					}
				}
			}
			bits.Flush();
			s.WriteByte(0xFF);
			s.WriteByte(0xD9);
			return s.ToArray();
		}

		static int[] ScaleQuant(int[] table, int scale)
		{
			int[] q = new int[64];
			for (int i = 0; i < 64; i++)
				q[i] = Math.Min(Math.Max((table[i] * scale + 50) / 100, 1), 255);
			return q;
		}

		static void WriteQuant(Stream s, int id, int[] q)
		{
			s.Write(new byte[] { 0xFF, 0xDB, 0, 67, (byte)id }, 0, 5);
			for (int k = 0; k < 64; k++)
				s.WriteByte((byte)q[zigzag[k]]);
		}

		static void WriteHuffman(Stream s, int classAndId, byte[] counts, byte[] values)
		{
			int length = 2 + 1 + 16 + values.Length;
			s.Write(new byte[] { 0xFF, 0xC4, (byte)(length >> 8), (byte)length, (byte)classAndId }, 0, 5);
			s.Write(counts, 0, 16);
			s.Write(values, 0, values.Length);
		}

		// codes[symbol] = { code, length } (canonical Huffman from the counts).
		static int[][] BuildCodes(byte[] counts, byte[] values)
		{
			int[][] codes = new int[256][];
			int code = 0, k = 0;
			for (int length = 1; length <= 16; length++)
			{
				for (int n = 0; n < counts[length - 1]; n++)
					codes[values[k++]] = new int[] { code++, length };
				code <<= 1;
			}
			return codes;
		}

		static int EncodeBlock(BitWriter bits, float[] data, int[] q, int predictor, int[][] dc, int[][] ac)
		{
			float[] coefficients = ForwardDct(data);
			int[] quantized = new int[64];
			for (int k = 0; k < 64; k++)
			{
				int i = zigzag[k];
				quantized[k] = (int)Math.Round(coefficients[i] / q[i]);
			}

			int diff = quantized[0] - predictor;
			int size = BitSize(diff);
			bits.Write(dc[size][0], dc[size][1]);
			if (size > 0)
				bits.Write(diff < 0 ? diff + (1 << size) - 1 : diff, size);

			int run = 0;
			for (int k = 1; k < 64; k++)
			{
				int v = quantized[k];
				if (v == 0)
				{
					run++;
					continue;
				}
				while (run > 15)
				{
					bits.Write(ac[0xF0][0], ac[0xF0][1]);
					run -= 16;
				}
				size = BitSize(v);
				int symbol = (run << 4) | size;
				bits.Write(ac[symbol][0], ac[symbol][1]);
				bits.Write(v < 0 ? v + (1 << size) - 1 : v, size);
				run = 0;
			}
			if (run > 0)
				bits.Write(ac[0x00][0], ac[0x00][1]);
			return quantized[0];
		}

		static int BitSize(int v)
		{
			v = Math.Abs(v);
			int n = 0;
			while (v > 0)
			{
				n++;
				v >>= 1;
			}
			return n;
		}

		static float[] ForwardDct(float[] data)
		{
			float[] temp = new float[64];
			float[] result = new float[64];
			for (int y = 0; y < 8; y++)
				for (int u = 0; u < 8; u++)
				{
					float sum = 0f;
					for (int x = 0; x < 8; x++)
						sum += data[y * 8 + x] * cosTable[x, u];
					temp[y * 8 + u] = sum;
				}
			for (int u = 0; u < 8; u++)
				for (int v = 0; v < 8; v++)
				{
					float sum = 0f;
					for (int y = 0; y < 8; y++)
						sum += temp[y * 8 + u] * cosTable[y, v];
					result[v * 8 + u] = sum;
				}
			return result;
		}

		class BitWriter
		{
			readonly Stream stream;
			int buffer;
			int count;

			public BitWriter(Stream stream)
			{
				this.stream = stream;
			}

			public void Write(int value, int length)
			{
				for (int i = length - 1; i >= 0; i--)
				{
					buffer = (buffer << 1) | ((value >> i) & 1);
					count++;
					if (count == 8)
						Emit();
				}
			}

			void Emit()
			{
				stream.WriteByte((byte)buffer);
				// A 0xFF data byte is followed by a stuffed zero.
				if (buffer == 0xFF)
					stream.WriteByte(0);
				buffer = 0;
				count = 0;
			}

			// Pads the last byte with one bits.
			public void Flush()
			{
				while (count != 0)
					Write(1, 1);
			}
		}

		// ---- Reader ----

		public static bool IsJpeg(byte[] data)
		{
			return data != null && data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
		}

		class Component
		{
			public int id, h, v, quant, dcTable, acTable, predictor;
			public int blocksWide, blocksHigh;
			public byte[] samples;
		}

		class HuffmanTable
		{
			// Symbols by (length, code): lookup[length] maps code to symbol.
			public Dictionary<int, byte>[] lookup = new Dictionary<int, byte>[17];
		}

		// Returns the pixels in Texture2D's layout, or null when the data is not a JPEG this reader handles.
		public static byte[] Decode(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			try
			{
				return DecodeCore(data, ref width, ref height);
			}
			catch (IndexOutOfRangeException)
			{
				return null;
			}
			catch (InvalidDataException)
			{
				return null;
			}
		}

		static byte[] DecodeCore(byte[] data, ref int width, ref int height)
		{
			if (!IsJpeg(data))
				return null;
			int[][] quant = new int[4][];
			HuffmanTable[] dcTables = new HuffmanTable[4], acTables = new HuffmanTable[4];
			List<Component> components = new List<Component>();
			int restartInterval = 0;
			int maxH = 1, maxV = 1;
			int p = 2;
			bool scanned = false;
			while (p + 4 <= data.Length)
			{
				if (data[p] != 0xFF)
					throw new InvalidDataException();
				int marker = data[p + 1];
				if (marker == 0xFF)
				{
					p++;
					continue;
				}
				if (marker == 0xD9)
					break;
				int length = (data[p + 2] << 8) | data[p + 3];
				int body = p + 4;
				int end = p + 2 + length;
				switch (marker)
				{
					case 0xDB:
						for (int o = body; o < end; o += 65)
						{
							if ((data[o] >> 4) != 0)
								return null;
							int[] table = new int[64];
							for (int k = 0; k < 64; k++)
								table[zigzag[k]] = data[o + 1 + k];
							quant[data[o] & 3] = table;
						}
						break;
					case 0xC4:
						for (int o = body; o < end;)
						{
							int tableClass = data[o] >> 4, id = data[o] & 3;
							HuffmanTable table = new HuffmanTable();
							int code = 0, k = o + 17;
							for (int len = 1; len <= 16; len++)
							{
								table.lookup[len] = new Dictionary<int, byte>();
								for (int n = 0; n < data[o + len]; n++)
									table.lookup[len][code++] = data[k++];
								code <<= 1;
							}
							if (tableClass == 0)
								dcTables[id] = table;
							else
								acTables[id] = table;
							o = k;
						}
						break;
					case 0xC0:
					case 0xC1:
						if (data[body] != 8)
							return null;
						height = (data[body + 1] << 8) | data[body + 2];
						width = (data[body + 3] << 8) | data[body + 4];
						int count = data[body + 5];
						if (count != 1 && count != 3)
							return null;
						for (int c = 0; c < count; c++)
						{
							Component comp = new Component();
							comp.id = data[body + 6 + c * 3];
							comp.h = data[body + 7 + c * 3] >> 4;
							comp.v = data[body + 7 + c * 3] & 15;
							comp.quant = data[body + 8 + c * 3] & 3;
							maxH = Math.Max(maxH, comp.h);
							maxV = Math.Max(maxV, comp.v);
							components.Add(comp);
						}
						break;
					case 0xC2:
					case 0xC3:
					case 0xC5:
					case 0xC6:
					case 0xC7:
					case 0xC9:
					case 0xCA:
					case 0xCB:
					case 0xCD:
					case 0xCE:
					case 0xCF:
						// Progressive, lossless or arithmetic-coded.
						return null;
					case 0xDD:
						restartInterval = (data[body] << 8) | data[body + 1];
						break;
					case 0xDA:
						if (components.Count == 0 || scanned)
							return null;
						int scanCount = data[body];
						if (scanCount != components.Count)
							return null;
						for (int c = 0; c < scanCount; c++)
						{
							Component comp = components.Find(x => x.id == data[body + 1 + c * 2]);
							if (comp == null)
								return null;
							comp.dcTable = data[body + 2 + c * 2] >> 4;
							comp.acTable = data[body + 2 + c * 2] & 15;
						}
						end = DecodeScan(data, end, width, height, components, maxH, maxV, quant, dcTables, acTables, restartInterval);
						scanned = true;
						break;
				}
				p = end;
			}
			if (!scanned || width <= 0 || height <= 0)
				return null;

			byte[] pixels = new byte[width * height * 4];
			float[] v = new float[3];
			for (int row = 0; row < height; row++)
			{
				int y = height - 1 - row;
				for (int x = 0; x < width; x++)
				{
					int d = (y * width + x) * 4;
					for (int c = 0; c < components.Count; c++)
					{
						Component comp = components[c];
						int sx = x * comp.h / maxH, sy = row * comp.v / maxV;
						v[c] = comp.samples[sy * comp.blocksWide * 8 + sx];
					}
					if (components.Count == 1)
					{
						pixels[d] = pixels[d + 1] = pixels[d + 2] = (byte)v[0];
					}
					else
					{
						float cb = v[1] - 128f, cr = v[2] - 128f;
						pixels[d] = ClampByte(v[0] + 1.402f * cr);
						pixels[d + 1] = ClampByte(v[0] - 0.344136f * cb - 0.714136f * cr);
						pixels[d + 2] = ClampByte(v[0] + 1.772f * cb);
					}
					pixels[d + 3] = 255;
				}
			}
			return pixels;
		}

		static int DecodeScan(byte[] data, int start, int width, int height, List<Component> components, int maxH, int maxV,
			int[][] quant, HuffmanTable[] dcTables, HuffmanTable[] acTables, int restartInterval)
		{
			int mcusWide = (width + 8 * maxH - 1) / (8 * maxH);
			int mcusHigh = (height + 8 * maxV - 1) / (8 * maxV);
			foreach (Component comp in components)
			{
				comp.blocksWide = mcusWide * comp.h;
				comp.blocksHigh = mcusHigh * comp.v;
				comp.samples = new byte[comp.blocksWide * 8 * comp.blocksHigh * 8];
			}
			BitReader bits = new BitReader(data, start);
			int[] coefficients = new int[64];
			int mcu = 0;
			for (int my = 0; my < mcusHigh; my++)
			{
				for (int mx = 0; mx < mcusWide; mx++)
				{
					if (restartInterval > 0 && mcu > 0 && mcu % restartInterval == 0)
					{
						bits.Restart();
						foreach (Component comp in components)
							comp.predictor = 0;
					}
					mcu++;
					foreach (Component comp in components)
					{
						for (int by = 0; by < comp.v; by++)
						{
							for (int bx = 0; bx < comp.h; bx++)
							{
								DecodeBlock(bits, comp, dcTables[comp.dcTable], acTables[comp.acTable], quant[comp.quant], coefficients);
								StoreBlock(comp, coefficients, mx * comp.h + bx, my * comp.v + by);
							}
						}
					}
				}
			}
			return bits.End();
		}

		static void DecodeBlock(BitReader bits, Component comp, HuffmanTable dc, HuffmanTable ac, int[] q, int[] coefficients)
		{
			Array.Clear(coefficients, 0, 64);
			int size = ReadSymbol(bits, dc);
			int diff = size == 0 ? 0 : Extend(bits.Read(size), size);
			comp.predictor += diff;
			coefficients[0] = comp.predictor * q[0];
			for (int k = 1; k < 64;)
			{
				int symbol = ReadSymbol(bits, ac);
				int run = symbol >> 4;
				size = symbol & 15;
				if (size == 0)
				{
					if (run == 15)
					{
						k += 16;
						continue;
					}
					break;
				}
				k += run;
				if (k > 63)
					throw new InvalidDataException();
				coefficients[zigzag[k]] = Extend(bits.Read(size), size) * q[zigzag[k]];
				k++;
			}
		}

		static int ReadSymbol(BitReader bits, HuffmanTable table)
		{
			int code = 0;
			for (int length = 1; length <= 16; length++)
			{
				code = (code << 1) | bits.Read(1);
				byte symbol;
				if (table.lookup[length].TryGetValue(code, out symbol))
					return symbol;
			}
			throw new InvalidDataException();
		}

		static int Extend(int value, int size)
		{
			return value < (1 << (size - 1)) ? value - (1 << size) + 1 : value;
		}

		static void StoreBlock(Component comp, int[] coefficients, int blockX, int blockY)
		{
			float[] temp = new float[64];
			for (int v = 0; v < 8; v++)
				for (int x = 0; x < 8; x++)
				{
					float sum = 0f;
					for (int u = 0; u < 8; u++)
						sum += coefficients[v * 8 + u] * cosTable[x, u];
					temp[v * 8 + x] = sum;
				}
			int stride = comp.blocksWide * 8;
			for (int y = 0; y < 8; y++)
				for (int x = 0; x < 8; x++)
				{
					float sum = 0f;
					for (int v = 0; v < 8; v++)
						sum += temp[v * 8 + x] * cosTable[y, v];
					comp.samples[(blockY * 8 + y) * stride + blockX * 8 + x] = ClampByte(sum + 128f);
				}
		}

		static byte ClampByte(float f)
		{
			return (byte)Math.Min(Math.Max(Math.Round(f), 0), 255);
		}

		class BitReader
		{
			readonly byte[] data;
			int position;
			int buffer;
			int count;

			public BitReader(byte[] data, int start)
			{
				this.data = data;
				position = start;
			}

			public int Read(int length)
			{
				int value = 0;
				for (int i = 0; i < length; i++)
				{
					if (count == 0)
						Fill();
					count--;
					value = (value << 1) | ((buffer >> count) & 1);
				}
				return value;
			}

			void Fill()
			{
				int b = data[position];
				if (b == 0xFF)
				{
					int next = data[position + 1];
					if (next == 0)
						position += 2;
					else
						// A marker: the data has run out; feed one bits (as padding).
						b = 0xFF;
				}
				else
					position++;
				buffer = b;
				count = 8;
			}

			// Skips to just past the next RSTn marker.
			public void Restart()
			{
				count = 0;
				while (position + 1 < data.Length && !(data[position] == 0xFF && data[position + 1] >= 0xD0 && data[position + 1] <= 0xD7))
					position++;
				position += 2;
			}

			// The position of the marker that ends the scan.
			public int End()
			{
				while (position + 1 < data.Length && !(data[position] == 0xFF && data[position + 1] != 0 && !(data[position + 1] >= 0xD0 && data[position + 1] <= 0xD7)))
					position++;
				return position;
			}
		}
	}
}
