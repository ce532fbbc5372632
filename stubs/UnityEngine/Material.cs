// Stand-in for Unity's Material: a named asset that renderers hold. It has no shader or properties and
// nothing is drawn with it.
namespace UnityEngine
{
	public class Material : Object
	{
		// Host-facing: a blank material (Unity makes them from a Shader, which the stand-in does not have).
		public Material()
		{
		}

		// A copy of the source, with its name.
		public Material(Material source)
		{
			name = source.name;
		}
	}
}
