/*
 * Makes a rectangular zone that takes over the stage camera's boundaries while the target player
 * is inside. Start fixes the zone edges once from the object's position and range. On entry it
 * saves the camera's four enforce flags and turns them off. It then moves each chosen side's
 * requested boundary to the zone edge and can resize the FG_PLANE layer. On exit it calls
 * SetBoundaries to rebuild the boundaries from that layer and restores the saved flags.
 */
using UnityEngine;

public class FPCameraHotspot : MonoBehaviour
{
    [Header("Hotspot Settings")]
    public Vector2 range;
    [Header("Borders")]
    public bool left;
    public bool right;
    public bool top;
    public bool bottom;
    [Header("Boundary Changes")]
    public bool changeBoundaries;
    public float xSize;
    public float ySize;

    [HideInInspector]
    public float edgeLeft;
    [HideInInspector]
    public float edgeRight;
    [HideInInspector]
    public float edgeTop;
    [HideInInspector]
    public float edgeBottom;

    /// <summary>
    /// Tracks entry and exit, so the takeover and the restore each run once per visit.
    /// </summary>
    bool playerInRange = false;
    /// <summary>
    /// The camera's enforce flags, saved on entry and written back on exit.
    /// </summary>
    bool enforceBoundaryL;
    bool enforceBoundaryR;
    bool enforceBoundaryT;
    bool enforceBoundaryB;

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0, 0.5f);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
        Gizmos.color = new Color(1, 1, 0, 0.5f);
        Gizmos.DrawWireCube(transform.position, new Vector3(range.x * 2, range.y * 2, 1));
    }
    void Start()
    {
        // Edges are fixed in Start, so moving the object later does not move the zone.
        edgeLeft = transform.position.x - range.x;
        edgeRight = transform.position.x + range.x;
        edgeBottom = transform.position.y - range.y;
        edgeTop = transform.position.y + range.y;
    }
    void LateUpdate()
    {
        // Comparisons are strict, so a player exactly on an edge counts as outside.
        if(FPCamera.stageCamera.targetPlayer != null && FPCamera.stageCamera.targetPlayer.position.x > edgeLeft && FPCamera.stageCamera.targetPlayer.position.x < edgeRight &&
            FPCamera.stageCamera.targetPlayer.position.y > edgeBottom && FPCamera.stageCamera.targetPlayer.position.y < edgeTop)
        {
            if (!playerInRange)
            {
                playerInRange = true;
                enforceBoundaryL = FPCamera.stageCamera.enforceBoundaryL;
                enforceBoundaryR = FPCamera.stageCamera.enforceBoundaryR;
                enforceBoundaryT = FPCamera.stageCamera.enforceBoundaryT;
                enforceBoundaryB = FPCamera.stageCamera.enforceBoundaryB;
                // Player clamping is off while inside, so the player is not stopped at the old
                // walls while the view eases to the new ones.
                FPCamera.stageCamera.enforceBoundaryL = false;
                FPCamera.stageCamera.enforceBoundaryR = false;
                FPCamera.stageCamera.enforceBoundaryT = false;
                FPCamera.stageCamera.enforceBoundaryB = false;

                if (left)
                {
                    FPCamera.stageCamera.newXboundaryL = edgeLeft;
                }
                if (right)
                {
                    FPCamera.stageCamera.newXboundaryR = edgeRight;
                }
                if (top)
                {
                    FPCamera.stageCamera.newYboundaryT = edgeTop;
                }
                if (bottom)
                {
                    FPCamera.stageCamera.newYboundaryB = edgeBottom;
                }

                // The height is stored negated to match FPCamera.Start's convention; SetBoundaries
                // on exit reads this new size, so the change lasts beyond the visit.
                if (changeBoundaries)
                {
                    for (int i = 0; i < FPCamera.stageCamera.parallaxLayers.Length; ++i)
                    {
                        if (FPCamera.stageCamera.parallaxLayers[i].layerMask == StageLayerIDs.FG_PLANE)
                        {
                            FPCamera.stageCamera.parallaxLayers[i].xSize = xSize;
                            FPCamera.stageCamera.parallaxLayers[i].ySize = -ySize;
                        }
                    }
                }
            }
        }
        else if(playerInRange)
        {
            playerInRange = false;
            // Rebuilds all four requested boundaries from the FG_PLANE layer, so sides this
            // hotspot did not choose are reset too.
            FPCamera.stageCamera.SetBoundaries();
            FPCamera.stageCamera.enforceBoundaryL = enforceBoundaryL;
            FPCamera.stageCamera.enforceBoundaryR = enforceBoundaryR;
            FPCamera.stageCamera.enforceBoundaryT = enforceBoundaryT;
            FPCamera.stageCamera.enforceBoundaryB = enforceBoundaryB;
        }
    }
}
