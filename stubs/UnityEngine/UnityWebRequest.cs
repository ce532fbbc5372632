// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest, there only so that
// `using UnityEngine.Networking;` compiles (the game uses nothing from that namespace). No network.
namespace UnityEngine.Networking
{
	public class UnityWebRequest
	{
	}
}
