/*
 * Runs a timed sniping hazard inside a rectangle around this object. While the camera's target
 * player is inside, a shot cycle begins each time shootTimer climbs back to 0. The TVs play their
 * on animation, crosshair 0 eases toward the player, and crosshairs 1 and 2 spin and pulse. After
 * 80 time units a projectile is fired from near the player toward crosshair 0, with a warning box
 * attached. Outside the crosshair window, crosshair 0 is parked and the cycle timers reset.
 */
using System;
using UnityEngine;


public class ZLSniperZone : MonoBehaviour {

	[Header("Hotspot Settings")]
	public Vector2 range;
	public Animator[] tv;
	public GameObject[] crosshair;
	public RuntimeAnimatorController projectileAnimator;
	public Vector2 projectileSpawnOffset;
	public String projectileFaction;

	public AudioClip sfxBaseballExplode;

	private FPPlayer targetPlayer;
	[HideInInspector]
	public float edgeLeft, edgeRight, edgeTop, edgeBottom;

	private bool playerInRange;
	/// <summary>
	/// Negative while waiting; -240 after each cycle starts and counted back up toward 0.
	/// </summary>
	private float shootTimer;
	private float crosshairColor;
	private bool hasBaseball;
	/// <summary>
	/// A cycle is live while this is above 0 and below 130.
	/// </summary>
	private float crosshairTimer;
	private SpriteRenderer[] crosshairRenderer;
	private bool playing;

	void OnDrawGizmos ()
	{
		Gizmos.color = new Color (0f, 0f, 0f, 0.5f);
		Gizmos.DrawCube (transform.position, new Vector3 (48, 48, 1));
		Gizmos.color = new Color (1f, 0.3f, 0.3f, 0.5f);
		Gizmos.DrawWireCube (transform.position, new Vector3 (range.x * 2, range.y * 2, 1));
	}

	// Use this for initialization
	void Start () {
		edgeLeft = transform.position.x - range.x;
		edgeRight = transform.position.x + range.x;
		edgeBottom = transform.position.y - range.y;
		edgeTop = transform.position.y + range.y;

		crosshairRenderer = new SpriteRenderer[crosshair.Length];

		for(int i = 0; i < crosshairRenderer.Length; i++)
		{
			crosshairRenderer[i] = crosshair[i].GetComponent<SpriteRenderer>();
		}
	}

	void LateUpdate() {
		// Nothing runs unless the stage is in its running state.
		if (FPStage.state == FPStageState.STATE_RUNNING) {
			if (FPCamera.stageCamera.targetPlayer != null && FPCamera.stageCamera.targetPlayer.position.x > edgeLeft && FPCamera.stageCamera.targetPlayer.position.x < edgeRight && FPCamera.stageCamera.targetPlayer.position.y > edgeBottom && FPCamera.stageCamera.targetPlayer.position.y < edgeTop) {
				// targetPlayer is latched on entry and kept after leaving, so a cycle already
				// under way keeps tracking that player.
				if (!playerInRange) {
					playerInRange = true;
					targetPlayer = FPCamera.stageCamera.targetPlayer;
				}

				if(shootTimer >= 0)
				{
					// The next cycle can start 240 time units later; shootTimer keeps climbing
					// even while the player is out of range.
					shootTimer = -240;
					hasBaseball = true;
					crosshairTimer = 1;

					if(tv.Length > 0)
					{

						for(int i = 0; i < tv.Length; i++)
						{
							tv[i].Play("ZL_TV_on");
							playing = true;
						}
					}
				}

			
				
			} else if (playerInRange) {
				playerInRange = false;
			}

			if(shootTimer < 0)
				shootTimer += FPStage.deltaTime;

			for(int i = 0; i < tv.Length; i++)
			{
				if(playing)
				{
					// A TV is only checked when its current state's tag hash is nonzero; once that
					// state's normalizedTime reaches 1, ZL_TV_off is played.
					if(tv[i].GetCurrentAnimatorStateInfo(0).tagHash != 0)
					{
						if(tv[i].GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
						{
							tv[i].Play("ZL_TV_off");
						}
					}
				}
			}

			if(targetPlayer != null && crosshairTimer > 0 && crosshairTimer < 130)
			{
				crosshairTimer += FPStage.deltaTime;
				float baseballTravelTime = 5 * FPStage.frameScale;

				if(hasBaseball)
				{
					// Each frame covers 1/n of the gap, with n = 5*frameScale. Example: with n 5,
					// crosshair x 100 and player x 0, the crosshair moves to 80.
					crosshair[0].transform.position = (crosshair[0].transform.position * (baseballTravelTime-1) + targetPlayer.transform.position) / baseballTravelTime;
				}
				crosshairColor += FPStage.deltaTime;
				crosshair[1].transform.localRotation = Quaternion.Euler(0, 0, crosshairColor * 6);
				crosshair[2].transform.localRotation = Quaternion.Euler(0, 0, crosshairColor * 6);

				// displayColor swings between 0 and 1 at 35 degrees per time unit. Green and blue
				// follow it while red stays 1, so the crosshair pulses between white and red.
				float displayColor = Mathf.Sin((float)crosshairColor * 35 * 0.017453292f) * 0.5f + 0.5f;

				crosshairRenderer[0].color = new Color(1, displayColor, displayColor);
				crosshairRenderer[1].color = new Color(1, displayColor, displayColor);

				// Clearing hasBaseball keeps this to one shot per cycle.
				if(crosshairTimer > 80 && hasBaseball)
				{
					hasBaseball = false;

					float projectileVelocity = 30;
					Vector3 spawnPos = new Vector3(targetPlayer.position.x + projectileSpawnOffset.x, targetPlayer.position.y + projectileSpawnOffset.y, 0);
					ProjectileBasic proj = (ProjectileBasic)FPStage.CreateStageObject(ProjectileBasic.classID, spawnPos.x, spawnPos.y);

					proj.animatorController = projectileAnimator;
					proj.animator = proj.GetComponent<Animator>();
					proj.animator.runtimeAnimatorController = proj.animatorController;
					proj.direction = FPDirection.FACING_LEFT;
					// Velocity points at crosshair 0, and explodeTimer is distance/30, so the shot
					// bursts about where the crosshair was. A distance of 300 gives 10.
					proj.angle = Mathf.Atan2(crosshair[0].transform.position.y - spawnPos.y, crosshair[0].transform.position.x - spawnPos.x);
					proj.velocity.x = (Mathf.Cos(proj.angle) * projectileVelocity);
					proj.velocity.y = (Mathf.Sin(proj.angle) * projectileVelocity);
					proj.explodeType = FPExplodeType.BIGEXPLOSION;
					proj.explodeTimer = Vector3.Distance (crosshair[0].transform.position, spawnPos) / projectileVelocity;
					proj.sfxExplode = sfxBaseballExplode;
					proj.parentObject = null;
					proj.faction = projectileFaction;

					// The 64 by 64 warning, bordered on all four sides, follows the projectile for
					// 50 time units.
					Warning warn = (Warning)FPStage.CreateStageObject (Warning.classID, spawnPos.x, spawnPos.y);
					warn.parentObject = proj;
					warn.warningBoxSize.x = 64;
					warn.warningBoxSize.y = 64;
					warn.top = true;
					warn.left = true;
					warn.right = true;
					warn.bottom = true;
					warn.duration = 50;
					warn.snapToParent = true;
					warn.parentOffset.x = 0;
					warn.parentOffset.y = 0;
				} 


			}
			else
			{
				// Uses crosshair 0 to 2 and the first two renderers, so crosshair needs at least
				// three entries.
				crosshair[0].transform.position = new Vector3(0, 100, 0);
				crosshairRenderer[0].color = new Color(1, 1, 1);
				crosshairColor = 0;
				crosshairTimer = 0;
			}
		}
	}
}
