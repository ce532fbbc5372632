// Stand-in for Unity's SpriteRenderer: the sprite and tint color shown, kept as data. Nothing is drawn.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		Sprite m_Sprite;
		Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
