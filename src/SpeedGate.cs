using UnityEngine;

/// <summary>
/// Ring of orbs that spin around an ellipse; touching it plays a jingle, sets the player's bonus
/// timer and shrinks the ring away.
/// </summary>
public class SpeedGate : FPBaseObject {
	//This object's Class ID
	public static int classID;

	//The current state of this object. I won't be including all the possible states here,
	//but I'll be sure to include the most common ones for different kinds of objects.
	public FPObjectState state;

	//These are the settings for this object. The header will let you collapse settings under them.
	public float gateWidth, gateHeight;
	
	public FPChildSprite[] childOrbs;
	public Sprite[] orbSprites;
	public Sprite flashSprite;
	bool createObjects;
	float spinTimer;
	
	float genericTimer;

	public FPHitBox hbTouch;

	[Header ("Sfx Settings")]
	public AudioClip sfxGate;
	public AudioClip bgmSpeedGate;

	//We use OnDrawGizmosSelected to draw images and debug hitboxes in the Scene View
	void OnDrawGizmosSelected () {
		Vector3 l;
		l.z = 0;
		Vector3 r;
		r.z = 0;

		//This draws touch hitboxes in red.
		if (hbTouch.visible) {
			Gizmos.color = new Color(0.75f, 0, 0, 1);
			l.x = transform.position.x + hbTouch.left;
			r.x = transform.position.x + hbTouch.right;
			l.y = transform.position.y + hbTouch.top;
			r.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine(l, r);
			l.x = transform.position.x + hbTouch.left;
			r.x = transform.position.x + hbTouch.right;
			l.y = transform.position.y + hbTouch.bottom;
			r.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(l, r);
			l.x = transform.position.x + hbTouch.left;
			r.x = transform.position.x + hbTouch.left;
			l.y = transform.position.y + hbTouch.top;
			r.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(l, r);
			l.x = transform.position.x + hbTouch.right;
			r.x = transform.position.x + hbTouch.right;
			l.y = transform.position.y + hbTouch.top;
			r.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine(l, r);
		}
	}

	//Start is called on the first frame the object is active.
	void Start () {
		// The gate itself draws nothing; only the orbs are visible.
		GetComponent<SpriteRenderer>().sprite = null;

		//This sets the initial state for the object.
		state = State_Idle;

		//We need to call this from Start(), since Awake() would not be called before the Level loads
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
	}
	
	//Update is called once per frame
	void Update () {
		if (state != null) {
			//This will call whatever function "state" is set to, and will continue to do so every frame
			//unless state is set to something else.
			state();
		}
		
		// Orbs are spaced evenly, 360/n degrees apart. Scale and sort order follow the cosine, so
		// orbs at the front (cos near 1) are bigger (up to 1.0) and drawn on top (order up to 4);
		// those at the back shrink to 0.5.
		for(int i = 0; i < childOrbs.Length; i++) {
			childOrbs[i].xOffset = Mathf.Cos(0.017453292f * (spinTimer + ((360f / childOrbs.Length)*i))) * gateWidth;
			childOrbs[i].yOffset = Mathf.Sin(0.017453292f * (spinTimer + ((360f / childOrbs.Length)*i))) * gateHeight;
			childOrbs[i].transform.localScale = new Vector3(
				Mathf.Cos(0.017453292f * (spinTimer + ((360f / childOrbs.Length)*i))) * 0.25f + 0.75f,
				Mathf.Cos(0.017453292f * (spinTimer + ((360f / childOrbs.Length)*i))) * 0.25f + 0.75f,
				1);
			SpriteRenderer s = childOrbs[i].GetComponent<SpriteRenderer>();
			s.sortingOrder = (int)(Mathf.Cos(0.017453292f * (spinTimer + ((360f / childOrbs.Length)*i))) * 2 + 2);
			// Reassigned every frame, so the flash sprite set on collection lasts only for that
			// frame's state call.
			s.sprite = orbSprites[i];
		}
		spinTimer += FPStage.deltaTime * 2;
		if(spinTimer >= 360) {
			spinTimer -= 360;
		}
	}

	void State_Idle () {
		// Orbs are instantiated once, on the first idle frame, since Start may run before them.
		if(!createObjects) {
			for(int i = 0; i < childOrbs.Length; i++) {
				childOrbs[i] = Instantiate(childOrbs[i]);
				childOrbs[i].parentObject = this;
			}
			createObjects = true;
		}


		FPBaseObject inspObject = null;
		while(FPStage.ForEach(FPPlayer.classID, ref inspObject)) {
			FPPlayer p = (FPPlayer)inspObject;
			// Stops later players in the same loop from collecting again after the state has
			// changed.
			if(state == State_Idle) {	//for some reason you can collect the gate mutliple times if I don't have this
				if(FPCollision.CheckOOBB(this, hbTouch, inspObject, p.hbTouch)) {
					for (int i = 0; i < childOrbs.Length; i++) {
						SpriteRenderer s = childOrbs[i].GetComponent<SpriteRenderer>();
						s.sprite = flashSprite;
					}
					FPAudio.PlaySfx(sfxGate);
					FPAudio.PlayJingle(bgmSpeedGate);
					// Sets currentJingle to a fixed ID right after starting the jingle.
					FPAudio.currentJingle = 9;
					state = State_Collected;
					p.bonusBarTimer = 100;
				}
			}
		}
	}

	void State_Collected() {
		// The ellipse narrows twice as fast vertically as horizontally. The gate is destroyed
		// after 40 frame units, and the orbs are destroyed with it because they are separate
		// instances.
		gateWidth -= 6*FPStage.deltaTime;
		gateHeight -= 12*FPStage.deltaTime;
		genericTimer += FPStage.deltaTime;

		if(genericTimer > 40) {
			for(int i = 0; i < childOrbs.Length; i++) {
				Destroy(childOrbs[i].gameObject);
			}
			FPStage.DestroyStageObject(this);
		}
	}
}
