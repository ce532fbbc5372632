// Stand-in for Unity's Texture2D: a CPU pixel buffer (8 bits per channel, rows from the bottom up, as
// Unity) that can be written and encoded (see ImageConversion). Nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		TextureFormat m_Format;
		// RGBA, 4 bytes per pixel, row 0 at the bottom.
		internal byte[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		// The mip chain is not kept.
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Format = textureFormat;
			Resize(width, height);
		}

		public TextureFormat format { get { return m_Format; } }

		internal void Resize(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new byte[width * height * 4];
		}

		internal void SetFormat(TextureFormat textureFormat)
		{
			m_Format = textureFormat;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
				return;
			int i = (y * m_Width + x) * 4;
			m_Pixels[i] = ToByte(color.r);
			m_Pixels[i + 1] = ToByte(color.g);
			m_Pixels[i + 2] = ToByte(color.b);
			// A texture without alpha keeps it opaque.
			m_Pixels[i + 3] = m_Format == TextureFormat.RGB24 ? (byte)255 : ToByte(color.a);
		}

		// Nothing to upload: the pixels are already in place.
		public void Apply()
		{
		}

		// Copies the rectangle of the active RenderTexture (or of the screen when none is active) to
		// (destX, destY). Nothing is ever drawn, so the source is all transparent black; pixels outside
		// the source or this texture are skipped.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int sourceWidth = RenderTexture.active != null ? RenderTexture.active.width : Screen.width;
			int sourceHeight = RenderTexture.active != null ? RenderTexture.active.height : Screen.height;
			int x0 = (int)source.x, y0 = (int)source.y;
			int w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					int sx = x0 + x, sy = y0 + y, dx = destX + x, dy = destY + y;
					if (sx < 0 || sy < 0 || sx >= sourceWidth || sy >= sourceHeight)
						continue;
					if (dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height)
						continue;
					SetPixel(dx, dy, new Color(0f, 0f, 0f, 0f));
				}
			}
		}

		// The pixels in the texture's format (RGB24: 3 bytes, RGBA32: 4 bytes a pixel), bottom row first.
		public byte[] GetRawTextureData()
		{
			int count = m_Width * m_Height;
			if (m_Format == TextureFormat.RGBA32)
				return (byte[])m_Pixels.Clone();
			byte[] data = new byte[count * 3];
			for (int p = 0; p < count; p++)
			{
				data[p * 3] = m_Pixels[p * 4];
				data[p * 3 + 1] = m_Pixels[p * 4 + 1];
				data[p * 3 + 2] = m_Pixels[p * 4 + 2];
			}
			return data;
		}

		static byte ToByte(float f)
		{
			return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		}
	}
}
