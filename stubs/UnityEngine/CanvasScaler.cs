// Stand-in for Unity's UnityEngine.UI.CanvasScaler, there only so that `using UnityEngine.UI;` compiles
// (the game uses nothing from that namespace). It does nothing.
namespace UnityEngine.UI
{
	public class CanvasScaler : MonoBehaviour
	{
	}
}
