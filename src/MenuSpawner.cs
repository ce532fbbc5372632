/*
 * Spawns the menu prefab and plays the music found at index FPSaveManager.menuToLoad of two
 * parallel arrays, both of which need an entry at that index. For any index above 0, it also finds
 * the Screen Transition object and fades in from black.
 */
using UnityEngine;
public class MenuSpawner : MonoBehaviour
{
    public GameObject[] menuList;
    public AudioClip[] menuMusicList;
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
    }
    void Start()
    {
        Instantiate(menuList[FPSaveManager.menuToLoad], new Vector3(0, 0, 0), new Quaternion());
        if (menuMusicList[FPSaveManager.menuToLoad] != null)
            FPAudio.PlayMusic(menuMusicList[FPSaveManager.menuToLoad]);
        if (FPSaveManager.menuToLoad > 0)
        {
            FPScreenTransition st = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
            st.transitionType = FPTransitionTypes.FADE_IN;
            st.transitionSpeed = 0.05f;
            st.SetTransitionColor(0, 0, 0);
            st.BeginTransition();
        }
    }
}
