// Stand-in for Unity's Camera: the projection and target settings kept as data. Render() draws nothing.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		bool m_Orthographic;
		float m_OrthographicSize = 5f;
		float m_NearClipPlane = 0.3f;
		float m_FarClipPlane = 1000f;
		float m_Depth;
		int m_CullingMask = -1;
		int m_EventMask = -1;
		CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		RenderTexture m_TargetTexture;
		Matrix4x4 m_ProjectionMatrix = Matrix4x4.identity;

		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public int eventMask { get { return m_EventMask; } set { m_EventMask = value; } }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

		// Kept as set; the stand-in never computes one from the other settings.
		public Matrix4x4 projectionMatrix { get { return m_ProjectionMatrix; } set { m_ProjectionMatrix = value; } }

		// Draws nothing.
		public void Render()
		{
		}
	}
}
