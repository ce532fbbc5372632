/*
 * Makes a round bumper that launches a player directly away from its centre at a fixed strength. A
 * hit happens when the player's ground, wall or roof collider is this object's 2D collider. Each
 * hit starts an 8-unit cooldown during which no player is checked; meanwhile the bumper flashes
 * and wobbles in scale, and it drops one of its remaining crystals. It does not register with the
 * stage and only reads players through FPStage.ForEach.
 */
using UnityEngine;

public class FPBumper : MonoBehaviour
{
    public float strength;
    public int crystals = 1;

    public AudioClip sfxBumper;

    Collider2D colliderSpring;
    /// <summary>
    /// Counts down in FPStage.deltaTime units; while it is above zero, players are ignored.
    /// </summary>
    float bounceTimer;
    Renderer render;

    void Start()
    {
        colliderSpring = GetComponent<Collider2D>(); 
        render = GetComponent<Renderer>();
    }

    void Update()
    {
        float scale;
        if (bounceTimer <= 0)
        {
            scale = 0;
            FPBaseObject player = null;
            while (FPStage.ForEach(FPPlayer.classID, ref player)) //Player is hit by bumper
            {
                FPPlayer collectPlayer = (FPPlayer)player;
                if (collectPlayer.colliderGround == colliderSpring || collectPlayer.colliderWall == colliderSpring || collectPlayer.colliderRoof == colliderSpring)
                {
                    // Players in KO, KO-recover or ball state keep their state but are still
                    // launched.
                    if (collectPlayer.state != collectPlayer.State_KO && collectPlayer.state != collectPlayer.State_KO_Recover && collectPlayer.state != collectPlayer.State_Ball)
                    {
                        collectPlayer.state = collectPlayer.State_InAir;
                    }
                    collectPlayer.SetPlayerAnimation("Spring", 0, 0);
                    collectPlayer.jumpReleaseFlag = false;
                    collectPlayer.jumpAbilityFlag = false;
                    collectPlayer.boostCount = 0;
                    collectPlayer.targetGimmick = null;
                    collectPlayer.barTimer = 10;
                    // A grounded player is taken off the ground with angle 0 so that the launch
                    // below sends them airborne.
                    if (collectPlayer.onGround)
                    {
                        collectPlayer.angle = 0;
                        collectPlayer.velocity.x = collectPlayer.groundVel;
                        collectPlayer.onGround = false;
                    }
                    bounceTimer = 8;
                    render.material = FPResources.material[FPResources.MATERIAL_LOWFLASH];
                    for (int i = 0; i < 4; i++)
                    {
                        Spark spark = (Spark)FPStage.CreateStageObject(Spark.classID, transform.position.x, transform.position.y);
                        // Four sparks leave at 45, 135, 225 and 315 degrees at speed 20. For
                        // example, i = 0 gives about (14.1, 14.1).
                        spark.velocity.x = Mathf.Cos(Mathf.Deg2Rad * (i * 90 + 45)) * 20;
                        spark.velocity.y = Mathf.Sin(Mathf.Deg2Rad * (i * 90 + 45)) * 20;
                    }
                    // Crystals are used up one per hit until none remain; the default is one.
                    if (crystals > 0)
                    {
                        crystals--;
                        ItemCrystal crystalObject = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, transform.position.x, transform.position.y);
                        crystalObject.state = crystalObject.State_ReleasedInAir;
                    }
                    FPAudio.PlaySfx(sfxBumper);
                    // The angle points from the player to the bumper, and negating strength sends
                    // the player the opposite way. Example: a player directly left of the bumper
                    // gives angle 0, so velocity.x becomes -strength.
                    float angle = Mathf.Atan2(transform.position.y - collectPlayer.position.y, transform.position.x - collectPlayer.position.x);
                    collectPlayer.velocity.x = Mathf.Cos(angle) * -strength;
                    collectPlayer.velocity.y = Mathf.Sin(angle) * -strength;
                }
            }
        }
        else
        {
            bounceTimer -= FPStage.deltaTime;
            // The wobble decays with the timer. At timer 8, sin(400°) ≈ 0.643 gives about 0.18,
            // which means a scale of 1.18, and it shrinks to nothing as the timer reaches 0.
            scale = Mathf.Sin(Mathf.Deg2Rad * (bounceTimer * 50)) * bounceTimer * 0.035f;
            if (bounceTimer <= 0)
            {
                render.material = FPResources.material[FPResources.MATERIAL_DEFAULT];
            }
        }
        // On frames with no cooldown, scale is 0, so the bumper returns to size 1.
        transform.localScale = new Vector3(scale + 1, scale + 1, 1);
    }
}
