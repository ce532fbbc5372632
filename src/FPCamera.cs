/*
 * Builds and drives the stage's layered camera rig. Start stores the instance in the static
 * stageCamera and creates one orthographic camera per parallax layer plus a UI camera, all drawing
 * into renderTarget. It also takes default boundaries from the FG_PLANE layer. Each LateUpdate
 * follows the target with a slack window and adds look-ahead and shake. It then clamps the view
 * rectangle to the current boundaries and places every layer camera by its parallax factor and
 * zoom. The current boundaries ease every frame toward the requested new* boundaries, which other
 * scripts such as hotspots set.
 */
using UnityEngine;

public class FPCamera : MonoBehaviour
{
    /// <summary>
    /// Static handle to the running instance, assigned in Start; other scripts read and write
    /// through it, so it is null until this Start has run.
    /// </summary>
    public static FPCamera stageCamera;

    [Header("Boundary Settings")]
    public float xBoundaryL;
    public float xBoundaryR;
    public float yBoundaryT;
    public float yBoundaryB;
    [HideInInspector]
    public float newXboundaryL;
    [HideInInspector]
    public float newXboundaryR;
    [HideInInspector]
    public float newYboundaryT;
    [HideInInspector]
    public float newYboundaryB;
    public bool enforceBoundaryL = true;
    public bool enforceBoundaryR = true;
    public bool enforceBoundaryT;
    public bool enforceBoundaryB;
    public bool enableFallingKO;
    public float xBoundarySpeed = 1.0f;
    public float yBoundarySpeed = 1.0f;

    [Header("Screen Settings")]
    public RenderTexture renderTarget;
    public float xCenter;
    public float yCenter;
    /// <summary>
    /// Working slack that AddSlack can push away from xSlack and ySlack; while a target player is
    /// not under manual camera, it drifts back by up to 6 per frame-time unit.
    /// </summary>
    float xSlackActual;
    float ySlackActual;
    [HideInInspector]
    public float left;
    [HideInInspector]
    public float top;
    [HideInInspector]
    public float right;
    [HideInInspector]
    public float bottom;

    [Header("Zooming Settings")]
    public float zoom = 1.0f;
    public float zoomMin = 0.5f;
    public float zoomMax = 2.0f;
    public float zoomSpeed = 0.1f;
    public float xSize = 640;
    public float ySize = 360;
    public float xSlack = 24.0f;
    public float ySlack = 48.0f;
    public float lookAheadSize = 64.0f;
    public float lookUpSize = 64.0f;
    public float lookDownSize = -64.0f;

    [Header("Look Settings")]
    [HideInInspector]
    public float lookX;
    [HideInInspector]
    public float lookY;
    [HideInInspector]
    public float lookOffsetX;
    [HideInInspector]
    public float lookOffsetY;

    [Header("Parallax Settings")]
    public ParallaxLayer[] parallaxLayers = new ParallaxLayer[1];
    /// <summary>
    /// Copied from parallaxLayers.Length in Start, and later loops use this count rather than the
    /// array length.
    /// </summary>
    int layerCount;

    [HideInInspector]
    public FPBaseObject target;
    public FPPlayer targetPlayer;

    [HideInInspector]
    public float xpos;
    [HideInInspector]
    public float ypos;
    [HideInInspector]
    public float shakeX;
    [HideInInspector]
    public float shakeY;

    Vector3 camResult;

    Camera uiCam;

    //Setup
    void OnDrawGizmos()
    {
        // Outlines the first layer's area from the origin downward, because stage y runs negative.
        if (parallaxLayers.Length > 0)
        {
            Vector3 lowerLeft = new Vector3(0,0,0);
            Vector3 lowerRight = new Vector3(parallaxLayers[0].xSize, 0, 0);
            Vector3 topLeft = new Vector3(0, -parallaxLayers[0].ySize, 0);
            Vector3 topRight = new Vector3(parallaxLayers[0].xSize, -parallaxLayers[0].ySize, 0);

            Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.75f);
            Gizmos.DrawLine(lowerLeft, lowerRight);
            Gizmos.DrawLine(topLeft, topRight);
            Gizmos.DrawLine(lowerLeft, topLeft);
            Gizmos.DrawLine(lowerRight, topRight);
        }

        Gizmos.color = new Color(0,0, 0);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
    }

    void Start()
    {
        stageCamera = this;

        //Caching
        xCenter = xSize * 0.5f;
        yCenter = ySize * 0.5f;
        xSlackActual = xSlack;
        ySlackActual = ySlack;
        layerCount = parallaxLayers.Length;
       
        //Initialize Parallax Cameras
        for (int i = 0; i < layerCount; ++i)
        {
            GameObject newCamera = new GameObject();

            //setup camera
            parallaxLayers[i].cam = newCamera.AddComponent<Camera>();
            parallaxLayers[i].cam.orthographic = true;
            // The layer value also serves as the culling mask, so each camera draws only what that
            // value selects.
            parallaxLayers[i].cam.eventMask = (int)parallaxLayers[i].layerMask;
            parallaxLayers[i].cam.cullingMask = (int)parallaxLayers[i].layerMask;
            parallaxLayers[i].cam.nearClipPlane = -64;
            parallaxLayers[i].cam.farClipPlane = 256;
            // At zoom 1 this shows 360 units of height; LateUpdate overwrites it every frame.
            parallaxLayers[i].cam.orthographicSize = 180;

            //misc settings
            parallaxLayers[i].cam.depth = -parallaxLayers[i].layerDepth;
            parallaxLayers[i].cam.targetTexture = renderTarget;
            // Layers do not clear so they stack in the shared texture; only the deepest layer is
            // switched to a solid clear below.
            parallaxLayers[i].cam.clearFlags = CameraClearFlags.Nothing;
            // From here on, layer heights are stored negative because stage y runs down from zero;
            // the boundary code and hotspots use the negated value.
            parallaxLayers[i].ySize = -parallaxLayers[i].ySize;
        }

        //Set most backward layer as clear color
        int initedLayer = -1;
        // Only layers with depth above -1 can be chosen; on equal depths the first such layer
        // wins.
        float deepestLayer = -1;
        for (int j = 0; j < layerCount; ++j)
        {
            if (parallaxLayers[j].layerDepth > deepestLayer)
            {
                deepestLayer = parallaxLayers[j].layerDepth;
                initedLayer = j;
            }
        }
        if (initedLayer > -1)
        {
            parallaxLayers[initedLayer].cam.clearFlags = CameraClearFlags.SolidColor;
        }

        //Initialize UI Camera
        GameObject newUICam = new GameObject();

        //setup camera
        uiCam = newUICam.AddComponent<Camera>();
        uiCam.orthographic = true;
        // Mask 32 selects only layer bit 5 for this camera.
        uiCam.eventMask = 32;
        uiCam.cullingMask = 32;
        uiCam.nearClipPlane = -64;
        uiCam.farClipPlane = 256;
        uiCam.orthographicSize = ySize * 0.5f;

        //misc settings
        uiCam.depth = 1;
        uiCam.clearFlags = CameraClearFlags.Nothing;
        // Fixed at the centre of a screen whose origin is top-left with y running down; the UI
        // camera never follows the target.
        uiCam.transform.position = new Vector3(xSize * 0.5f, ySize * -0.5f, -10.0f);
        uiCam.targetTexture = renderTarget;

        //Auto Set Boundaries
        if (xBoundaryL == xBoundaryR)
        {
            for (int i = 0; i < layerCount; ++i)
            {
                if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
                {
                    xBoundaryL = 0;
                    xBoundaryR = parallaxLayers[i].xSize;
                    newXboundaryL = 0;
                    newXboundaryR = parallaxLayers[i].xSize;
                    break;
                }
            }
        }
        if (yBoundaryT == yBoundaryB)
        {
            for (int i = 0; i < layerCount; ++i)
            {
                if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
                {
                    yBoundaryT = 0;
                    yBoundaryB = parallaxLayers[i].ySize;
                    newYboundaryT = 0;
                    newYboundaryB = parallaxLayers[i].ySize;
                    break;
                }
            }
        }

        UpdateScreenFilter();
    }
    public void SetBoundaries()
    {
        for (int i = 0; i < layerCount; ++i)
        {
            if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
            {
                newXboundaryL = 0;
                newXboundaryR = parallaxLayers[i].xSize;
                break;
            }
        }
        for (int i = 0; i < layerCount; ++i)
        {
            if (parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
            {
                newYboundaryT = 0;
                newYboundaryB = parallaxLayers[i].ySize;
                break;
            }
        }
    }
    public void AddSlack(float x, float y)
    {
        xSlackActual += x;
        ySlackActual += y;
        xSlackActual = Mathf.Max(-xSize, Mathf.Min(xSlackActual, xSize));
        ySlackActual = Mathf.Max(-ySize, Mathf.Min(ySlackActual, ySize));
    }
    public static void SetCameraTarget(string objectName)
    {
        GameObject obj = GameObject.Find(objectName);

        if (obj != null)
        {
            stageCamera.target = obj.gameObject.GetComponent<FPBaseObject>();
            stageCamera.targetPlayer = obj.gameObject.GetComponent<FPPlayer>();

            if (stageCamera.targetPlayer.IsPowerupActive(FPPowerup.MIRROR_LENS))
            {
                Matrix4x4 mat = stageCamera.uiCam.projectionMatrix;
                // A negative x scale in the projection mirrors the UI image left to right.
                mat *= Matrix4x4.Scale(new Vector3(-1, 1, 1));
                stageCamera.uiCam.projectionMatrix = mat;
                GameObject dynamicRenderQuad = GameObject.Find("Pixel Art Target");
                if (dynamicRenderQuad.transform.localScale.x > 0)
                {
                    dynamicRenderQuad.transform.localScale = new Vector3(dynamicRenderQuad.transform.localScale.x * -1, dynamicRenderQuad.transform.localScale.y, dynamicRenderQuad.transform.localScale.z);
                }
            }
        }
    }
    public void UpdateScreenFilter()
    {
        switch (FPSaveManager.screenFiltering)
        {
            case 0:
                if (renderTarget.filterMode != FilterMode.Point)
                {
                    renderTarget.filterMode = FilterMode.Point;
                }
                break;
            case 1:
                if (renderTarget.filterMode != FilterMode.Bilinear)
                {
                    renderTarget.filterMode = FilterMode.Bilinear;
                }
                break;
        }
    }

    //Update
    void LateUpdate()
    {
        float xdist;
        float ydist;
        
        //Initial position of the camera
        if (target != null)
        {
            //Camera Max Distance to Target
            xdist = target.position.x;
            ydist = target.position.y;

            // Dead-zone follow: the centre moves only when the target leaves a window of plus or
            // minus slack; e.g. xpos 100, slack 24 and target at 130 set xpos to 106.
            if (xdist > xpos + xSlackActual)
            {
                xpos = xdist - xSlackActual;
            }
            else if (xdist < xpos - xSlackActual)
            {
                xpos = xdist + xSlackActual;
            }

            if (ydist > ypos + ySlackActual)
            {
                ypos = ydist - ySlackActual;
            }
            else if (ydist < ypos - ySlackActual)
            {
                ypos = ydist + ySlackActual;
            }
        }

        if (targetPlayer != null)
        {
            //Look Ahead Distance
            if (!targetPlayer.manualCamera)
            {
                // Look-ahead applies only on the ground at or above top speed. It shifts the view
                // by lookAheadSize in the running direction, and vertically by half of that times
                // the sine of the ground angle, so slopes tilt the view.
                if (targetPlayer.onGround)
                {
                    if (Mathf.Abs(targetPlayer.groundVel) >= targetPlayer.topSpeed)
                    {
                        if (targetPlayer.groundVel < 0)
                        {
                            lookOffsetX = -lookAheadSize;
                            lookOffsetY = Mathf.Sin(Mathf.Deg2Rad * targetPlayer.groundAngle) * lookAheadSize * -0.5f;
                        }
                        else
                        {
                            lookOffsetX = lookAheadSize;
                            lookOffsetY = Mathf.Sin(Mathf.Deg2Rad * targetPlayer.groundAngle) * lookAheadSize * 0.5f;
                        }
                    }
                    else
                    {
                        lookOffsetX = 0;
                    }
                }
                else
                {
                    lookOffsetX = 0;
                }
                // Moves slack back toward xSlack by at most 6 per frame-time unit either way, e.g.
                // 40 with dt 1 goes to 34, 28, then 24.
                xSlackActual = Mathf.Max(xSlackActual - 6 * FPStage.deltaTime, Mathf.Min(xSlack, xSlackActual + 6 * FPStage.deltaTime));
                ySlackActual = Mathf.Max(ySlackActual - 6 * FPStage.deltaTime, Mathf.Min(ySlack, ySlackActual + 6 * FPStage.deltaTime));
            }

            //Enforce min/max boundary
            if (enforceBoundaryL)
            {
                // The player is clamped against the requested boundaries rather than the easing
                // ones, so new walls apply at once; horizontal hits also zero the speed.
                if (targetPlayer.position.x - targetPlayer.halfWidth < newXboundaryL)
                {
                    targetPlayer.position.x = newXboundaryL + targetPlayer.halfWidth;
                    targetPlayer.velocity.x = 0;
                    targetPlayer.groundVel = 0;
                }
            }
            if (enforceBoundaryR)
            {
                if (targetPlayer.position.x + targetPlayer.halfWidth > newXboundaryR)
                {
                    targetPlayer.position.x = newXboundaryR - targetPlayer.halfWidth;
                    targetPlayer.velocity.x = 0;
                    targetPlayer.groundVel = 0;
                }
            }
            if (enforceBoundaryT)
            {
                // Top and bottom only correct position; vertical velocity is kept.
                if (targetPlayer.position.y > newYboundaryT + targetPlayer.halfHeight)
                {
                    targetPlayer.position.y = newYboundaryT + targetPlayer.halfHeight;
                }
            }
            if (enforceBoundaryB)
            {
                if (targetPlayer.position.y < newYboundaryB - targetPlayer.halfHeight)
                {
                    targetPlayer.position.y = newYboundaryB - targetPlayer.halfHeight;
                }
            }

            //Screen Shake
            if (targetPlayer.screenShake > 0)
            {
                // Shake amplitude is the remaining time capped at 30 and it counts down by frame
                // time, e.g. 10 remaining gives offsets within plus or minus 5.
                targetPlayer.screenShake -= FPStage.deltaTime;
                shakeX = Random.Range(Mathf.Min(targetPlayer.screenShake, 30) * -0.5f, Mathf.Min(targetPlayer.screenShake, 30) * 0.5f);
                shakeY = Random.Range(Mathf.Min(targetPlayer.screenShake, 30) * -0.5f, Mathf.Min(targetPlayer.screenShake, 30) * 0.5f);
            }
            else if (shakeX != 0 || shakeY != 0)
            {
                shakeX = 0;
                shakeY = 0;
            }
        }

        //Camera Look
        if (lookX < lookOffsetX)
        {
            // Horizontal look slides linearly by 3 per frame-time unit and snaps when it passes
            // the goal, e.g. 0 to 64 takes about 22 units.
            lookX += 3 * FPStage.deltaTime;
            if (lookX > lookOffsetX)
            {
                lookX = lookOffsetX;
            }
        }
        else if (lookX > lookOffsetX)
        {
            lookX -= 3 * FPStage.deltaTime;
            if (lookX < lookOffsetX)
            {
                lookX = lookOffsetX;
            }
        }
        if (lookY < lookOffsetY)
        {
            // Vertical look instead moves a tenth of the remaining gap each frame, e.g. 0 toward
            // 10 gives 1, then 1.9.
            lookY = (lookY * 9 + lookOffsetY) * 0.1f;
            if (lookY > lookOffsetY)
            {
                lookY = lookOffsetY;
            }
        }
        else if (lookY > lookOffsetY)
        {
            lookY = (lookY * 9 + lookOffsetY) * 0.1f;
            if (lookY < lookOffsetY)
            {
                lookY = lookOffsetY;
            }
        }
        // Cleared so the vertical look returns toward zero unless look-ahead sets it again next
        // frame.
        lookOffsetY = 0;

        //Clamping
        left = xpos - xCenter * zoom + lookX;
        right = xpos + xCenter * zoom + lookX;
        top = ypos + yCenter * zoom + lookY;
        bottom = ypos - yCenter * zoom + lookY;

        // When the view passes one edge it is re-anchored to that edge; if the area is narrower
        // than the view, both edges are clamped and the rectangle shrinks.
        if(left < xBoundaryL)
        {
            left = xBoundaryL;
            right = xBoundaryL + xSize * zoom;
            if(right > xBoundaryR)
            {
                right = xBoundaryR;
            }
        }
        else if (right > xBoundaryR)
        {
            right = xBoundaryR;
            left = xBoundaryR - xSize * zoom;
            if (left < xBoundaryL)
            {
                left = xBoundaryL;
            }
        }

        if (top > yBoundaryT)
        {
            top = yBoundaryT;
            bottom = yBoundaryT - ySize * zoom;
            if(bottom < yBoundaryB)
            {
                bottom = yBoundaryB;
            }
        }
        else if (bottom < yBoundaryB)
        {
            bottom = yBoundaryB;
            top = yBoundaryB + ySize * zoom;
            if(top > yBoundaryT)
            {
                top = yBoundaryT;
            }
        }

        // A shrunk rectangle forces a smaller zoom so the view fits the area, e.g. boundaries 480
        // wide with xSize 640 give 0.75.
        float zoomValue = zoom;
        float zoomHori = (right - left) / xSize;
        float zoomVert = (top - bottom) / ySize;

        if (zoomHori < zoomValue)
            zoomValue = zoomHori;
        if (zoomVert < zoomValue)
            zoomValue = zoomVert;

        //Move Cameras
        float camX = (right + left) * 0.5f + shakeX - xCenter;
        float camY = (top + bottom) * 0.5f + shakeY + yCenter;
        for (int i = 0; i < layerCount; ++i)
        {
            ParallaxLayer cam = parallaxLayers[i];

            //Determine position for each camera
            cam.xMovePos += cam.xMoveSpeed * FPStage.deltaTime;
            cam.yMovePos += cam.yMoveSpeed * FPStage.deltaTime;

            //When wrap is true
            if (cam.wrapX) 
            {
                if (cam.xMovePos < 0.0f)
                {
                    cam.xMovePos += cam.xSize;
                }
                else if (cam.xMovePos > cam.xSize)
                {
                    cam.xMovePos -= cam.xSize;
                }
                cam.xpos = Mathf.Repeat(camX * cam.xFactor + cam.xMovePos, cam.xSize);
            }
            else 
            {
                cam.xpos = camX * cam.xFactor + cam.xMovePos;
            }

            if (cam.wrapY) 
            {
                if (cam.yMovePos > 0.0f)
                {
                    cam.yMovePos += cam.ySize;
                }
                else if (cam.yMovePos < cam.ySize)
                {
                    cam.yMovePos -= cam.ySize;
                }
                cam.ypos = Mathf.Repeat(camY * cam.yFactor + cam.yMovePos, cam.ySize);
            }
            else 
            {
                cam.ypos = camY * cam.yFactor + cam.yMovePos;
            }

            // Floored to whole units so layers stay pixel-aligned, then shifted from the corner
            // back to the centre.
            camResult.x = Mathf.Floor(cam.xpos) + xCenter;
            camResult.y = Mathf.Floor(cam.ypos) - yCenter;
            camResult.z = -10;
            cam.cam.transform.position = camResult;

            //Zoom
            cam.cam.orthographicSize = (yCenter * ((1-cam.zoomFactor) * 1 + cam.zoomFactor * zoomValue));
        }

        //Smoothen Screen Border
        float xChange = 0;
        if(xBoundaryL < newXboundaryL)
        {
            // e.g. 0 toward 100 gives 10, then 19.
            xBoundaryL = (xBoundaryL * 9 + newXboundaryL) * 0.1f;
        }
        else if (xBoundaryL > newXboundaryL)
        {
            if (targetPlayer != null)
            {
                xChange = Mathf.Min(targetPlayer.velocity.x, targetPlayer.groundVel, 0);
            }
            // xChange is zero or negative here, so subtracting it adds the leftward speed.
            xBoundaryL = Mathf.Max(xBoundaryL - (20 - xChange) * FPStage.deltaTime, newXboundaryL);
        }
        xChange = 0;
        if (xBoundaryR > newXboundaryR)
        {
            xBoundaryR = (xBoundaryR * 9 + newXboundaryR) * 0.1f;
        }
        else if (xBoundaryR < newXboundaryR)
        {
            if (targetPlayer != null)
            {
                xChange = Mathf.Max(targetPlayer.velocity.x, targetPlayer.groundVel, 0);
            }
            xBoundaryR = Mathf.Min(xBoundaryR + (20 + xChange) * FPStage.deltaTime, newXboundaryR);
        }
        xChange = 0;
        if (yBoundaryT > newYboundaryT)
        {
            yBoundaryT = (yBoundaryT * 9 + newYboundaryT) * 0.1f;
        }
        else if (yBoundaryT < newYboundaryT)
        {
            if (targetPlayer != null)
            {
                // For the vertical edges, xChange holds vertical speed.
                xChange = Mathf.Max(targetPlayer.velocity.y, 0);
            }
            yBoundaryT = Mathf.Min(yBoundaryT + (20 + xChange) * FPStage.deltaTime, newYboundaryT);
        }
        xChange = 0;
        if (yBoundaryB < newYboundaryB)
        {
            yBoundaryB = (yBoundaryB * 9 + newYboundaryB) * 0.1f;
        }
        else if (yBoundaryB > newYboundaryB)
        {
            if (targetPlayer != null)
            {
                xChange = Mathf.Min(targetPlayer.velocity.y, 0);
            }
            yBoundaryB = Mathf.Max(yBoundaryB - (20 - xChange) * FPStage.deltaTime, newYboundaryB);
        }
    }
}
