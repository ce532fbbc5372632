/*
 * Eases the stage's parallax layers toward a chosen scroll speed while the camera's target player
 * is past this object's x position on the configured side. Each LateUpdate repeats the side test.
 * While it holds, every layer's x and y move speed takes one step toward scrollSpeed scaled by
 * that layer's own factors. When the test fails, the speeds are left wherever they ended up.
 */
using UnityEngine;

public class BGScrollTrigger : MonoBehaviour {

	[Header("Hotspot Settings")]
	public Vector2 scrollSpeed;
	public float transitionSpeed;
	public bool enterFromRight;

	private bool activated;
	private float genericTimer;

	void OnDrawGizmos ()
	{
		Gizmos.color = new Color (0f, 0f, 0f, 0.5f);
		Gizmos.DrawCube (transform.position, new Vector3 (48, 48, 1));
	}

	// Use this for initialization
	void Start () {
	
	}
	
	void LateUpdate() {
		// With enterFromRight false the player must be right of this object, and with it true the
		// player must be left of it. If there is no target player, the trigger is inactive.
		if (FPCamera.stageCamera.targetPlayer != null && ( 
			(FPCamera.stageCamera.targetPlayer.position.x > transform.position.x && !enterFromRight) ||
			(FPCamera.stageCamera.targetPlayer.position.x < transform.position.x && enterFromRight))) {

				activated = true;
			
		} else {
			activated = false;
		}

		if (activated) {
			// The loop starts at index 1, so layer 0's speeds are never changed here.
			for (int i = 1; i < FPCamera.stageCamera.parallaxLayers.Length; i++) {
				
				float layerXMove = FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed;
				float layerYMove = FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed;
				float xMoveFactor = FPCamera.stageCamera.parallaxLayers[i].xFactor;
				float yMoveFactor = FPCamera.stageCamera.parallaxLayers[i].yFactor;
 

				// Each frame moves by transitionSpeed times the layer factor, with no deltaTime
				// scaling, and Min/Max clamp so it lands exactly on the target. Example:
				// scrollSpeed.x 4, xFactor 0.5, transitionSpeed 0.1, current 1.95 gives target 2,
				// and 1.95 + 0.05 = 2.
				if (layerXMove < scrollSpeed.x * xMoveFactor) {
					FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed = Mathf.Min(layerXMove + transitionSpeed *  xMoveFactor, scrollSpeed.x  * xMoveFactor);
				} else if (layerXMove > scrollSpeed.x  * xMoveFactor) {
					FPCamera.stageCamera.parallaxLayers[i].xMoveSpeed = Mathf.Max(layerXMove - transitionSpeed *  xMoveFactor, scrollSpeed.x * xMoveFactor);
				}

				if (FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed < scrollSpeed.y * yMoveFactor) {
					FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed = Mathf.Min(layerYMove + transitionSpeed * yMoveFactor, scrollSpeed.y * yMoveFactor);
				} else if (layerYMove > scrollSpeed.y * yMoveFactor) {
					FPCamera.stageCamera.parallaxLayers[i].yMoveSpeed = Mathf.Max(layerYMove - transitionSpeed * yMoveFactor, scrollSpeed.y * yMoveFactor);
				}
			}
		}


	}
}
