using UnityEngine;

/// <summary>
/// Bubble shot that can ride with a parent at an offset, or fly free until it pops on decay,
/// contact or terrain.
/// </summary>
public class BubblorbiterOrb : FPBaseObject {
	public static int classID;

	//The current state of this object. I won't be including all the possible states here,
	//but I'll be sure to include the most common ones for different kinds of objects.
	public FPObjectState state;

	//These are the settings for this object. The header will let you collapse settings under them.
	[Header ("Projectile Settings")]
	public string faction;
	public FPHitBox hbTouch;

	public FPBaseObject parentObject;
	public float xOffset;
	public float yOffset;
	public float zOffset;
	public Sprite debrisSprite;

	public bool ignoreTerrain;

	float decay;
	[HideInInspector] public bool collision; 

	//Sfxs
	[Header ("Sfx Settings")]
	public AudioClip[] sfxExplode;

	//Start is called on the first frame the object is active.
	void Start () {
		//This sets the initial state for the object.
		state = State_Default;

		//We need to call this from Start(), since Awake() would not be called before the Level loads
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, FPStage.objectLimit/2);
		objectID = classID;
	}

	public override void ObjectCreated () {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		collision = false;
		decay = 0;
		state = State_Default;
	}

	//Update is called once per frame
	void Update () {
		if (FPStage.objectsRegistered && state != null) {
			//This will call whatever function "state" is set to, and will continue to do so every frame
			//unless state is set to something else.
			state();
		}
	}

	void State_Default () {
		if (parentObject != null) {
			position.x = parentObject.position.x + xOffset;
			position.y = parentObject.position.y + yOffset;
			transform.position = new Vector3(position.x, position.y, parentObject.transform.position.z + zOffset);
		} else {
			position.x += velocity.x * FPStage.deltaTime;
			position.y += velocity.y * FPStage.deltaTime;
			// Faster horizontal flight wears it out sooner; at |velocity.x| = 4, decay grows 3 per
			// frame unit, popping after about 133.
			decay += (1 + Mathf.Abs(velocity.x) * 0.5f) * FPStage.deltaTime;
			if (decay > 400) {
				FPAudio.PlaySfx(sfxExplode[Random.Range(0, sfxExplode.Length)]);
				CreateExplosion();
				// Returns after destroying itself so no collision checks run on a removed object.
				return;
			}
		}
		FPBaseObject inspObject = null;
		while(FPStage.ForEach(FPPlayer.classID, ref inspObject)) {
			FPPlayer p = (FPPlayer)inspObject;
			if(FPCollision.CheckOOBB(this, hbTouch, inspObject, p.hbTouch)) {
				// Hits only other factions and players who are not invincible, setting knockback
				// to 60% of the bubble's horizontal speed.
				if(faction != p.faction && p.invincibilityTime <= 0) {
					p.damageType = FPResources.ELEMENT_WATER;
					p.healthDamage = Mathf.Max(p.healthDamage, 0.5f);
					p.hurtKnockbackX = velocity.x * 0.6f;
					CreateExplosion();
					FPAudio.PlaySfx(sfxExplode[Random.Range(0, sfxExplode.Length)]);
					return;
				}
			}
		}

		if(collision) {
			CreateExplosion();
			FPAudio.PlaySfx(sfxExplode[Random.Range(0, sfxExplode.Length)]);
			return;
		}

		// ignoreTerrain lets it pass through walls; otherwise it pops within a 12-unit radius of
		// terrain.
		if(!ignoreTerrain && FPCollision.CheckTerrainCircle(this, 12)) {
			CreateExplosion();
			FPAudio.PlaySfx(sfxExplode[Random.Range(0, sfxExplode.Length)]);
		}
	}

	void CreateExplosion () {
		//Create an explosion effect at this position.
		FPStage.CreateStageObject(WhiteBurst.classID, position.x, position.y);

		//Destroy this object.
		FPStage.DestroyStageObject(this);
	}
}
