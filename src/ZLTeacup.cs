/*
 * Moves a teacup platform along a repeating route and carries players standing on it. Update steps
 * through three phases. It first jumps to a point 160 across and 80 above the start, on the side
 * opposite floorOffset.x's sign. It then slides diagonally down to start + floorOffset and slides
 * horizontally past endingPoint.x before repeating. Each frame's displacement is passed on to
 * riders.
 */
using UnityEngine;

public class ZLTeacup : FPBaseObject
{
	static public new int classID;

	[Header("Teacup Settings")]
	public Vector2 startOffset;
	public Vector2 floorOffset;
	public Vector2 endingPoint;

	private Vector2 start;
	private int phase;
	Collider2D colliderPlatform;

	/// <summary>
	/// Draws 160 by 64 boxes, raised 32, at the floor point and the ending point relative to the
	/// current position.
	/// </summary>
	void OnDrawGizmosSelected () {

		Gizmos.color = new Color (1, 1, 1, 1);

		Vector3 boxSize;
		Vector3 boxCenter;
		boxCenter.z = 0;
		boxSize.z = 1;

		boxSize.x = 160;
		boxSize.y = 64;
		boxCenter.y = transform.position.y + 32 + floorOffset.y;
		boxCenter.x = transform.position.x + floorOffset.x;
		Gizmos.DrawWireCube (boxCenter, boxSize);

		boxCenter.y = transform.position.y + 32 + endingPoint.y;
		boxCenter.x = transform.position.x + endingPoint.x;
		Gizmos.DrawWireCube (boxCenter, boxSize);
	}
	void Start ()
	{
		start.x = transform.position.x;
		start.y = transform.position.y;


		// A nonzero startOffset.x starts at the offset position in phase 1, so the first lap skips
		// phase 0's reset.
		if(startOffset.x != 0)
		{
			transform.position += new Vector3(startOffset.x, startOffset.y, 0);
			phase = 1;
		}

		colliderPlatform = GetComponent<Collider2D> ();
		base.Start ();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);

		this.objectID = classID;

		gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector2 oldPos = position;

		switch(phase)
		{
			case 0:
				if(floorOffset.x < 0) {
					position = start + new Vector2(160,80);
				} else {
					position = start + new Vector2(-160,80);
				}
				// Resetting oldPos keeps the jump back to the top from being applied to riders.
				oldPos = position;
				phase++;
				break;
			case 1:
				if(floorOffset.x < 0) {
					// The cup moves 3 across and 1.5 down per time unit, then snaps exactly to
					// start + floorOffset once it reaches floor height.
					position += new Vector2(-3 * FPStage.deltaTime, -1.5f * FPStage.deltaTime);
				} else {
					position += new Vector2(3 * FPStage.deltaTime, -1.5f * FPStage.deltaTime);
				}
				if(position.y <= start.y + floorOffset.y)
				{
					position = start + floorOffset;
					phase++;
				}
				break;
			case 2:
				if(floorOffset.x < 0) {
					position += new Vector2(-3 * FPStage.deltaTime, 0);
					if(position.x <= start.x + endingPoint.x)
					{
						phase = 0;
					}
				} else {
					position += new Vector2(3 * FPStage.deltaTime, 0);
					if(position.x >= start.x + endingPoint.x)
					{
						phase = 0;
					}
				}
				break;
		}

		// oldPos becomes the old position minus the new one, so subtracting it moves riders along
		// with the cup.
		oldPos.x -= position.x;
		oldPos.y -= position.y;

		FPBaseObject playerObj = null;

		while (FPStage.ForEach (FPPlayer.classID, ref playerObj)) {

			FPPlayer playerObject = (FPPlayer)playerObj;

			if (playerObject.colliderGround == colliderPlatform) {
				playerObject.position.x -= oldPos.x;
				playerObject.position.y -= oldPos.y;
				// The platform velocity given to riders is half this frame's movement. Example:
				// moving (3,0) gives (1.5,0).
				playerObject.currentPlatformVelocity = oldPos * -0.5f;
			}
		}
	}
}
