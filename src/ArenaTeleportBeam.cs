/*
 * Teleport beam that ArenaSpawner drops onto each enemy. It falls from 1000 units above its
 * landing point, switches sprite and plays a sound on landing, then drifts up and destroys itself.
 * Its state changing from 0 to 1 on landing is the signal the spawner reads to reveal the enemy.
 */
using UnityEngine;

public class ArenaTeleportBeam : FPBaseObject
{
	public static int classID;

	public Sprite[] sprites;
	public float endY;

	public AudioClip sfxSpawn;

	private SpriteRenderer spriteRenderer;

	[HideInInspector]
	public int state = 0;
	[HideInInspector]
	public FPBaseObject parentObject;
	
	// Use this for initialization
	void Start ()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		objectID = classID;

		gameObject.SetActive(false);
	}

	public override void ObjectCreated()
	{
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		spriteRenderer.sprite = sprites[0];

		// endY is 40 below the creation point. The beam falls 20 per time unit and then rises 3,
		// and is removed 80 above endY.
		endY = transform.position.y - 40;
		position.y = endY + 1000;

		state = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(FPStage.state != FPStageState.STATE_PAUSED)
		{
			// Beam going down state
			if(state == 0)
			{
				position.y -= 20 * FPStage.deltaTime;

				if(position.y <= endY)
				{
					position.y = endY;
					spriteRenderer.sprite = sprites[1];

					state = 1;

					FPAudio.PlaySfx(sfxSpawn);
				}
			}
			// Beam going up state
			else
			{
				position.y += 3 * FPStage.deltaTime;

				if(position.y >= endY + 80)
				{
					FPStage.DestroyStageObject(this);
				}
			}


			if(position.x < -50)
			{
				FPStage.DestroyStageObject(this);	
			}
		}
	}
}
