/*
 * Shows a boss alert bar that plays its animation once, slides off to the right, and removes
 * itself. Start registers the type with the stage, ObjectCreated resets the timer and restarts the
 * clip, and Update drives the exit from accumulated stage time.
 */
using UnityEngine;

public class BossAlertBar : FPBaseObject {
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
		animator.Play("BossAlertBar", -1, 0);
	}
	
	/*
	============
	Update
	============
	*/
	private void Update() {
		genericTimer += FPStage.deltaTime;

		// From 100 to 113 time units the bar moves right 50 units every frame, a fixed step that
		// deltaTime does not scale; after 113 it is destroyed.
		if (genericTimer > 113)
		{
			FPStage.DestroyStageObject(this);
		}
		else if (genericTimer > 100)
		{
			position.x += 50;
		}
	}
}
