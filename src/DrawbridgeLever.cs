using System;
using UnityEngine;

public class DrawbridgeLever : FPBaseObject
{
	public static int classID;

	[Header("Bar Settings")]
	public FPHitBox barDimensions;
	private FPHitBox barEdgeLeft;
	private FPHitBox barEdgeRight;
	public bool allowSliding; // if on, is quite buggy
	public AudioClip sfxBar;
	[HideInInspector] public float startY;
	private float accel=0.0f;
	
	// Object Methods
	// --------------
	void Start() // Called when the object is created.
	{
		// The edge boxes are 20 wide at each end of the bar and 16 tall around the bar's y, used
		// only when sliding is allowed.
		barEdgeLeft.bottom = -8.0f;
		barEdgeLeft.top = 8.0f;
		barEdgeLeft.right = barDimensions.left+20.0f;
		barEdgeLeft.left = barDimensions.left;
		barEdgeLeft.enabled = true;

		barEdgeRight.bottom = -8.0f;
		barEdgeRight.top = 8.0f;
		barEdgeRight.right = barDimensions.right;
		barEdgeRight.left = barDimensions.right-20.0f;
		barEdgeRight.enabled = true;
		

		barDimensions.enabled = true;

		// startY is the rest height; the drawbridge compares against it to detect a press, so it
		// must be set before any player hangs.
		startY=transform.position.y;

		base.Start();
		classID = FPStage.RegisterObjectType(this.gameObject,GetType().Name);
		objectID = classID;
	}

	void OnDrawGizmos() // Called to draw Gizmos in the Unity editor.
	{
		// FPHitBox Gizmo
		Gizmos.color = new Color(0.0f, 0.0f, 0.75f, 0.5f);
		Gizmos.DrawCube   (new Vector3((barDimensions.right+barDimensions.left)*0.5f+transform.position.x, (barDimensions.top+barDimensions.bottom)*0.5f+transform.position.y, transform.position.z), new Vector3(barDimensions.right-barDimensions.left, barDimensions.top-barDimensions.bottom, 1.0f));
	}

	void Update() // Called once per frame.
	{
		FPBaseObject o;
		o = null;
		while(FPStage.ForEach(FPPlayer.classID, ref o)) // For each player...
		{
			FPPlayer p;
			p = (FPPlayer)o;

			// If player is in other character collision box
			if (FPCollision.CheckAABB(this, this.barDimensions, o, p.hbTouch)) // If the player is in the object's range...
			{
					if (p.state != new FPObjectState(p.State_Hurt) && p.state != new FPObjectState(p.State_KO) && p.barTimer <= 0.0f) // If the player isn't hurt or knocked out...
					{
						float y;
						// Milla's position is compared 12 higher-down offset so her grab height
						// matches the other characters.
						if (p.characterID == FPCharacterID.MILLA)
							y = p.position.y-12.0f;
						else
							y = p.position.y;

						// Grabbing only happens while falling and once the player is at least 32
						// below the bar, then they are snapped to exactly 32 below.
						if (p.velocity.y < 0.0f && y <= (position.y-32.0f))
						{
							p.position.y = position.y-32.0f; // Just to make sure player is hanging in the right spot

							// Without sliding, both hang-edge flags are set and the player is
							// centered on the bar, so they cannot shimmy sideways.
							if (!allowSliding)
							{
								p.hangingLeftEdge = true;
								p.hangingRightEdge = true;

								p.position.x = position.x;
							}
							else
							{
								p.hangingLeftEdge = false;
								p.hangingRightEdge = false;
							}
							
							p.gimmickOffset.x = p.position.x - this.position.x; // X-Offset
							p.gimmickOffset.y = p.position.y - this.position.y; // Y-Offset

							p.targetGimmick = this;
							p.state = new FPObjectState(p.State_Hanging);
							p.SetPlayerAnimation("Hanging", 0, 0);
							
							p.onGround = false;
							p.jumpAbilityFlag=false;
							p.boostCount = 0;

							FPAudio.PlaySfx(sfxBar);
							p.Action_StopSound();
						}

						// Do bar weight here to have "jitter" effect while hanging			
						if (p.state == new FPObjectState(p.State_Hanging))
						{
							BarWeight();
							p.position.y = position.y+8-32.0f;
						}
					}
					else if (p.state == new FPObjectState(p.State_Hanging))
					{
						// Outside the bar's horizontal range the hang state is re-applied and its
						// timer restarted.
						if (p.position.x > this.position.x+barDimensions.right || p.position.x < this.position.x+barDimensions.left)
						{
							p.state = new FPObjectState(p.State_Hanging);
							p.genericTimer=0.0f; // readjust the hang animation so it wont jitter
						}
					}
			}

			// Sliding stuff below

			// Make sure player doesn't jump "into" the bar, simulating an actual obstacle
			if (allowSliding)
			{
				if (FPCollision.CheckAABB(this, this.barEdgeRight, o, p.hbTouch))
				{
					p=(FPPlayer)o;

					if (p.state == new FPObjectState(p.State_Hanging))
					{
						if (p.position.x > this.position.x+barEdgeRight.left)
						{
							p.position.x = this.position.x+barEdgeRight.left;
							p.velocity.x = 0.0f;

							p.hangingRightEdge=true;
						}
					}
				}
				else if (FPCollision.CheckAABB(this, this.barEdgeLeft, o, p.hbTouch))
				{
					p=(FPPlayer)o;

					if (p.state == new FPObjectState(p.State_Hanging))
					{
						if (p.position.x < this.position.x+barEdgeLeft.right)
						{
							p.position.x = this.position.x+barEdgeLeft.right;
							p.velocity.x = 0.0f;

							p.hangingLeftEdge=true;
						}
					}
				}
			}
		}

		// When no one weighs it down the bar springs back to startY with growing speed; BarWeight
		// resets accel so the return starts slowly each time.
		if (position.y<startY)
			{
				accel+=(FPStage.deltaTime*0.2f);
				position.y = Mathf.Min(position.y+accel,startY);
			}

	}
	void BarWeight() // Pushes the bar down under the player's weight
		{
			accel = 0.0f;

			// The bar sinks 2 per unit of deltaTime and never goes more than 40 below startY.
			position.y = Mathf.Max(position.y-(2.0f*FPStage.deltaTime), startY-40.0f);
		}
	}
