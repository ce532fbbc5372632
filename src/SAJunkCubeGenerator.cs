/*
 * Spawns a junk cube at its own position every frequency time units, and does nothing while the
 * stage is paused.
 */
using UnityEngine;

public class SAJunkCubeGenerator : MonoBehaviour 
{
	[Header("Generator Settings")]
	public float frequency;

	float spawnTimer;

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
		Gizmos.DrawCube(transform.position, new Vector3(16.0f * 6.0f, 16.0f * 6.0f, 1.0f));
	}

	// Update is called once per frame
	void Update() 
	{
		if (FPStage.state == FPStageState.STATE_PAUSED)
			return;

		spawnTimer += FPStage.deltaTime;
		if (spawnTimer >= frequency)
		{
			// Resetting to zero drops any overshoot, so spawns can drift a little later than exact
			// multiples of frequency.
			spawnTimer = 0.0f;
			FPStage.CreateStageObject(SAJunkCube.classID, transform.position.x, transform.position.y);
		}
	}
}
