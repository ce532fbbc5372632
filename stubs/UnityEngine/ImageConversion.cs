// Stand-in for Unity's ImageConversion: the Texture2D extension methods EncodeToPNG, EncodeToJPG and
// LoadImage, done on the texture's CPU pixels with real PNG and JPEG files. The codecs are the packages'
// (StbImageWriteSharp writes, StbImageSharp reads); this file only turns Texture2D's bottom-up rows into
// the files' top-down rows and back.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public static class ImageConversion
	{
		static readonly byte[] pngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		// An RGB24 texture gives an RGB PNG, any other an RGBA PNG.
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			bool alpha = tex.format != TextureFormat.RGB24;
			MemoryStream png = new MemoryStream();
			new ImageWriter().WritePng(TopDown(tex, alpha ? 4 : 3), tex.width, tex.height,
				alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, png);
			return png.ToArray();
		}

		// Baseline JPEG; alpha is dropped.
		public static byte[] EncodeToJPG(this Texture2D tex, int quality)
		{
			MemoryStream jpg = new MemoryStream();
			new ImageWriter().WriteJpg(TopDown(tex, 3), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlue, jpg,
				Math.Min(Math.Max(quality, 1), 100));
			return jpg.ToArray();
		}

		public static byte[] EncodeToJPG(this Texture2D tex)
		{
			return EncodeToJPG(tex, 75);
		}

		// Replaces the texture's size and pixels with the PNG or JPEG image (format RGBA32 for a PNG, RGB24
		// for a JPEG). Returns false and leaves the texture as it was when the data cannot be read.
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			TextureFormat format;
			if (IsPng(data))
				format = TextureFormat.RGBA32;
			else if (IsJpeg(data))
				format = TextureFormat.RGB24;
			else
				return false;
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			// The reader throws on data it cannot decode.
			catch (Exception)
			{
				return false;
			}
			tex.Resize(image.Width, image.Height);
			int stride = image.Width * 4;
			for (int row = 0; row < image.Height; row++)
				Buffer.BlockCopy(image.Data, row * stride, tex.m_Pixels, (image.Height - 1 - row) * stride, stride);
			tex.SetFormat(format);
			return true;
		}

		// The texture's pixels with the top row first, RGB (3 channels) or RGBA (4).
		static byte[] TopDown(Texture2D tex, int channels)
		{
			int width = tex.width, height = tex.height;
			byte[] data = new byte[width * height * channels];
			int o = 0;
			for (int row = 0; row < height; row++)
			{
				int y = height - 1 - row;
				for (int x = 0; x < width; x++)
				{
					int i = (y * width + x) * 4;
					for (int c = 0; c < channels; c++)
						data[o++] = tex.m_Pixels[i + c];
				}
			}
			return data;
		}

		static bool IsPng(byte[] data)
		{
			if (data == null || data.Length < pngSignature.Length)
				return false;
			for (int i = 0; i < pngSignature.Length; i++)
				if (data[i] != pngSignature[i])
					return false;
			return true;
		}

		static bool IsJpeg(byte[] data)
		{
			return data != null && data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
		}
	}
}
