/*
 * Runs a rotating arm that either spins or swings, captures a touching player, carries them at its
 * tip and fires them outward when they press jump or attack. The state field holds the current
 * behaviour. State_Default waits for an hbTouch overlap once the cooldown is over, and
 * State_Occupied pins the rider each frame and handles the launch. Each launch starts a cooldown
 * and a short trail of smoke puffs.
 */
using UnityEngine;

public class ZLEnterprise : FPBaseObject
{
	static public new int classID;

	public FPObjectState state;

	[Header("Enterprise Settings")]
	public ZLEnterpriseType type;
	public float rotationSpeed;
	public FPHitBox hbTouch;
	public float launchSpeed;
	public AudioClip sfxCannon;

	/// <summary>
	/// Set to 10 at launch and counted down in State_Default, so a just-launched player cannot be
	/// caught again at once.
	/// </summary>
	private float cooldown;
	private FPPlayer targetPlayer;
	private Vector2 smokeSpawnpoint;
	private Vector2 smokeOffset;
	private float smokeTimer;
	private int smokeCount;

	private float startAngle;
	private float angleOffset;

	// Use this for initialization
	void Start ()
	{
		state = new FPObjectState(State_Default);

		startAngle = transform.localRotation.eulerAngles.z;

		base.Start ();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);

		this.objectID = classID;
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch(type)
		{
			// CIRCULAR adds rotationSpeed per frame with no deltaTime scaling. PENDULUM swings 15
			// degrees either side of startAngle, with angleOffset kept in [0, 360).
			case ZLEnterpriseType.CIRCULAR:
				angle += rotationSpeed;
				break;
			case ZLEnterpriseType.PENDULUM:
			angle = startAngle + Mathf.Sin(angleOffset * (1/57.29578f)) * 15.0f;
			angleOffset += rotationSpeed * FPStage.deltaTime;
			if(angleOffset >= 360) {
				angleOffset -= 360;
			}
				break;
		}

		// States run only once FPStage.objectsRegistered is set.
		if (FPStage.objectsRegistered && state != null) {
			state ();
		}

		// The launch frame sets smokeCount before this block runs, so the first puff appears at
		// once. Resetting the timer to -2 then spaces the five puffs about 2 time units apart,
		// each a quarter of the centre-to-rider vector further out.
		if(smokeCount > 0)
		{
			smokeTimer += FPStage.deltaTime;

			if(smokeTimer > 0)
			{
				smokeTimer = -2;
				FPStage.CreateStageObject(SmokeBlast.classID, smokeSpawnpoint.x, smokeSpawnpoint.y);

				smokeCount--;
				smokeSpawnpoint += smokeOffset;
			}
		}
		else
		{
			smokeTimer = 0;
		}
	}

	void State_Default ()
	{
		if(cooldown <= 0)
		{
			FPBaseObject playerObj = null;

			// Each overlapping player overwrites targetPlayer, so when several overlap, the last
			// one iterated is captured.
			while (FPStage.ForEach(FPPlayer.classID, ref playerObj))
			{
				FPPlayer playerObject = (FPPlayer)playerObj;
				
				if (FPCollision.CheckOOBB (this, hbTouch, playerObj, playerObject.hbTouch)) {

					playerObject.onGround = false;
					playerObject.Action_StopSound();
					targetPlayer = playerObject;
					state = new FPObjectState(State_Occupied);
				}
			}
		}
		else
		{
			cooldown -= FPStage.deltaTime;
		}
	}


	void State_Occupied ()
	{
		targetPlayer.state = new FPObjectState(targetPlayer.State_Ball);

		targetPlayer.SetPlayerAnimation("Rolling");

		if(type == ZLEnterpriseType.CIRCULAR)
			targetPlayer.zoomOutFlag = true;
		targetPlayer.jumpReleaseFlag = false;
		targetPlayer.jumpAbilityFlag = false;


		// The rider sits 200 units out along angle, in degrees, and 4 units higher.
		float posX = position.x + Mathf.Cos(0.017453292f * angle) * 200;
		float posY = position.y + (Mathf.Sin(0.017453292f * angle) * 200) + 4;

		targetPlayer.position = new Vector2(posX, posY);

		if (targetPlayer.input.jumpPress || targetPlayer.input.attackPress) {
			// A KO or KO-recover state is kept; any other state is switched to State_InAir.
			if(targetPlayer.state != new FPObjectState(targetPlayer.State_KO) && targetPlayer.state != new FPObjectState(targetPlayer.State_KO_Recover))
			{
				targetPlayer.state = new FPObjectState(targetPlayer.State_InAir);
			}
			targetPlayer.SetPlayerAnimation("Rolling");
			targetPlayer.jumpReleaseFlag = false;
			targetPlayer.jumpAbilityFlag = false;
			targetPlayer.boostCount = 0;
			targetPlayer.onGround = false;
			targetPlayer.flashTime = 15;
			targetPlayer.guardTime = 30;
			targetPlayer.invincibilityTime = Mathf.Max(targetPlayer.invincibilityTime, 15);

			// angle - 450 equals angle - 90 modulo 360, so the velocity works out to (cos angle,
			// sin angle) times launchSpeed, pointing straight out along the arm. Example: angle 0
			// gives (launchSpeed, 0).
			targetPlayer.velocity.x = Mathf.Sin ((angle - 450) * (1/57.29578f)) * -launchSpeed;
			targetPlayer.velocity.y = Mathf.Cos ((angle - 450) * (1/57.29578f)) * launchSpeed;
			targetPlayer.angle = angle - 450;

			FPAudio.PlaySfx(sfxCannon);
			
			// launch player from this cannon
			state = new FPObjectState(State_Default);

			cooldown = 10;
			smokeCount = 5;
			smokeSpawnpoint = targetPlayer.position;
			smokeOffset = (targetPlayer.position - position) * 0.25f;
		}

	}
}
