// Stand-in for Unity's FilterMode enum (texture sampling); stored only, nothing is sampled.
namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}
}
