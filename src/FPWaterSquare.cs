/*
 * A rectangular water volume that marks players as in water while their position point is inside
 * hbTouch. On entering, the player's water target is set to this volume; on leaving, it is cleared
 * only if it still points here. Both cases spawn a splash and play the splash sound. The gizmo
 * draws a 48-unit black marker and, when hbTouch.visible is set, a yellow outline of the box.
 */
using UnityEngine;

public class FPWaterSquare : FPBaseObject
{
    public static int classID = 0;

    [Header("Water Settings")]

    public FPHitBox hbTouch;

    [Header("Sfx Settings")]

    public AudioClip sfxSplash;

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));

        Vector3 gPos;
        gPos.z = 0;
        Vector3 gPos2;
        gPos2.z = 0;

        // The four lines are top, bottom, left and right, each offset from the transform by the
        // hitbox edges.
        if (hbTouch.visible)
        {
            Gizmos.color = new Color(1, 1, 0, 1);

            gPos.x = transform.position.x + hbTouch.left;
            gPos2.x = transform.position.x + hbTouch.right;

            gPos.y = transform.position.y + hbTouch.top;
            gPos2.y = transform.position.y + hbTouch.top;

            Gizmos.DrawLine(gPos, gPos2);

            gPos.x = transform.position.x + hbTouch.left;
            gPos2.x = transform.position.x + hbTouch.right;

            gPos.y = transform.position.y + hbTouch.bottom;
            gPos2.y = transform.position.y + hbTouch.bottom;

            Gizmos.DrawLine(gPos, gPos2);

            gPos.x = transform.position.x + hbTouch.left;
            gPos2.x = transform.position.x + hbTouch.left;

            gPos.y = transform.position.y + hbTouch.top;
            gPos2.y = transform.position.y + hbTouch.bottom;

            Gizmos.DrawLine(gPos, gPos2);

            gPos.x = transform.position.x + hbTouch.right;
            gPos2.x = transform.position.x + hbTouch.right;

            gPos.y = transform.position.y + hbTouch.top;
            gPos2.y = transform.position.y + hbTouch.bottom;

            Gizmos.DrawLine(gPos, gPos2);
        }
    }

    void Start()
    {
        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    public void CreateSplash(float xpos, float ypos)
    {
        // A Splash object is spawned only if that type is registered on the stage. Otherwise
        // nothing is created.
        if (FPStage.FindObjectType("Splash") > -1) FPStage.CreateStageObject(Splash.classID, xpos, ypos);
    }

    void Update()
    {
        FPBaseObject baseObject = null;
        FPPlayer player;
        bool overlap;

        while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
        {
            player = (FPPlayer)baseObject;
            overlap = false;

            // Only the player's position point is tested, and the comparisons are strict, so a
            // player exactly on an edge counts as outside.
            if (player.position.x > position.x + hbTouch.left && 
                player.position.x < position.x + hbTouch.right && 
                player.position.y > position.y + hbTouch.bottom && 
                player.position.y < position.y + hbTouch.top)
            {
                overlap = true;
            }


            // Leaving is handled only by the volume the player is currently flagged to. Any other
            // volume treats an overlapping player as a new entry.
            if (player.targetWaterSurface == this)
            {
                if (!overlap)
                {
                    player.Action_SetWaterFlag(null);

                    CreateSplash(player.position.x, player.position.y);
                    FPAudio.PlaySfx(sfxSplash);
                }
            }
            else if (overlap)
            {
                player.Action_SetWaterFlag(this);

                CreateSplash(player.position.x, player.position.y);
                FPAudio.PlaySfx(sfxSplash);
            }
        }
    }
}
