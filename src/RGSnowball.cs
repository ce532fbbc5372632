/*
 * A snowball that follows a player rolling in State_Ball_Physics, growing heavier and larger as it
 * rolls and leaving a snow trail, then bursting into debris once the player leaves that state.
 * While on the ground it drives the player's roll animation and jumping. Touching a wall, or
 * landing after a fall, switches the player out of the ball state, which causes the burst on the
 * next frame. ObjectCreated resets weight, scale and the smash flag whenever the object is
 * created.
 */
using UnityEngine;

public class RGSnowball : FPBaseObject
{
    // Attributes
    public static int classID;
    public FPHitBox hbTouch;
    public float weight;
    public FPPlayer targetPlayer;
	public Sprite snowDebris;
    public Sprite snowDebrisLarge;

    public AudioClip sfxBreak;

    /// <summary>
    /// snowTimer is the ground distance rolled since the last trail piece; readyToSmash is set once
    /// the player falls while airborne.
    /// </summary>
    private float snowTimer;
    private bool readyToSmash;

    //Start is called before the first frame update
    void Start()
    {
        
        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 8);
        objectID = classID;
    }

    //Created whenever the object is enabled
    public override void ObjectCreated()
    {
        activationMode = FPActivationMode.XY_RANGE;
        weight = 0;
        snowTimer = 0;
        scale = new Vector3(0.4f, 0.4f, 1);
        readyToSmash = false;
    }

    // Update is called once per frame
    void Update()
    {
        //if no longer rolling, just smash
        if (targetPlayer == null || targetPlayer.state != targetPlayer.State_Ball_Physics)
        {
            targetPlayer = null;

            // The burst makes 36 pieces at angles of 45 + 12k degrees, which runs past a full
            // turn. Each is placed 16 out with up to 8 of jitter and flung outward at about 6,
            // plus 4 upward.
            for (int _smash = 0; _smash < 36; _smash++)
            {
                float dir;
                dir = Mathf.Deg2Rad * ((_smash * 12) + 45);

                Glass _glass;
                _glass = (Glass)FPStage.CreateStageObject(Glass.classID,
                    position.x + (Mathf.Cos(dir) * 16) + Random.Range(-8f, 8f),
                    position.y + (Mathf.Sin(dir) * 16) +  Random.Range(-8f, 8f));
                _glass.velocity.x = (Mathf.Cos(dir) * 6) + Random.Range(-6f, 6f);
                _glass.velocity.y = (Mathf.Sin(dir) * 6) + Random.Range(-6f, 6f) + 4;
                _glass.gravityStrength = -0.7f;

                // The first (int)(weight*30) pieces use the large sprite: weight 0.5 gives 15
                // large and 21 small.
                if (_smash < (int)(weight * 30.0f))
                {
                    _glass.debrisSprite = snowDebrisLarge;
                }
                else
                {
                    _glass.debrisSprite = snowDebris;
                }
            }

            FPStage.DestroyStageObject(this);
            return;
        }

        
        targetPlayer.SetPlayerAnimation("Rolling");

        if (targetPlayer.onGround)
        {
            // A landing after a fall ends the ball state, so the next frame bursts the snowball.
            if (readyToSmash)
            {
                targetPlayer.state = targetPlayer.State_Ground;
                return;
            }

            //has to be in air to roll under tunnels
            if (targetPlayer.colliderWall != null)
            {
                // Leaving the ball state for the air also means the next frame bursts the
                // snowball.
                targetPlayer.state = targetPlayer.State_InAir;
            }

            targetPlayer.animator.speed = Mathf.Abs(targetPlayer.groundVel) * 0.15f;

            if (targetPlayer.input.jumpPress)
            {
                targetPlayer.Action_SoftJump();
                targetPlayer.animator.speed = 2.0f;
            }

            //snow trail
            snowTimer += Mathf.Abs(targetPlayer.groundVel) * FPStage.deltaTime;
            // snowTimer accumulates distance rolled, giving one trail piece per 10 units.
            if (snowTimer >= 10)
            {
                snowTimer = 0;

                Glass _glass;
                _glass = (Glass)FPStage.CreateStageObject(Glass.classID,
                    targetPlayer.position.x + Random.Range(-16f, 16f),
                    targetPlayer.position.y + Random.Range(-16f, -8f));
                _glass.velocity.x = Random.Range(-5f, 5f) - targetPlayer.groundVel * 0.2f;
                _glass.velocity.y = Random.Range(4f, 8f);
                _glass.gravityStrength = -0.7f;
                _glass.debrisSprite = snowDebris;
            }

            //increase weight
            weight = Mathf.Min(weight + (Mathf.Abs(targetPlayer.groundVel) * 0.0005f * FPStage.deltaTime), 1.0f);
        }
        else
        {
            //check for smash
            if (!readyToSmash && targetPlayer.velocity.y < -1)
                readyToSmash = true;

            if (targetPlayer.colliderWall != null)
            {
                targetPlayer.state = targetPlayer.State_InAir;
            }
        }

        //follow player
        position = targetPlayer.position;

        //grow affects scale and speed
        scale = new Vector3(0.4f + (weight * 0.6f), 0.4f + (weight * 0.6f), 1);
        // Weight from 0 to 1 maps scale from 0.4 to 1.0, and spin per unit of groundVel drops from
        // 2 at weight 0 to 0.5 at weight 1, so a bigger ball turns slower. At groundVel 12, weight
        // grows by 0.006 per unit of time and reaches full after about 167.
        angle -= (targetPlayer.groundVel * (2 - (weight * 1.5f)));
    }
}
