/*
 * Moves a fireball that bobs on a sine wave beside a player during the dragon boost state, then
 * flies free once that state ends. Update advances the wave and, when detached, moves an anchor
 * point and handles expiry. LateUpdate then places the sprite from either the parent's position or
 * that anchor. While attached, LateUpdate keeps copying the parent's velocity and anchor, so the
 * fireball leaves with the last nonzero parent speed from where the parent was.
 */
using UnityEngine;

public class BoostFireball : FPBaseObject {
	public static int classID;

	[Header ("Child Sprite Settings")]
	public FPBaseObject parentObject;
	public float xOffset;
	public float yOffset;
	public float zOffset;

	public float waveHeight = 50;

	[Header ("Projectile Settings")]
	public FPHitBox hbTouch;
	public float attackPower;

	[HideInInspector] public float waveOffset;
	[HideInInspector] public bool collision;
	[HideInInspector] public bool enemyCollision;
	[HideInInspector] public bool animationFinished;
	/// <summary>
	/// Anchor without the wave, which the sprite is drawn around after detaching; while attached it
	/// is rewritten from the parent every frame.
	/// </summary>
	[HideInInspector] public Vector2 orphanedPosition;
	float decay;

	[Header ("Sfx Settings")]
	public AudioClip sfxExplode;
	[HideInInspector] public float attackEnemyInvTime;
	[HideInInspector] public Vector2 attackKnockback;

	//Start is called on the first frame the object is active.
	void Start () {
		//We need to call this from Start(), since Awake() would not be called before the Level loads
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, FPStage.objectLimit/2);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		enemyCollision = false;
		decay = 0;
	}

	//Update is called once per frame
	void Update () {
		waveOffset -= FPStage.deltaTime * 10;
		if(waveOffset < 0) {
			waveOffset += 360;
		}
		// 0.017453292 converts degrees to radians. The phase falls 10 per deltaTime unit, so with
		// the default waveHeight of 50 yOffset is 50 at phase 90 and -50 at phase 270.
		yOffset = Mathf.Sin(0.017453292f * waveOffset) * waveHeight;

		if (parentObject != null) {
			// The parent must be an FPPlayer; the fireball detaches as soon as that player leaves
			// State_Lilac_DragonBoostPt2.
			FPPlayer p = (FPPlayer)parentObject;
			if (p.state != p.State_Lilac_DragonBoostPt2) {
				parentObject = null;
			}
		} else {
			orphanedPosition.x += velocity.x * FPStage.deltaTime;
			orphanedPosition.y += velocity.y * FPStage.deltaTime;

			decay += FPStage.deltaTime;
			// A fireball detached with zero velocity is removed at once, without a burst.
			if (velocity.x == 0 && velocity.y == 0) {
				FPStage.DestroyStageObject(this);
			}
			// Terrain within a radius of 12, or more than 60 deltaTime units of free flight, ends
			// it with a burst.
			if (FPCollision.CheckTerrainCircle(this, 12) || decay > 60) {
				FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);
				FPStage.DestroyStageObject(this);
			}
		}

		// Only ObjectCreated clears enemyCollision in this class; once true it ends the fireball
		// whether attached or not.
		if(enemyCollision) {
			//Create an explosion effect at this position.
			FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);

			//Destroy this object.
			FPStage.DestroyStageObject(this);
		}
	}

	/// <summary>
	/// Runs after every Update, so the fireball follows the parent's final position for the frame.
	/// </summary>
	void LateUpdate () {
		if(direction == FPDirection.FACING_LEFT) {
			transform.localScale = new Vector3(-1, scale.y, scale.z);
		} else {
			transform.localScale = new Vector3(1, scale.y, scale.z);
		}

		if(parentObject != null) {
			Vector3 vec;
			// The anchor gets only xOffset turned by the parent's angle, so the wave stays centred
			// on it after detaching.
			if(parentObject.useRotation && parentObject.angle != 0) {
				Quaternion pAngle = Quaternion.Euler(0, 0, parentObject.angle);
				Vector2 rotatedPosition = new Vector2(this.xOffset, yOffset);
				rotatedPosition = pAngle * rotatedPosition;
				vec.x = Mathf.Floor(parentObject.position.x + rotatedPosition.x);
				vec.y = Mathf.Floor(parentObject.position.y + rotatedPosition.y);
				rotatedPosition = new Vector2(this.xOffset, 0);
				rotatedPosition = pAngle * rotatedPosition;
				orphanedPosition.x = Mathf.Floor(parentObject.position.x + rotatedPosition.x);
				orphanedPosition.y = Mathf.Floor(parentObject.position.y + rotatedPosition.y);
			} else {
				vec.x = Mathf.Floor(parentObject.position.x + xOffset);
				vec.y = Mathf.Floor(parentObject.position.y + yOffset);
				orphanedPosition.x = Mathf.Floor(parentObject.position.x + xOffset);
				orphanedPosition.y = Mathf.Floor(parentObject.position.y);
			}
			vec.z = parentObject.transform.position.z + zOffset;
			transform.position = vec;
			position.x = vec.x;
			position.y = vec.y;
			gameObject.layer = parentObject.gameObject.layer;
			angle = parentObject.angle;
			transform.rotation = Quaternion.Euler(0, 0, angle);

			// Velocity is copied only while the parent moves, so the fireball keeps the parent's
			// last nonzero velocity.
			if(parentObject.velocity.x != 0 || parentObject.velocity.y != 0) {
				velocity.x = parentObject.velocity.x;
				velocity.y = parentObject.velocity.y;
			}
			// Knockback is half the parent's velocity: a parent moving at (8, -2) gives (4, -1).
			attackKnockback = new Vector2(parentObject.velocity.x * 0.5f, parentObject.velocity.y * 0.5f);

			// When the parent turns, the fireball moves to its other side: an xOffset of 20
			// becomes -20.
			if(parentObject.direction != direction) {
				direction = parentObject.direction;
				xOffset = -xOffset;
			}
		} else {
			Vector3 vec;

			if(angle != 0) {
				Quaternion pAngle = Quaternion.Euler(0, 0, angle);
				Vector2 rotatedPosition = new Vector2(this.xOffset, yOffset);
				rotatedPosition = pAngle * rotatedPosition;
				vec.x = Mathf.Floor(orphanedPosition.x + rotatedPosition.x);
				vec.y = Mathf.Floor(orphanedPosition.y + rotatedPosition.y);
			} else {
				vec.x = Mathf.Floor(orphanedPosition.x + xOffset);
				vec.y = Mathf.Floor(orphanedPosition.y + yOffset);
			}
			vec.z = transform.position.z;
			transform.position = vec;
			position.x = vec.x;
			position.y = vec.y;
		}
	}
}
