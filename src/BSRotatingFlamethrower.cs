/*
 * Fires flame projectiles from a nozzle whose aim sweeps back and forth with the stage platform
 * timer. Every 3 time units, Update spawns a ProjectileBasic and offsets it 16 units along this
 * object's angle, scaled by the sine of the sweeping flame angle. The projectile gets the flame
 * animator, this object's direction and faction, no gravity and no explosion effect. Start
 * registers the class with the stage, then deactivates its GameObject.
 */
using UnityEngine;

public class BSRotatingFlamethrower : FPBaseObject
{
    public static int classID;
    
    public float flameVelocity = 8.0f;
    public float rotationSpeed = 2.0f;
    public float rotationOffset = 0;
    [Header("Flame Settings")]
    public string faction;

    public RuntimeAnimatorController flameAnimator;

    private float shootTimer = 0;

    // Start is called before the first frame update
    void Start()
    {
        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
        objectID = classID;
        gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // The sine of flameAngle swings the spawn offset and speed between the two opposite
        // directions along the facing axis. For example, at flameAngle 90 the flame spawns 16
        // units ahead, and at 270 it spawns 16 units the opposite way.
        float flameAngle = (FPStage.platformTimer * rotationSpeed + rotationOffset) % 360.0f;

        shootTimer += FPStage.deltaTime;
        // Resetting to 0 rather than subtracting 3 drops any overshoot, so the interval is
        // slightly longer than 3 when deltaTime is large.
        if (shootTimer >= 3.0f)
        {
            shootTimer = 0;

            ProjectileBasic newProjectile =
                (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID,
                                                           position.x + Mathf.Sin(0.017453292f * angle) * Mathf.Sin(0.017453292f * flameAngle) * 16.0f,
                                                           position.y + Mathf.Cos(0.017453292f * angle) * Mathf.Sin(0.017453292f * flameAngle) * 16.0f);
            newProjectile.animatorController = flameAnimator;
            newProjectile.animator = newProjectile.gameObject.GetComponent<Animator>();
            newProjectile.animator.runtimeAnimatorController = newProjectile.animatorController;
            newProjectile.direction = direction;
            newProjectile.angle = 0;
            newProjectile.gravityStrength = 0;
            // Velocity uses the same sine factors as the spawn offset, so each flame moves outward
            // from the nozzle at up to flameVelocity.
            newProjectile.velocity.x = Mathf.Sin(0.017453292f * angle) * Mathf.Sin(0.017453292f * flameAngle) * flameVelocity;
            newProjectile.velocity.y = Mathf.Cos(0.017453292f * angle) * Mathf.Sin(0.017453292f * flameAngle) * flameVelocity;
            newProjectile.transform.position = new Vector3(-200, 0, Mathf.Cos(0.017453292f * flameAngle) * 4.0f);
            newProjectile.explodeType = FPExplodeType.NONE;
            newProjectile.sfxExplode = null;
            newProjectile.parentObject = this;
            newProjectile.faction = faction;
        }
    }
}
