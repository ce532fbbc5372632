/*
 * Runs an openable chest that a player opens by pressing up while on the ground and moving slowly
 * beside it. Start sizes its hit boxes and shows already-collected chests as open, and Update then
 * runs the Idle, Open and Done states in turn through the state delegate. Powerups and audio logs
 * float the item sprite toward the player and record the chest as collected. Crystals, petals and
 * cores are queued in counters that Update pays out one item at a time. While idle without a
 * BoxCollider2D, the chest also acts as a solid block for players.
 */
using UnityEngine;

public class ItemChest : FPBaseObject {

	public static int classID = -1;
	[Header("Item Chest Settings")]
    public FPItemChestTypes chestType;
    public FPItemChestContent contents;
    public FPPowerup powerupType;
    public FPChildSprite item;
    public Sprite itemSprite;
    public ItemLabel label;
    public string labelMessage;
	FPHitBox hbSolid;

	BoxCollider2D boxCollider;
	bool animationSet;
    FPObjectState state;
    FPPlayer playerClassRef;
    Animator animator;
    FPHitBox hbTouch;
    float timer = 0;
	float effectTimer = 0;
	FPPlayer targetPlayer;
	Vector2 targetOffset;
    /// <summary>
    /// Pending item counts set when the chest opens; Update drains them one spawn per interval.
    /// </summary>
    int crystals = 0;
    int petals = 0;
	int cores = 0;
    float sparkleTimer;
	float itemAddTimer;
	
	bool permanent;

	[Header("Sfx Settings")]
	public AudioClip sfxOpen;
	
	[Header("Debris Sprites")]
	public Sprite debrisSprites;

	void Start() {
		state = new FPObjectState(State_Idle);
		boxCollider = GetComponent<BoxCollider2D>();
		
		// hbSolid matches the collider, and hbTouch extends it by 32 on each side and 16 above and
		// below. A 64 by 32 collider at offset zero gives hbSolid -32..32 by -16..16 and hbTouch
		// -64..64 by -32..32, the same as the fallback values.
		if (boxCollider != null) {
			hbTouch.left = (boxCollider.size.x * -0.5f) + boxCollider.offset.x - 32;
			hbTouch.top = (boxCollider.size.y * 0.5f) + boxCollider.offset.y + 16;
			hbTouch.right = (boxCollider.size.x * 0.5f) + boxCollider.offset.x + 32;
			hbTouch.bottom = (boxCollider.size.y * -0.5f) + boxCollider.offset.y - 16;
			hbSolid.left = (boxCollider.size.x * -0.5f) + boxCollider.offset.x;
			hbSolid.top = (boxCollider.size.y * 0.5f) + boxCollider.offset.y;
			hbSolid.right = (boxCollider.size.x * 0.5f) + boxCollider.offset.x;
			hbSolid.bottom = (boxCollider.size.y * -0.5f) + boxCollider.offset.y;
		} else {
			hbTouch.left = -64;
			hbTouch.top = 32;
			hbTouch.right = 64;
			hbTouch.bottom = -32;
			hbSolid.left = -32;
			hbSolid.top = 16;
			hbSolid.right = 32;
			hbSolid.bottom = -16;
		}
		
		hbTouch.enabled = true;
		hbSolid.enabled = true;

		animator = GetComponent<Animator>();
		
		// Relies on itemList lining up index by index with collectedItems. A chest whose slot is
		// already true starts in State_Done, so it cannot be opened again.
		if (FPStage.currentStage.collectedItems.Length > 0) {
			for (int i = 0; i < FPStage.currentStage.collectedItems.Length; i++) {
				if (FPStage.currentStage.itemList[i].gameObject == gameObject) {
					if (FPStage.currentStage.collectedItems[i] == true) {
						Action_SetAnimation();
						state = new FPObjectState(State_Done);
					}
				}
			}
		}
		
		base.Start();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;
		
		gameObject.SetActive(false);
	}

    void Update() {
        if (state != null)
            state();

		// Only one kind is paid out at a time: petals first, then cores, then crystals, every 3, 4
		// and 2 units of FPStage.deltaTime. itemAddTimer keeps its remainder across kinds, so the
		// RANDOM mix of 2 petals, 1 core and 10 crystals comes out in that order.
		if (petals > 0) {
			itemAddTimer += FPStage.deltaTime;

			if (itemAddTimer >= 3.0f) {
				itemAddTimer -= 3.0f;
				petals -= 1;
				// The direction is 22.5 to 157.5 degrees added to the chest's z rotation, so an
				// upright chest throws within 67.5 degrees of straight up; 0.017453292 converts
				// degrees to radians. At 90 degrees a petal spawns 6 above the chest with velocity
				// (0, 6).
				float angle = UnityEngine.Random.Range(22.5f, 157.5f);
				ItemPetal petalItem = (ItemPetal)FPStage.CreateStageObject(ItemPetal.classID, position.x + (Mathf.Cos((transform.eulerAngles.z + angle) * 0.017453292f) * 6), position.y + (Mathf.Sin((transform.eulerAngles.z + angle) * 0.017453292f) * 6));
				petalItem.state = petalItem.State_Released;
				petalItem.velocity.x = Mathf.Cos((transform.eulerAngles.z + angle) * 0.017453292f) * 2.0f;
				petalItem.velocity.y = Mathf.Sin((transform.eulerAngles.z + angle) * 0.017453292f) * 6.0f;
			}
		} else if (cores > 0) {
			itemAddTimer += FPStage.deltaTime;
			
			if (itemAddTimer >= 4.0f) {
				itemAddTimer -= 4.0f;
				cores -= 1;
				float angle = UnityEngine.Random.Range(22.5f, 157.5f);
				ItemCore coreItem = (ItemCore)FPStage.CreateStageObject(ItemCore.classID, position.x + (Mathf.Cos((transform.eulerAngles.z + angle) * 0.017453292f) * 6), position.y + (Mathf.Sin((transform.eulerAngles.z + angle) * 0.017453292f) * 6));
				coreItem.state = coreItem.State_Released;
				coreItem.velocity.x = Mathf.Cos((transform.eulerAngles.z + angle) * 0.017453292f) * 3.0f;
				coreItem.velocity.y = Mathf.Sin((transform.eulerAngles.z + angle) * 0.017453292f) * 10.0f;
			}
		} else if (crystals > 0) {
			itemAddTimer += FPStage.deltaTime;
			
			if (itemAddTimer >= 2.0f) {
				itemAddTimer -= 2.0f;
				crystals -= 1;
				float angle = UnityEngine.Random.Range(22.5f, 157.5f);
				ItemCrystal crystalItem = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, position.x + (Mathf.Cos((transform.eulerAngles.z + angle) * 0.017453292f) * 6), position.y + (Mathf.Sin((transform.eulerAngles.z + angle) * 0.017453292f) * 6));
				crystalItem.state = crystalItem.State_Released;
				crystalItem.velocity.x = Mathf.Cos((transform.eulerAngles.z + angle) * 0.017453292f) * 3.0f;
				crystalItem.velocity.y = Mathf.Sin((transform.eulerAngles.z + angle) * 0.017453292f) * 12.0f;
			}
		}
    }
	
	/// <summary>
	/// Result 1 puts the player on the ground with a flat angle, 2 and 3 stop horizontal motion,
	/// and 4 cancels only upward velocity.
	/// </summary>
	void InteractWithObjects() {
		FPBaseObject obj = null;
		while (FPStage.ForEach(FPPlayer.classID, ref obj)) {
			FPPlayer playerClass = (FPPlayer)obj;
			
			// Solid platform
			if (boxCollider == null) {
				switch (FPCollision.SolidAABB(this, hbSolid, obj, playerClass.hbTouch)) {
					case 1:
						playerClass.onGround = true;
						playerClass.groundAngle = 0;
						playerClass.mustRotate = true;
						playerClass.velocity.y = 0;
						break;
					case 2:
					case 3:
						playerClass.groundVel = 0;
						playerClass.velocity.x = 0;
						break;
					case 4:
						if (playerClass.velocity.y > 0)
							playerClass.velocity.y = 0;
						break;
				}
			}
		}
	}

    void BoxHit(FPPlayer playerClassRef) {
        // Every chest grants to the player who opened it (a gold gem included).
        targetPlayer = playerClassRef;
        // Powerups and audio logs lock the player into the item-get state and replace the item
        // field with a fresh copy owned by the chest. A targetOffset.y of 80 makes that copy rise
        // above the chest first.
        if (contents == FPItemChestContent.POWERUP || contents == FPItemChestContent.AUDIO_LOG) {
			playerClassRef.genericTimer = 0;
			playerClassRef.state = playerClassRef.State_ItemGet;
			if (item != null) {
                item = (FPChildSprite)Instantiate(item);
                item.parentObject = this;
                if (itemSprite != null)
                    item.GetComponent<SpriteRenderer>().sprite = itemSprite;
            }
			
			targetOffset.y = 80;
		}
        Action_SetAnimation();
        state = State_Open;
		FPAudio.PlaySfx(sfxOpen);
	}

    void State_Idle() {
		FPBaseObject obj = null;
		
		while (FPStage.ForEach(FPPlayer.classID, ref obj)) {
			FPPlayer playerClass = (FPPlayer)obj;
			if (FPCollision.CheckOOBB(this, hbTouch, obj, playerClass.hbTouch)) {
				if (playerClass.state != playerClass.State_KO) {
					playerClass.buttonPromptAction = "Open";
					playerClass.buttonPromptLocation = transform.position + new Vector3(0, 100, 0);
					playerClass.buttonPromptTimer = 0;
					// Opening needs up held, the player grounded and ground speed under 4 either
					// way; any player who overlaps and is not knocked out only gets the prompt
					// refreshed.
					if (playerClass.input.up && playerClass.onGround && Mathf.Abs(playerClass.groundVel) < 4) {
						BoxHit(playerClass);
					}
				}
			}
		}
		
		InteractWithObjects();
    }

    void State_Open() {
		if (boxCollider != null)
			boxCollider.enabled = false;

		timer += FPStage.deltaTime;
		if (contents == FPItemChestContent.POWERUP || contents == FPItemChestContent.AUDIO_LOG) {
			// Each call eases the item 10 percent of the remaining distance toward targetOffset,
			// so from 0 toward 80 it goes 8, 15.2, 21.7 and so on.
			item.xOffset = (item.xOffset * 9 + targetOffset.x) * 0.1f;
			item.yOffset = (item.yOffset * 9 + targetOffset.y) * 0.1f;
			
			sparkleTimer += FPStage.deltaTime;
			if (sparkleTimer > 12) {
				sparkleTimer = 0;
				Sparkle sparkle = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, item.transform.position.x + UnityEngine.Random.Range(-16f, 16f), item.transform.position.y + UnityEngine.Random.Range(-16f, 16f));
				sparkle.spriteRenderer.sprite = null;
				sparkle.animator.Play("SparkleSmall");
			}
			
			// From 30 the target follows the player at 16 right and 64 up, at 45 the label is
			// created once, and past 80 the reward is granted. Clearing labelMessage lets later
			// calls fall through to the tracking branch again.
			if (timer > 80) {
				switch (contents) {
					// AUDIO_LOG has no case here; it is only recorded as collected.
					case FPItemChestContent.POWERUP:
						targetPlayer.collectedPowerups[(int)powerupType] = true;
						break;
				}

				if (FPStage.currentStage.collectedItems.Length > 0) {
					for (int i = 0; i < FPStage.currentStage.collectedItems.Length; i++) {
						if (FPStage.currentStage.itemList[i].gameObject == gameObject) {
							FPStage.currentStage.collectedItems[i] = true;
							permanent = true;
						}
					}
				}
				timer = 0;
				state = State_Done;
			} else if (timer >= 45 && labelMessage != "") {
				label = (ItemLabel)Instantiate(label);
				label.itemName = labelMessage;
				labelMessage = "";
			} else if (timer >= 30) {
				targetOffset.x = targetPlayer.position.x - position.x + 16;
				targetOffset.y = targetPlayer.position.y - position.y + 64;
			}
		} else {
			// Other contents wait 30 units, then fill the counters that Update drains; a gold gem
			// is added at once.
			if (timer > 30) {
				switch (contents) {
					case FPItemChestContent.CRYSTALS:
						crystals = 50;
						break;
					case FPItemChestContent.PETALS:
						petals = 10;
						break;
					case FPItemChestContent.CORES:
						cores = 5;
						break;
					case FPItemChestContent.GOLD_GEM:
						targetPlayer.goldGems += 1;
						break;
					case FPItemChestContent.RANDOM:
						// The integer Range excludes its maximum, so this picks one of cases 0 to
						// 3.
						switch (UnityEngine.Random.Range(0, 4)) {
							case 0:
								crystals = 50;
								break;
							case 1:
								petals = 10;
								break;
							case 2:
								cores = 5;
								break;
							case 3:
								crystals = 10;
								petals = 2;
								cores = 1;
								break;
						}
						break;
				}

				timer = 0;
				state = State_Done;
				FPAudio.PlaySfx(FPAudio.SFX_ITEMGET);
			}
		}
    }
	
    void State_Done() {
		// timer is zero on entry from State_Open; after 20 units the floating item's child sprite
		// is cleared.
		if (timer < 20) {
			timer += FPStage.deltaTime;
		} else if (item != null && item.childSprite != null && item.childSprite.sprite != null) {
			item.childSprite.sprite = null;
		}
		
		// Once the opened chest leaves range while always active, its animator stops and it
		// switches to XY range activation.
		if (activationMode == FPActivationMode.ALWAYS_ACTIVE) {
			if (FPStage.IsStageObjectInRange(this) == false) {
				animator.enabled = false;
				activationMode = FPActivationMode.XY_RANGE;
			}
		}
    }

    /// <summary>
    /// Restarts the opening clip from its start; Start also uses this to show collected chests as
    /// open. Other chest types play nothing.
    /// </summary>
    void Action_SetAnimation() {
		switch (chestType) {
			case FPItemChestTypes.CHEST_COMMON:
				animator.Play("Common_Open", -1, 0);
				break;
			case FPItemChestTypes.CHEST_FANCY:
				animator.Play("Fancy_Open", -1, 0);
				break;
			case FPItemChestTypes.CHEST_OLD:
				animator.Play("Old_Open", -1, 0);
				break;
		}
    }

	void Action_PlaySound(AudioClip sfx) {
		FPAudio.PlaySfx(sfx);
	}
}
