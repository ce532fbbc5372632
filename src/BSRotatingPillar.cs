using UnityEngine;

/// <summary>
/// Background pillar whose rotation follows the camera's left edge.
/// </summary>
public class BSRotatingPillar : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Turns 0.05 degrees about Y for each unit the camera scrolls, with a fixed 90 degree Z
        // tilt.
        transform.rotation = Quaternion.Euler(0, FPCamera.stageCamera.left * 0.05f, 90);
    }
}
