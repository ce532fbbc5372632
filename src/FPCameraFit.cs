/*
 * Fits an orthographic camera to the last recorded screen size: at 16:9 or narrower, the size is
 * 320 divided by the aspect so that 640 units stay visible across. Wider screens get a fixed size
 * of 180.
 */
using UnityEngine;

public class FPCameraFit : MonoBehaviour
{
    Camera cam;
    float resW;
    float resH;
    void Start()
    {
        cam = GetComponent<Camera>();
    }
    void LateUpdate()
    {
        resW = FPStage.lastScreenWidth;
        resH = FPStage.lastScreenHeight;

        float aspectFloat = resW / resH;
        if (aspectFloat <= (1280.0f / 720.0f))
        {
            if (cam.orthographicSize != 320.0f / aspectFloat)
            {
                cam.orthographicSize = 320.0f / aspectFloat;
            }
        }
        else if (aspectFloat > (1280.0f / 720.0f))
        {
            cam.orthographicSize = 180;
        }
    }
}
