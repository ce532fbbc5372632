using UnityEngine;

/// <summary>
/// A sprite that follows parentObject every frame, such as the ice block on a frozen enemy, a
/// chain link or a body segment. It sits xOffset/yOffset world units from the parent's position
/// and zOffset in depth from the parent's transform, turned by its own angle (plus the parent's
/// angle, with the offsets turned too, when the parent uses rotation), and mirrored with the
/// parent's transform. Once detachFromParent is set it stops following and flies on with
/// velocity, falling like debris, and is destroyed after a while.
/// </summary>
public class FPChildSprite : MonoBehaviour {

	[Header("Child Sprite Settings")]
	public FPBaseObject parentObject;
	public float xOffset;
	public float yOffset;
	public float zOffset;
	public float angle;

	[HideInInspector]
	public Vector2 velocity;
	[HideInInspector]
	public bool detachFromParent;
	[HideInInspector]
	public SpriteRenderer childSprite;

	private float detachedTime;

	void Awake () {
		childSprite = GetComponent<SpriteRenderer>();
	}

	// Runs after every Update, so the sprite sits where its parent ended the frame.
	void LateUpdate () {
		if (detachFromParent) {
			// Falls with the debris gravity of 0.7 and is removed after 180 units of time.
			velocity.y -= 0.7f * FPStage.deltaTime;
			transform.position = new Vector3(transform.position.x + velocity.x * FPStage.deltaTime, transform.position.y + velocity.y * FPStage.deltaTime, transform.position.z);
			transform.rotation = Quaternion.Euler(0, 0, angle);
			detachedTime += FPStage.deltaTime;
			if (detachedTime > 180) {
				Destroy(gameObject);
			}
		}
		else if (parentObject != null) {
			Vector2 offset = new Vector2(xOffset, yOffset);
			float totalAngle = angle;
			if (parentObject.useRotation && parentObject.angle != 0) {
				offset = Quaternion.Euler(0, 0, parentObject.angle) * offset;
				totalAngle += parentObject.angle;
			}
			transform.position = new Vector3(parentObject.position.x + offset.x, parentObject.position.y + offset.y, parentObject.transform.position.z + zOffset);
			transform.rotation = Quaternion.Euler(0, 0, totalAngle);

			// A sprite placed under the parent in the hierarchy is already mirrored with it.
			if (transform.parent != parentObject.transform) {
				Vector3 childScale = transform.localScale;
				childScale.x = Mathf.Abs(childScale.x) * Mathf.Sign(parentObject.transform.localScale.x);
				transform.localScale = childScale;
			}
		}
	}
}
