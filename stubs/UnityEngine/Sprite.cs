// Stand-in for Unity's Sprite: a rectangle of a texture with a pivot and a pixels-per-unit scale, kept as
// data (rect in pixels, bounds in world units). Nothing is drawn.
namespace UnityEngine
{
	public class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;
		float m_PixelsPerUnit;

		Sprite()
		{
		}

		// pivot is normalized within the rect ((0.5, 0.5) is the center).
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_PixelsPerUnit = pixelsPerUnit;
			return s;
		}

		public Texture2D texture { get { return m_Texture; } }

		// The area of the texture, in pixels.
		public Rect rect { get { return m_Rect; } }

		// In pixels from the rect's bottom-left corner.
		public Vector2 pivot { get { return m_Pivot; } }

		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

		// In world units, relative to the pivot; depth 0.2 as Unity's sprites.
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0.2f);
				Vector3 center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}
}
