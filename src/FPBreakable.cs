/*
 * Implements a breakable block. When certain attacks overlap its solid hitbox, it sprays one
 * debris piece per configured sprite, shakes the camera, plays a sound and removes itself from the
 * stage. Unless scriptedBreakOnly is set, Update runs CollisionCheck each frame, which walks each
 * kind of attacking object in turn and calls Hit on any overlap. Hit is public, so other code can
 * also break the block directly. Players break it only in Lilac's dragon boost second phase, or
 * while rolling in any state other than Carol's roll, and they then receive hitstun.
 */
using UnityEngine;

public class FPBreakable : FPBaseObject
{
    public static int classID;

    [Header("Breakable Settings")]
    public bool scriptedBreakOnly;
    public FPHitBox hbSolid; //Collision for touching and attacking the object

    [Header("Sfx Settings")]
    public AudioClip sfxBreak;

    [Header("Debris Sprites")]
    public Sprite[] debrisSprites = new Sprite[4];

    private void OnDrawGizmosSelected() //Draws the solid hitbox in the editor
    {
        Vector3 point1;
        point1.z = 0;
        Vector3 point2;
        point2.z = 0;

        if (hbSolid.visible)
        {
            Gizmos.color = new Color(0.75f, 0, 0, 1);
            point1.x = transform.position.x + hbSolid.left; point2.x = transform.position.x + hbSolid.right;
            point1.y = transform.position.y + hbSolid.top; point2.y = transform.position.y + hbSolid.top;
            Gizmos.DrawLine(point1, point2);
            point1.x = transform.position.x + hbSolid.left; point2.x = transform.position.x + hbSolid.right;
            point1.y = transform.position.y + hbSolid.bottom; point2.y = transform.position.y + hbSolid.bottom;
            Gizmos.DrawLine(point1, point2);
            point1.x = transform.position.x + hbSolid.left; point2.x = transform.position.x + hbSolid.left;
            point1.y = transform.position.y + hbSolid.top; point2.y = transform.position.y + hbSolid.bottom;
            Gizmos.DrawLine(point1, point2);
            point1.x = transform.position.x + hbSolid.right; point2.x = transform.position.x + hbSolid.right;
            point1.y = transform.position.y + hbSolid.top; point2.y = transform.position.y + hbSolid.bottom;
            Gizmos.DrawLine(point1, point2);
        }
    }

    void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name, 0);
        objectID = classID;
    }
    
    void Update()
    {
        if (!scriptedBreakOnly)
        {
            CollisionCheck();
        }
    }

    private void CollisionCheck()
    {
        // Each loop below starts from a null cursor, because ForEach advances the reference that
        // is passed in.
        FPBaseObject iObj = null;
        iObj = null;
        while (FPStage.ForEach(FPPlayer.classID, ref iObj))
        {
            FPPlayer player = (FPPlayer)iObj;
            // Players are tested with their attack hitbox rather than their touch hitbox, using
            // the oriented-box check.
            if (FPCollision.CheckOOBB(this, hbSolid, iObj, player.hbAttack))
            {
                if (player.state == player.State_Lilac_DragonBoostPt2 || (player.currentAnimation == "Rolling" && player.state != player.State_Carol_Roll))
                {
                    // The spark is placed one third of the way from the block to the attacker,
                    // plus up to 20 units of random jitter on each axis. Example: a player at x 90
                    // and a block at x 0 gives x 30 before jitter.
                    FPStage.CreateStageObject(HitSpark.classID, (player.position.x + position.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (player.position.y + position.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
                    Hit();
                    player.hitStun = player.attackHitstun; //Player gets hitstun after hitting a breakable
                }
            }
        }

        iObj = null;
        while (FPStage.ForEach(BoostExplosion.classID, ref iObj))
        {
            BoostExplosion boostExplosion = (BoostExplosion)iObj;
            if (FPCollision.CheckOOBB(this, hbSolid, iObj, boostExplosion.hbAttack))
            {
                FPStage.CreateStageObject(HitSpark.classID, (boostExplosion.position.x + position.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (boostExplosion.position.y + position.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
                Hit();
            }
        }
        iObj = null;
        // Explosions and shockwaves break the block without spawning a spark.
        while (FPStage.ForEach(Explosion.classID, ref iObj))
        {
            Explosion explosion = (Explosion)iObj;
            if (FPCollision.CheckOOBB(this, hbSolid, iObj, explosion.hbTouch))
            {
                Hit();
            }
        }
        iObj = null;
        while (FPStage.ForEach(SmallShockwave.classID, ref iObj))
        {
            SmallShockwave shockwave = (SmallShockwave)iObj;
            if (FPCollision.CheckOOBB(this, hbSolid, iObj, shockwave.hbTouch))
            {
                Hit();
            }
        }
        iObj = null;
        while (FPStage.ForEach(CarolJumpDisc.classID, ref iObj))
        {
            CarolJumpDisc jumpDisc = (CarolJumpDisc)iObj;
            if (FPCollision.CheckOOBB(this, hbSolid, iObj, jumpDisc.hbTouch))
            {
                FPStage.CreateStageObject(HitSpark.classID, (jumpDisc.position.x + position.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (jumpDisc.position.y + position.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
                Hit();
            }
        }
        iObj = null;
        while (FPStage.ForEach(MillaCube.classID, ref iObj))
        {
            MillaCube cube = (MillaCube)iObj;
            if (FPCollision.CheckOOBB(this, hbSolid, iObj, cube.hbTouch))
            {
                FPStage.CreateStageObject(HitSpark.classID, (cube.position.x + position.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (cube.position.y + position.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
                // The cube is also flagged with enemyCollision when it hits the block, and its
                // spark jitter is reduced to ±10.
                cube.enemyCollision = true;
                Hit();
            }
        }
        iObj = null;
        while (FPStage.ForEach(MillaShield.classID, ref iObj))
        {
            MillaShield shield = (MillaShield)iObj;
            if (FPCollision.CheckOOBB(this, hbSolid, iObj, shield.hbAttack))
            {
                // A shield overlap breaks the block only while superShield is set.
                if (shield.superShield)
                {
                    FPStage.CreateStageObject(HitSpark.classID, (shield.position.x + position.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (shield.position.y + position.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
                    Hit();
                }
            }
        }
        iObj = null;
        while (FPStage.ForEach(NeeraFreeze.classID, ref iObj))
        {
            NeeraFreeze freeze = (NeeraFreeze)iObj;
            if (FPCollision.CheckOOBB(this, hbSolid, iObj, freeze.hbTouch))
            {
                FPStage.CreateStageObject(HitSpark.classID, (freeze.position.x + position.x * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f), (freeze.position.y + position.y * 2) * 0.33333334f + UnityEngine.Random.Range(-20f, 20f));
                Hit();
            }
        }
        // Macer balls are scanned only when a "MacerBall" type is found on the stage, and they are
        // tested with their hbBlock box.
        if (FPStage.FindObjectType("MacerBall") > -1)
        {
            iObj = null;
            while (FPStage.ForEach(MacerBall.classID, ref iObj))
            {
                MacerBall macer = (MacerBall)iObj;
                if (FPCollision.CheckOOBB(this, hbSolid, iObj, macer.hbBlock))
                {
                    FPStage.CreateStageObject(HitSpark.classID, (macer.position.x + position.x * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f), (macer.position.y + position.y * 2) * 0.33333334f + UnityEngine.Random.Range(-10f, 10f));
                    Hit();
                }
            }
        }
    }

    public void Hit() //When the object gets hit by an attack, spawn debris and destroy itself
    {
        // Debris is spawned from the block's current position before DestroyStageObject runs, and
        // the break sound plays last.
        for (int i = 0; i < debrisSprites.Length; i++)
        {
            Action_Debris(i);
        }
        FPStage.DestroyStageObject(this);
        FPAudio.PlaySfx(sfxBreak);
    }

    private void Action_Debris(int sprite)
    {
        Debris debrisObject = (Debris)FPStage.CreateStageObject(Debris.classID, position.x, position.y);
        // Raises the target player's screen shake to at least 10 and never lowers a stronger shake
        // that is already running.
        FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 10);
        // With 4 sprites, the base speeds for pieces 0 to 3 are -6, -2, 2 and 6, so the pieces fan
        // out from left to right by index, each with ±8 added at random.
        debrisObject.velocity.x = UnityEngine.Random.Range(-8f, 8f) - 8 + (sprite + 0.5f) * (16f / debrisSprites.Length); //Breakable debris will randomly fly outwards from the center of the debris when spawned
        // Wider pieces launch lower. Example: a horizontal speed of -10 gives a vertical speed
        // between 0.5 and 12.5.
        debrisObject.velocity.y = UnityEngine.Random.Range(8f, 20f) - Mathf.Abs(debrisObject.velocity.x) * 0.75f;
        debrisObject.gravityStrength = -0.7f;
        debrisObject.debrisSprite = debrisSprites[sprite];
        debrisObject.playSound = false;
    }
}
