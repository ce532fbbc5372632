// Stand-in for Unity's ImageConversion: the Texture2D extension methods EncodeToPNG, EncodeToJPG and
// LoadImage, done on the texture's CPU pixels with real PNG and JPEG files (see PngCodec, JpegCodec).
namespace UnityEngine
{
	public static class ImageConversion
	{
		// An RGB24 texture gives an RGB PNG, any other an RGBA PNG.
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			return PngCodec.Encode(tex.m_Pixels, tex.width, tex.height, tex.format != TextureFormat.RGB24);
		}

		// Baseline JPEG; alpha is dropped.
		public static byte[] EncodeToJPG(this Texture2D tex, int quality)
		{
			return JpegCodec.Encode(tex.m_Pixels, tex.width, tex.height, quality);
		}

		public static byte[] EncodeToJPG(this Texture2D tex)
		{
			return EncodeToJPG(tex, 75);
		}

		// Replaces the texture's size and pixels with the PNG or JPEG image (format RGBA32 for a PNG, RGB24
		// for a JPEG). Returns false and leaves the texture as it was when the data cannot be read.
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			int width, height;
			byte[] pixels;
			TextureFormat format;
			if (PngCodec.IsPng(data))
			{
				pixels = PngCodec.Decode(data, out width, out height);
				format = TextureFormat.RGBA32;
			}
			else if (JpegCodec.IsJpeg(data))
			{
				pixels = JpegCodec.Decode(data, out width, out height);
				format = TextureFormat.RGB24;
			}
			else
				return false;
			if (pixels == null)
				return false;
			tex.Resize(width, height);
			tex.m_Pixels = pixels;
			tex.SetFormat(format);
			return true;
		}
	}
}
