/*
 * Waits for any player to stand between triggerXPosition and 200 units past it. It then shows its
 * sprite, shakes the screen, plays a sound and rises 20 units per time unit while genericTimer
 * counts up to 200. FallingColumn starts falling once genericTimer passes 60, and sets hitStun,
 * which counts down here.
 */
using UnityEngine;

public class FallingColumnTrigger : FPBaseObject
{
	public static int classID;
	public float triggerXPosition;
	public AudioClip sfxTrigger;
	private bool active;
	[HideInInspector] public float genericTimer;
	[HideInInspector] public float hitStun;

	private SpriteRenderer spriteRenderer;

	private void Start()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.enabled = false;

		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	private void Update()
	{
		if (!active)
		{
			FPBaseObject currentObject = null;
			currentObject = null;
			while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
			{
				FPPlayer p = (FPPlayer)currentObject;

				// Activates once; after that, players are no longer checked.
				if (p.position.x > triggerXPosition)
				{
					if (p.position.x < triggerXPosition + 200)
					{
						active = true;
						spriteRenderer.enabled = true;
						p.screenShake = Mathf.Max(p.screenShake, 20f);
						FPAudio.PlaySfx(sfxTrigger);
					}
				}
			}
		}
		else
		{
			if (genericTimer < 200f)
			{
				position.y += FPStage.deltaTime * 20f;
				genericTimer += FPStage.deltaTime;
			}
		}
		if (hitStun > 0)
		{
			hitStun -= FPStage.deltaTime;
		}
	}
}
