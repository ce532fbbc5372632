/*
 * Spins a scrambler ride from FPStage.platformTimer and carries players standing on its capsules.
 * Each Update records the capsule world positions and then sets the rotations of the arms, their
 * subArms and capsules. Every player whose ground collider is a capsule's collider is then moved
 * by that capsule's displacement. subArms and capsules are indexed i*3+j, three per arm, so both
 * arrays need three entries for each arm.
 */
using UnityEngine;

public class ZLScrambler : FPBaseObject
{

	static public new int classID;

	[Header("Scrambler Settings")]
	public GameObject[] arms;
	public GameObject[] subArms;
	public GameObject[] capsules;
	Collider2D[] colliderPlatform;

	// Use this for initialization
	void Start ()
	{
		// Colliders are cached by capsule index so the rider check lines up with the capsules
		// array.
		colliderPlatform = new Collider2D[capsules.Length];
		for(int i = 0; i < capsules.Length; i++)
		{
			colliderPlatform[i] = capsules[i].GetComponent<Collider2D>();
		}

		base.Start ();

		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);

		this.objectID = classID;
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3[] capsulePos = new Vector3[capsules.Length];

		for(int i = 0; i < capsules.Length; i++)
		{
			capsulePos[i] = capsules[i].transform.position;
		}

		for(int i = 0; i < arms.Length; i++)
		{
			if(direction == FPDirection.FACING_LEFT)
			{
				// Arms are spaced 120 degrees apart, and direction flips the sign of every
				// rotation.
				arms[i].transform.localRotation = Quaternion.Euler (0, 0, FPStage.platformTimer + i * 120);

				for(int j = 0; j < 3; j++) {

					subArms[i*3+j].transform.localRotation = Quaternion.Euler (0, 0, -FPStage.platformTimer*2 - j * 120);

					capsules[i*3+j].transform.localRotation = Quaternion.Euler (0, 0, FPStage.platformTimer + j*120 - i*120);
				}
			}
			else
			{
				arms[i].transform.localRotation = Quaternion.Euler (0, 0, -FPStage.platformTimer - i * 120);

				for(int j = 0; j < 3; j++) {

					subArms[i*3+j].transform.localRotation = Quaternion.Euler (0, 0, FPStage.platformTimer*2 + j * 120);

					capsules[i*3+j].transform.localRotation = Quaternion.Euler (0, 0, -FPStage.platformTimer - j*120 + i*120);
				}
			}

		}

		for(int i = 0; i < capsules.Length; i++)
		{
			// capsulePos becomes the old position minus the new one, so subtracting it moves the
			// rider with the capsule. Example: a capsule going from (0,0) to (2,-1) stores (-2,1),
			// and the player shifts by (2,-1).
			capsulePos[i].x -= capsules[i].transform.position.x;
			capsulePos[i].y -= capsules[i].transform.position.y;

			FPBaseObject playerObj = null;
	
			while (FPStage.ForEach(FPPlayer.classID, ref playerObj))
			{
				FPPlayer playerObject = (FPPlayer)playerObj;
				if(playerObject.colliderGround == colliderPlatform[i])
				{
					playerObject.position.x -= capsulePos[i].x;
					playerObject.position.y -= capsulePos[i].y;
				}
			}
		}
	}
}
