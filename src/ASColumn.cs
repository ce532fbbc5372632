/*
 * Builds a column of stacked pieces that telescopes up or down as yOffset moves toward
 * targetOffset, which switch objects set. Each frame it lays out every piece from the current
 * offset. It then shifts players standing on the top piece by that piece's movement, so they ride
 * along. The editor gizmo uses the same layout formula, so the preview matches yOffset.
 */
using UnityEngine;

public class ASColumn : FPBaseObject
{
	public static int classID;
	
	[Header("Button Settings")]
	public GameObject pfColumnPiece;
	public GameObject childSwitch;
	public int numberOfPieces;
	public float yOffset;
	public float moveSpeed;

	private GameObject[] parts;
	[HideInInspector] public float targetOffset;
	[Header("Sfx Settings")]
	public AudioClip sfxMove;
	public AudioClip sfxSlam;

	private Collider2D colliderPlatform;


    private void OnDrawGizmos()
    {
		Vector3 start;
		start.z = 0;
		Vector3 end;
		end.z = 0;

		for (int i = 0; i < numberOfPieces; i++)
		{
			float offset = (Mathf.Max(i * 32, Mathf.Min((i * 32) + yOffset, i * 128)));
			Gizmos.color = new Color(0.75f, 0.75f, 0.75f, 0.5f);
			Gizmos.DrawCube(transform.position + new Vector3(0,80 + offset,0), new Vector3(128,128,1));

			//Draw hitbox
			Gizmos.color = new Color(1, 1, 1, 1);
			float hitboxSize = 64;
			float secondHeight = 32;
			start.x = base.transform.position.x + -hitboxSize;
			end.x = base.transform.position.x + hitboxSize;
			// Each hitbox outline is 128 wide and runs from 32 to 64 above the piece's base
			// height.
			start.y = base.transform.position.y + (80 + offset + hitboxSize);
			end.y = base.transform.position.y + (80 + offset + hitboxSize);
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + -hitboxSize;
			end.x = base.transform.position.x + hitboxSize;
			start.y = base.transform.position.y + (80 + offset + secondHeight);
			end.y = base.transform.position.y + (80 + offset + secondHeight);
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + -hitboxSize;
			end.x = base.transform.position.x + -hitboxSize;
			start.y = base.transform.position.y + (80 + offset + hitboxSize);
			end.y = base.transform.position.y + (80 + offset + secondHeight);
			Gizmos.DrawLine(start, end);
			start.x = base.transform.position.x + hitboxSize;
			end.x = base.transform.position.x + hitboxSize;
			start.y = base.transform.position.y + (80 + offset + hitboxSize);
			end.y = base.transform.position.y + (80 + offset + secondHeight);
			Gizmos.DrawLine(start, end);
		}
    }

    void Start()
	{
		// The placed yOffset is also the resting target, so nothing moves until a switch changes
		// targetOffset.
		targetOffset = yOffset;

		//Spawn Parts
		parts = new GameObject[numberOfPieces];
		for (int i = 0; i < numberOfPieces; i++)
		{
			parts[i] = GameObject.Instantiate(pfColumnPiece);
			parts[i].transform.parent = this.transform;
			// Pieces start 32 apart from height 80, each with a distinct z equal to its index.
			parts[i].transform.localPosition = new Vector3(0, 80 + (i * 32), i * 1);
			// Riders are tracked on the last piece's collider only. Update reads that collider, so
			// numberOfPieces needs to be at least one.
			if (i == numberOfPieces - 1)
			{
				colliderPlatform = parts[i].GetComponent<Collider2D>();
			}
		}
		
		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject, GetType().Name, 0);
		objectID = classID;
		this.gameObject.SetActive(false);
	}
	
	void Update()
	{
		//Move towards target
		if (yOffset > targetOffset)
		{
			// At moveSpeed 4, going from 100 to 0 takes 25 deltaTime units. The clamp lands
			// exactly on the target, so the slam shake and sound fire once per arrival.
			yOffset = Mathf.Max(yOffset -= moveSpeed * FPStage.deltaTime, targetOffset);
			if (yOffset == targetOffset)
			{
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 4);
				FPAudio.PlaySfx(sfxSlam);
			}
		}

		else if (yOffset < targetOffset)
		{
			yOffset = Mathf.Min(yOffset += moveSpeed * FPStage.deltaTime, targetOffset);
			if (yOffset == targetOffset)
			{
				FPCamera.stageCamera.targetPlayer.screenShake = Mathf.Max(FPCamera.stageCamera.targetPlayer.screenShake, 4);
				FPAudio.PlaySfx(sfxSlam);
			}
		}

		// Measured on the piece the riders stand on, the only part that moves.
		Vector2 lastPos = colliderPlatform.transform.position;
		for (int i = 0; i < numberOfPieces; i++)
		{
			// Piece i sits between i*32 and i*128. A yOffset of 100 puts piece 1 at 128 (capped)
			// and piece 2 at 164, while piece 0 never moves.
			float offset = (Mathf.Max(i * 32, Mathf.Min((i * 32) + yOffset, i * 128)));//Control piece movement
			parts[i].transform.localPosition = new Vector3(0, 80 + offset, parts[i].transform.localPosition.z);
		}
		// lastPos now holds the old position minus the new one, which is the negative of the top
		// piece's motion.
		lastPos.x -= colliderPlatform.transform.position.x;
		lastPos.y -= colliderPlatform.transform.position.y;

		//Make player glued to top of platform
		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			FPPlayer fpPlayer = (FPPlayer)player;

			if (fpPlayer.colliderGround == colliderPlatform)
			{
				// Subtracting it moves the rider by the same step as the piece, and the platform
				// velocity is set to half that step.
				fpPlayer.position.x -= lastPos.x;
				fpPlayer.position.y -= lastPos.y;
				fpPlayer.currentPlatformVelocity = lastPos * -0.5f;
			}
		}
	}
}
