/*
 * A rotating circular platform that spins its child sprites and drags grounded players standing on
 * its circle collider along its surface.
 */
using UnityEngine;

public class ZLCircleConveyor : FPBaseObject
{
	// STATIC METHODS AND MEMBERS ==================================

	public static int classID;

	// EDITOR VARIABLES ============================================

	[Header("Conveyor Settings")]
	public GameObject childSprites;

	public float rotationSpeed;

	// PRIVATE VARIABLES ===========================================

	private CircleCollider2D colliderPlatform;	// A reference to the Circle Collider 2D attached to this object.

	private float childAngle = 0;

	// MONOBEHAVIOUR METHODS =======================================

	private void Start()
	{
		colliderPlatform = GetComponent<CircleCollider2D>();

	    base.Start();

		// Set object ID
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		objectID = classID;

		gameObject.SetActive(false);
	}

	private void Update()
	{
		// childAngle grows by rotationSpeed degrees per frame unit and is applied as the sprites'
		// local z rotation.
		childAngle += rotationSpeed * FPStage.deltaTime;
		childSprites.transform.localRotation = Quaternion.Euler(0, 0, childAngle);

		FPBaseObject target = null;

		while(FPStage.ForEach(FPPlayer.classID, ref target))
		{
			FPPlayer playerTarget = (FPPlayer)target;

			// Players on this collider are moved on each Update along their ground angle by
			// rotationSpeed × radius × -0.01. For example, radius 100 and speed 2 move them 2
			// units opposite the groundAngle direction.
			if (playerTarget.colliderGround == colliderPlatform && playerTarget.onGround)
			{
				playerTarget.position.x += Mathf.Cos(0.017453292f * playerTarget.groundAngle) * rotationSpeed * colliderPlatform.radius * -0.01f;
				playerTarget.position.y += Mathf.Sin(0.017453292f * playerTarget.groundAngle) * rotationSpeed * colliderPlatform.radius * -0.01f;
			}
		}
	}
}
