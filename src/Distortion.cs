/*
 * Each unpaused frame, moves or rotates this object's mesh from one offset that grows by 2 per
 * unit of FPStage.deltaTime and wraps at 640. PLANE slides the object along x relative to
 * targetCamera's left edge. SPHERE and CYLINDER spin it about different axes. Start must run
 * before Update, because it caches the renderer and the starting x.
 */
using UnityEngine;

public class Distortion : MonoBehaviour {

	// ------------------------------------------------------------------------------------

	// Attributes
	public FPDistortionType distortionType;
	public FPCamera targetCamera;

	// Components
	private MeshRenderer meshRenderer;

	// Local Variables
	private float startX;
	private float offset;

	// ------------------------------------------------------------------------------------

	void Start () {

		// Components
		this.meshRenderer = this.GetComponent<MeshRenderer>();

		// Local Variables
		this.startX = this.transform.position.x;

	}

	// ------------------------------------------------------------------------------------

	// Update is called once per frame
	void Update () {

		// Check Latency
		if (FPStage.state != FPStageState.STATE_PAUSED) {

			// Switch mode
			switch (this.distortionType) {

				// Plane
				case FPDistortionType.PLANE:
					// X is the camera's left edge plus the x from Start, minus the offset, so the
					// plane drifts left as the offset grows; with startX 50 and offset 100 it sits
					// at left − 50.
					this.transform.position = new Vector3(
						this.targetCamera.left + this.startX - this.offset,
						this.transform.position.y,
						this.transform.position.z);
					break;

				// Sphere
				case FPDistortionType.SPHERE:
					// 0.5625 degrees per unit of offset gives 640 × 0.5625 = 360, so the wrap at
					// 640 makes one full turn with no visible jump.
					this.transform.localRotation = Quaternion.Euler(
						new Vector3(this.offset * 0.5625f, -90f, 90f));
					break;

				// Cylinder
				case FPDistortionType.CYLINDER:
					this.transform.localRotation = Quaternion.Euler(
						new Vector3(0f, this.offset * 0.5625f, 0f));
					break;

			}

			// Hardcoded renderer sorting order
			this.meshRenderer.sortingOrder = 12;

			// Offset
			this.offset += 2f * FPStage.deltaTime;
			// Keeps the offset in [0, 640) while carrying the remainder: 639 + 2 = 641 becomes 1,
			// not 0.
			if (this.offset >= 640f) {
				this.offset -= 640f;
			}

		}
	}

	// ------------------------------------------------------------------------------------

}
