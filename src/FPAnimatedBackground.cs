/*
 * Makes chosen parallax layers of the stage camera sway in a sine wave. Each frame it advances two
 * phase angles in degrees. Every camera layer whose layerMask matches an entry in layersToAnimate
 * gets a sway offset on each axis it does not already scroll on. That offset is the sine of the
 * phase times the magnitude times the layer's factor. It reads FPCamera.stageCamera, so that
 * camera's Start must already have run.
 */
using UnityEngine;

public class FPAnimatedBackground : MonoBehaviour
{
    public StageLayerIDs[] layersToAnimate;
    public Vector2 sinwaveSpeed;
    public Vector2 sinwaveMagnitude;
    Vector2 movePos;
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
    }
    void LateUpdate()
    {
        //bg sinewave effect
        movePos.x += sinwaveSpeed.x * FPStage.deltaTime;
        movePos.y += sinwaveSpeed.y * FPStage.deltaTime;
        // Wraps the phase back by one full turn; sine is periodic, so the offset is unchanged,
        // e.g. 361 becomes 1.
        if (movePos.x >= 360.0f)
        {
            movePos.x -= 360.0f;
        }
        if (movePos.y >= 360.0f)
        {
            movePos.y -= 360.0f;
        }

        //Determine position for each camera
        for (int i = 0; i < FPCamera.stageCamera.parallaxLayers.Length; ++i)
        {
            for (int j = 0; j < layersToAnimate.Length; ++j)
            {
                if (FPCamera.stageCamera.parallaxLayers[i].layerMask == layersToAnimate[j])
                {
                    ParallaxLayer cam = FPCamera.stageCamera.parallaxLayers[i];
                    // Skips axes the layer already scrolls on its own, so the sway offset does not
                    // overwrite its accumulated scroll position.
                    if(cam.xMoveSpeed == 0)
                    {
                        cam.xMovePos = (Mathf.Sin(Mathf.Deg2Rad * (movePos.x))) * sinwaveMagnitude.x * cam.xFactor;
                    }
                    if (cam.yMoveSpeed == 0)
                    {
                        cam.yMovePos = (Mathf.Sin(Mathf.Deg2Rad * (movePos.y))) * sinwaveMagnitude.y * cam.yFactor;
                    }
                }
            }
        }
    }
}
