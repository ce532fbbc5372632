// Stand-in for Unity's TextureFormat enum: the two pixel layouts Texture2D keeps (8 bits per channel).
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}
}
