/*
 * A platform that flips after a player steps off it. While a player stands on it and it is tagged
 * "Terrain Platform", it shows the active sprite. When no player stands on it, it picks the next
 * target angle and becomes "Terrain None" while it rotates, so nobody can stand on it. Once it
 * reaches the angle, it becomes a platform again and plays the stop sound.
 */
using UnityEngine;

public class FlipPlatform : FPBaseObject
{
	public static int classID;

	[Header("Flip Platform Settings")]
	public Sprite inactiveSprite;
	public Sprite activeSprite;
	public float targetAngle;
	public AudioClip sfxPress;
	public AudioClip sfxRotate;
	public AudioClip sfxRotateStop;
	public float rotationSpeed = -5;

	private Collider2D colliderFlipPlatform;
	private bool weightAdded;

	private SpriteRenderer spriteRenderer;

	private void Start()
	{
		colliderFlipPlatform = GetComponent<Collider2D>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 0);
		objectID = classID;
	}

	private void Update()
	{
		FPBaseObject currentObject = null;

		while (FPStage.ForEach(FPPlayer.classID, ref currentObject))
		{
			FPPlayer p = (FPPlayer)currentObject;

			if (p.colliderGround == colliderFlipPlatform && tag == "Terrain Platform")
			{
				// weightAdded makes the press effects and the later flip each happen once per
				// stand.
				if (!weightAdded)
				{
					weightAdded = true;
					spriteRenderer.sprite = activeSprite;
					FPAudio.PlaySfx(sfxPress);
				}
			}
			else
			{
				if (weightAdded)
				{
					weightAdded = false;
					spriteRenderer.sprite = inactiveSprite;
					// Targets alternate. From 0 or 360 it goes to 180. From 180 it goes to 360
					// when facing right, otherwise back to 0. For example, facing right gives 0 →
					// 180 → 360 → 180.
					if (targetAngle == 0 || targetAngle == 360)
					{
						targetAngle = 180;
					}
					else
					{
						if (direction == FPDirection.FACING_RIGHT)
						{
							targetAngle = 360;
						}
						else
						{
							targetAngle = 0;
						}
					}
					// The speed sign is set on every flip so that rotation heads toward the
					// new targetAngle.
					rotationSpeed = targetAngle > angle ? Mathf.Abs(rotationSpeed) : -Mathf.Abs(rotationSpeed);
					tag = "Terrain None";
					FPAudio.PlaySfx(sfxRotate);
				}
			}
		}

		if (rotationSpeed > 0 && angle < targetAngle)
		{
			// The Min and Max clamps stop the angle exactly on the target.
			angle = Mathf.Min(angle + FPStage.deltaTime * rotationSpeed, targetAngle);
		}
		else if (rotationSpeed < 0 && angle > targetAngle)
		{
			angle = Mathf.Max(angle + FPStage.deltaTime * rotationSpeed, targetAngle);
		}
		else if (tag != "Terrain Platform")
		{
			tag = "Terrain Platform";
			FPAudio.PlaySfx(sfxRotateStop);
		}
	}
}
