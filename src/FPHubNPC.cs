/*
 * Drives a hub NPC through a delegate state machine. State_Default handles idle/walk cycles inside
 * walkRange, gravity, turning toward the nearest player, the Talk prompt and pairing up with
 * another NPC. State_Talk runs a player conversation and State_NPCTalk runs an NPC-to-NPC chat.
 * Player conversations use the shared NPCController.stage dialog box, and the player is held in
 * State_Ball as the in-conversation marker until the stage returns to State_Default. Update runs
 * the current state, then mirrors the sprite and the NPC's talk bubble to match direction. All
 * timers count in FPStage.deltaTime units.
 */
using UnityEngine;

public class FPHubNPC : FPBase360
{

	/// <summary>
	/// One conversation. text, sound and pose are indexed in parallel by line, so sound and pose
	/// need at least as many entries as text. A pose above 0 plays the animator state "Pose"
	/// followed by that number.
	/// </summary>
	[System.Serializable]
	public class NPCDialog
	{
		public string[] text;
		public AudioClip[] sound;
		public int[] pose;
		public GameObject[] options;
        
    }

	// Object States
	public FPObjectState state;
	public static int classID;

	// Private Variables
	private float lookTimer;

	[HideInInspector]
	public Animator animator;

	[Header("NPC Settings")]
	public string NPCName;
	public NPCType NPCType;
	public bool lookAtPlayer;

	public bool canTalk;
	public NPCDialog[] dialog;
	public GameObject talkBubble;
	public float buttonPromptHeight = 80;

	[Header("Talk To Other NPCS")]
	public bool NPCTalking = true;
	public int posesForNPCTalking = 1;
	public float NPCTalkCooldown = 300;
	private float npcTalkCooldownTime;
	private int NPCTalkPose;

	[Header("Movement Settings")]
	public float idleTime = -1; // -1 turns this off.
	public float walkTime = 120;
	public float randomness = 60;
	public bool randomDirectionOnMove = true;
	public float walkSpeed = 3;
	public float acceleration = 0.2f;
	public FPHitBox walkRange;
	public bool hasRunAnimation;
	public bool canFly;
	public float flightSpeed = 6;
	public float flightAcceleration = 0.1f;

	/// <summary>
	/// movementTimer times the current idle, walk or NPC chat phase; start holds the spawn point
	/// that walkRange is measured from.
	/// </summary>
	private float movementTimer;
	private bool isWalking;
	private Vector2 start;
	private FPPlayer targetPlayer;
	private Vector3 targetDialogPosition;
	private int currentDialog;
	private int currentText;
	private float arrowTimer;
	
	private AudioSource audioChannel;

    void OnDrawGizmosSelected()
    {

		Vector3 begin = new Vector3();
		begin.z = 0;
		Vector3 end = new Vector3();
		end.z = 0;

		if (walkRange.visible)
		{
			Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			
			begin.x = this.transform.position.x + walkRange.left;
			end.x = this.transform.position.x + walkRange.right;
			begin.y = this.transform.position.y + walkRange.top;
			end.y = this.transform.position.y + walkRange.top;
			Gizmos.DrawLine(begin, end);

			begin.x = this.transform.position.x + walkRange.left;
			end.x = this.transform.position.x + walkRange.right;
			begin.y = this.transform.position.y + walkRange.bottom;
			end.y = this.transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(begin, end);

			begin.x = this.transform.position.x + walkRange.left;
			end.x = this.transform.position.x + walkRange.left;
			begin.y = this.transform.position.y + walkRange.top;
			end.y = this.transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(begin, end);

			begin.x = this.transform.position.x + walkRange.right;
			end.x = this.transform.position.x + walkRange.right;
			begin.y = this.transform.position.y + walkRange.top;
			end.y = this.transform.position.y + walkRange.bottom;
			Gizmos.DrawLine(begin, end);
		}

	}
    
    // Use this when the engine first loads.
    void Start()
	{


		state = State_Default;

		start.x = this.transform.position.x;
		start.y = this.transform.position.y;

		// Each NPC begins in a random phase (idle or walk) with a random amount of it already
		// elapsed.
		int rnd = Random.Range(0, 2);

		if (rnd == 0)
		{
			isWalking = false;
			movementTimer = Random.Range(0, idleTime - 5);
		}
		else
		{
			if (idleTime > -1)
			{
				isWalking = true;
				movementTimer = Random.Range(0, walkTime - 5);
			}
		}


		// The first NPC chat becomes possible after a random half to full NPCTalkCooldown.
		npcTalkCooldownTime = Random.Range(NPCTalkCooldown * 0.5f, NPCTalkCooldown);

		if (talkBubble != null)
		{
			// The prefab reference is replaced by a child instance placed beside the head (x 24,
			// just below the prompt height) and hidden until an NPC chat.
			talkBubble = GameObject.Instantiate(talkBubble);
			talkBubble.transform.parent = this.transform;
			talkBubble.transform.localPosition = new Vector3(24, buttonPromptHeight - 20, -1);
			talkBubble.SetActive(false);
		}

		animator = this.GetComponent<Animator>();

		// A separate child AudioSource plays the dialog voice clips.
		GameObject channel = new GameObject("AudioSource");
		channel.transform.parent = this.gameObject.transform;
		audioChannel = channel.AddComponent<AudioSource>();

		audioChannel.volume = FPSaveManager.volumeSfx;
		audioChannel.volume = FPSaveManager.volumeVoices;

        


        base.Start();

		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
		this.objectID = FPHubNPC.classID;
		
		// The object ends Start deactivated.
		this.gameObject.SetActive(false);

	}

	void Update()
	{

		if (state != null)
		{
			state();
		}

		// Mirroring runs after the state so a direction change made this update shows at once; the
		// bubble moves to the facing side and flips with it.
		if (direction == FPDirection.FACING_LEFT)
		{
			scale.x = -1;
			if (talkBubble != null)
			{
				talkBubble.transform.localPosition = new Vector3(-24, buttonPromptHeight - 20, -1);
				talkBubble.transform.localScale = new Vector3(-1, 1, 1);
			}
		
		}
		else
		{
			scale.x = 1;
			if (talkBubble != null)
			{
				talkBubble.transform.localPosition = new Vector3(24, buttonPromptHeight - 20, -1);
				talkBubble.transform.localScale = new Vector3(1, 1, 1);
			}
		}
	}

	private void State_Default()
	{
		

		// While standing still, the NPC turns every 30 time units toward the player that
		// FPStage.FindNearestPlayer returns within 300.
		if (groundVel == 0)
		{
			if (animator != null)
			{
				animator.Play("Default");
				animator.speed = 1;
			}
			if (lookAtPlayer)
			{
				lookTimer += FPStage.deltaTime;

				if (lookTimer > 30)
				{
					lookTimer = 0;
					FPPlayer targetPlayer = FPStage.FindNearestPlayer(this, 300);
					if (targetPlayer != null)
					{
						if (targetPlayer.position.x < this.position.x)
						{
							direction = FPDirection.FACING_LEFT;
						}
						else
						{
							direction = FPDirection.FACING_RIGHT;
						}

					}

				}

			}
		}
		else
		{
			if (animator != null)
			{
				bool run = false;

				// Run plays only at walkSpeed or above. Walk speed scales with velocity but never
				// drops below 0.25: walkSpeed 3 and groundVel 0.6 give 0.25 rather than 0.2.
				if (hasRunAnimation && Mathf.Abs(groundVel) >= walkSpeed)
				{
					run = true;
				}

				if (run)
				{
					animator.Play("Run");
					animator.speed = 1;
				}
				else
				{
					animator.Play("Walk");
					animator.speed = Mathf.Max(Mathf.Abs(groundVel / walkSpeed), 0.25f);
				}

			}
		}

		// The idle/walk cycle is skipped entirely when idleTime is -1 or lower. While idle, the
		// NPC decelerates to 0 by acceleration per time unit.
		if (idleTime > -1)
		{
			movementTimer += FPStage.deltaTime;

			if (!isWalking)
			{
				if (groundVel > 0)
				{
					groundVel = Mathf.Max(groundVel - acceleration * FPStage.deltaTime, 0);
				}
				else if (groundVel < 0)
				{
					groundVel = Mathf.Min(groundVel + acceleration * FPStage.deltaTime, 0);
				}

				if (movementTimer > idleTime)
				{
					// The timer restarts at a random 0..randomness, so the next walk is shortened
					// by a random amount.
					movementTimer = Random.Range(0, randomness);

					isWalking = true;

					if (randomDirectionOnMove)
					{
						int rnd = Random.Range(0, 2);

						if (rnd == 0)
						{
							direction = FPDirection.FACING_RIGHT;
						}
						else
						{
							direction = FPDirection.FACING_LEFT;
						}
					}

				}

			}
			else
			{

				// Walking accelerates toward walkSpeed in the facing direction and turns back once
				// past either edge of walkRange, measured from start.
				if (direction == FPDirection.FACING_RIGHT)
				{
					groundVel = Mathf.Min(groundVel + acceleration * FPStage.deltaTime, walkSpeed);
				}
				else
				{
					groundVel = Mathf.Max(groundVel - acceleration * FPStage.deltaTime, -walkSpeed);
				}


				if (position.x > start.x + walkRange.right)
				{
					direction = FPDirection.FACING_LEFT;
				}
				else if (position.x < start.x + walkRange.left)
				{
					direction = FPDirection.FACING_RIGHT;
				}

				if (movementTimer > walkTime)
				{
					movementTimer = Random.Range(0, randomness);

					isWalking = false;
				}


			}
		}


		Process360Movement();


		this.angle = this.groundAngle;

		if (colliderWall != null)
		{

			// On wall contact, direction is XORed with FACING_RIGHT; this toggles on every update
			// that colliderWall stays set.
			direction = direction ^ FPDirection.FACING_RIGHT;
		}


		// Airborne gravity: position moves by the current velocity first, then velocity drops by
		// 0.375 per time unit.
		if (onGround)
		{
			velocity.y = 0;
		}
		else
		{

			position.y += (velocity.y * FPStage.deltaTime);
			velocity.y -= (0.375f * FPStage.deltaTime);
		}

		FPBaseObject player = null;


		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			FPPlayer playrr = (FPPlayer)player;

			// The prompt shows only for the camera's target player, within 100 units horizontally
			// and 40 vertically, grounded, not in State_Ball, and only if this is the NPC nearest
			// that player by x.
			if (canTalk && FPCamera.stageCamera.targetPlayer == playrr &&
				position.x > playrr.position.x - 100 && position.x < playrr.position.x + 100 &&
				position.y > playrr.position.y - 40 && position.y < playrr.position.y + 40 &&
				playrr.onGround && playrr.state != playrr.State_Ball && FindNearestNPC(playrr, 1000) == this)
			{

				
				

				playrr.buttonPromptAction = "Talk";
				playrr.buttonPromptLocation = this.transform.position + new Vector3(0, buttonPromptHeight, 0);
				playrr.buttonPromptTimer = 0;


				// Pressing up starts a conversation. The player is parked in State_Ball, which
				// State_Talk treats as the sign the conversation is still running.
				if (playrr.input.up)
				{
					targetPlayer = playrr;

					playrr.state = playrr.State_Ball;

					Vector3 tpos = this.transform.position;
					// The dialog anchor sits 80 above the prompt height; State_Talk clamps it to
					// the camera every update.
					targetDialogPosition = new Vector3(tpos.x, tpos.y + buttonPromptHeight + 80, tpos.z);
					NPCController.stage.talkBubble.transform.position = new Vector3(tpos.x + 24, tpos.y + buttonPromptHeight - 20, tpos.z);


					// A conversation always opens on the first line of dialog[currentDialog].
					NPCController.stage.Dialog(dialog[currentDialog].text[0], NPCName);
					currentText = 0;

					npcTalkCooldownTime = NPCTalkCooldown;


					state = State_Talk;


					// The NPC stays always active during the conversation; State_Talk restores
					// XY_RANGE when it ends.
					this.activationMode = FPActivationMode.ALWAYS_ACTIVE;

					isWalking = false;
					groundVel = 0;

					if (animator != null)
					{
						animator.Play("Default");
					}

				}

			}

		}
		player = null;

		// Pairing needs both cooldowns expired, both NPCTalking set, the other NPC in
		// State_Default, and a horizontal gap of 50 to 100 units on either side; height is not
		// compared.
		if (npcTalkCooldownTime <= 0)
		{
			while (FPStage.ForEach(FPHubNPC.classID, ref player))
			{
				FPHubNPC playrr = (FPHubNPC)player;

				if (playrr != this && playrr.state == playrr.State_Default && NPCTalking && playrr.NPCTalking && playrr.npcTalkCooldownTime <= 0)
				{

					if ((position.x > playrr.position.x - 100 && position.x < playrr.position.x - 50) || (position.x > playrr.position.x + 50 && position.x < playrr.position.x + 100))
					{

						if (position.x > playrr.position.x)
						{
							direction = FPDirection.FACING_LEFT;
							playrr.direction = FPDirection.FACING_RIGHT;
						}
						else
						{
							direction = FPDirection.FACING_RIGHT;
							playrr.direction = FPDirection.FACING_LEFT;
						}

						// Integer Random.Range excludes its upper bound, so posesForNPCTalking 1
						// always gives Pose1, and 3 gives Pose1 or Pose2.
						NPCTalkPose = Random.Range(1, posesForNPCTalking);
						playrr.NPCTalkPose = Random.Range(1, playrr.posesForNPCTalking);

						movementTimer = 0;
						playrr.movementTimer = 0;

						groundVel = 0;
						playrr.groundVel = 0;

						if (talkBubble != null)
						{

							talkBubble.SetActive(true);
						}

						if (playrr.talkBubble != null)
						{
							playrr.talkBubble.SetActive(true);
						}

						state = State_NPCTalk;
						playrr.state = playrr.State_NPCTalk;

					}

				}
			}
		}
		else
		{
			// The cooldown counts down only while it is still positive.
			npcTalkCooldownTime -= FPStage.deltaTime;
		}

	}

	public void State_Flying()
	{
		
	}
	
	public void State_Talk()
	{

		// Holds the player still on every update of the conversation.
		targetPlayer.groundVel = 0;

		float left = FPCamera.stageCamera.left;
		float right = FPCamera.stageCamera.right;
		float top = FPCamera.stageCamera.top;
		float bottom = FPCamera.stageCamera.bottom;

		// Keeps the dialog box inside the camera with margins of 208 left and right, 112 at the
		// bottom and 48 at the top. For example, camera left 0, right 640 and anchor x 100 give x
		// 208.
		NPCController.stage.dialogBox.transform.position = new Vector3(Mathf.Max(left + 208, Mathf.Min( targetDialogPosition.x, right - 208)), 
										 Mathf.Max(bottom + 112, Mathf.Min(targetDialogPosition.y + buttonPromptHeight + 80, top - 48)), targetDialogPosition.z);


		if (NPCController.stage.state == NPCController.stage.State_Dialog)
		{

			if (currentText == 0)
			{
				// The first line's sound starts only while the channel has no clip, so it plays
				// once; the clip is cleared when the conversation ends.
				if (dialog[currentDialog].sound[currentText] != null && audioChannel.clip == null)
				{
					audioChannel.clip = dialog[currentDialog].sound[currentText];
					audioChannel.Play();
				}
			}


			if (animator != null && currentText == 0 && dialog[currentDialog].pose[currentText] > 0)
			{
				animator.Play("Pose" + dialog[currentDialog].pose[currentText]);
				animator.speed = 1;
			}

			// Confirm or cancel advances the dialog. On the last line it closes the dialog;
			// otherwise it shows the next line with that line's sound and pose.
			if (targetPlayer.input.cancel || targetPlayer.input.confirm)
			{
				FPAudio.PlaySfx(FPAudio.SFX_DIALOG);


				if (currentText >= dialog[currentDialog].text.Length - 1)
				{
					NPCController.stage.CloseDialog();

					if (animator != null)
					{
						animator.Play("Default");
					}
				}
				else
				{
					currentText++;
					NPCController.stage.Dialog(dialog[currentDialog].text[currentText], NPCName);

					if (dialog[currentDialog].sound[currentText] != null)
					{

						audioChannel.clip = dialog[currentDialog].sound[currentText];
						audioChannel.Play();
					}

					if (animator != null && dialog[currentDialog].pose[currentText] > 0)
					{
						animator.Play("Pose" + dialog[currentDialog].pose[currentText]);
					}

				}
			}
		}

		// While the player stays in State_Ball, they walk away at 3 units per time unit until 60
		// units from the NPC. They then turn to face it with the chat animation that matches
		// NPCType.
		if (targetPlayer.state == targetPlayer.State_Ball)
		{
			if (targetPlayer.position.x <= this.position.x)
			{
				direction = FPDirection.FACING_LEFT;
				if (targetPlayer.position.x > position.x - 60)
				{

					targetPlayer.SetPlayerAnimation("Walking");
					targetPlayer.position.x -= 3 * FPStage.deltaTime;
					targetPlayer.direction = FPDirection.FACING_LEFT;
					targetPlayer.animator.speed = 3;
				}
				else
				{
					targetPlayer.direction = FPDirection.FACING_RIGHT;
					switch (NPCType)
					{
						case NPCType.AVERAGE:
							targetPlayer.SetPlayerAnimation("Chat");
							break;
						case NPCType.SHORT:
							targetPlayer.SetPlayerAnimation("ChatCrouch");
							break;
						case NPCType.TALL:
							targetPlayer.SetPlayerAnimation("LookUp");
							break;
					}
				}

			}
			else
			{
				direction = FPDirection.FACING_RIGHT;
				if (targetPlayer.position.x < position.x + 60)
				{
					targetPlayer.SetPlayerAnimation("Walking");
					targetPlayer.position.x += (3 * FPStage.deltaTime);
					targetPlayer.direction = FPDirection.FACING_RIGHT;
					targetPlayer.animator.speed = 3;
				}
				else
				{
					targetPlayer.direction = FPDirection.FACING_LEFT;
					switch (NPCType)
					{
						case NPCType.AVERAGE:
							targetPlayer.SetPlayerAnimation("Chat");
							break;
						case NPCType.SHORT:
							targetPlayer.SetPlayerAnimation("ChatCrouch");
							break;
						case NPCType.TALL:
							targetPlayer.SetPlayerAnimation("LookUp");
							break;
					}
				}
			}



			// Once the stage dialog is back in State_Default, the player is released to
			// State_Ground, and the next update takes the cleanup branch below.
			if (NPCController.stage.state == NPCController.stage.State_Default)
			{
				targetPlayer.state = targetPlayer.State_Ground;
				targetPlayer.SetPlayerAnimation("Idle");
			}
		}
		else
		{
			// Cleanup after the player leaves State_Ball: the NPC returns to State_Default with
			// XY_RANGE activation, and the dialog is closed.
			targetPlayer = null;

			audioChannel.clip = null;

			state = State_Default;

			this.activationMode = FPActivationMode.XY_RANGE;

			NPCController.stage.CloseDialog();
		}



	}

	void State_NPCTalk()
	{
		// movementTimer was zeroed when the chat began, so the chat lasts 200 time units.
		movementTimer += FPStage.deltaTime;

		if (animator != null)
		{
			animator.Play("Pose" + NPCTalkPose);
			animator.speed = 1;
		}

		if (movementTimer > 200)
		{
			if (talkBubble != null)
			{
				talkBubble.SetActive(false);
			}
			isWalking = false;
			// The NPC goes back to idle with a random part of idleTime already elapsed, and the
			// chat cooldown restarts.
			movementTimer = Random.Range(0, idleTime - 5);

			npcTalkCooldownTime = NPCTalkCooldown;

			lookTimer = 0;
			state = State_Default;
		}
	}

	/// <summary>
	/// Returns the registered FPHubNPC closest to parent by horizontal distance only, and strictly
	/// under range. The first one found wins ties, and null means none is in range.
	/// </summary>
	public FPHubNPC FindNearestNPC(FPBaseObject parent, float range)
	{
		FPHubNPC shadow = null;

		FPBaseObject player = null;
		float closestDistance = range;
		while (FPStage.ForEach(classID, ref player))
		{
			float dist = Mathf.Abs(player.position.x - parent.position.x);
			if (dist < closestDistance)
			{
				closestDistance = dist;
				shadow = (FPHubNPC)player;
			}
		}

		return shadow;

	}


}
