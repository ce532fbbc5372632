// Stand-in for Unity's Texture: the size and filter mode shared by Texture2D and RenderTexture. No GPU
// texture exists behind it.
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;
		FilterMode m_FilterMode = FilterMode.Bilinear;

		protected Texture()
		{
		}

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get { return m_FilterMode; } set { m_FilterMode = value; } }
	}
}
