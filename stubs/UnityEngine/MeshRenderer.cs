// Stand-in for Unity's MeshRenderer: a Renderer for the mesh of the object's MeshFilter. Nothing is drawn.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
