/*
 * Shows boss alert text that plays its animation once, slides off to the right, and removes
 * itself. Start registers the type, ObjectCreated resets the timer and restarts the clip, and
 * Update drives the exit from accumulated stage time.
 */
using UnityEngine;

public class BossAlertText : FPBaseObject {
	// Hidden variables
	public static int classID;
	[HideInInspector] private float genericTimer;
	private Animator animator;
	
	/*
	============
	Start
	============
	*/
	private void Start() {
		animator = GetComponent<Animator>();

		genericTimer = 0;
		
		// Base script start
		base.Start();
		
		// Set class ID + Register object type
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 1);  
		objectID = classID;
	}
	
	/*
	============
	ObjectCreated
	============
	*/
	public override void ObjectCreated() {
		genericTimer = 0;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		animator.Play("BossAlertText", -1, 0);
	}

	/*
	============
	Update
	============
	*/
	private void Update() {
		genericTimer += FPStage.deltaTime;

		// The window is earlier than the bar's: the text slides 50 units per frame from 85 units
		// and is destroyed after 100.
		if (genericTimer > 100)
		{
			FPStage.DestroyStageObject(this);
		}
		else if (genericTimer > 85)
		{
			position.x += 50;
		}
	}
}
