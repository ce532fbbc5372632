// Stand-in for Unity's RenderTexture: a texture cameras render into. The stand-in draws nothing, so it
// holds no pixels (reading it gives transparent black); `active` is the one ReadPixels reads from.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		int m_Depth;

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			m_Depth = depth;
		}

		public int depth { get { return m_Depth; } set { m_Depth = value; } }

		public static RenderTexture active { get; set; }
	}
}
