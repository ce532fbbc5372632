using UnityEngine;

/// <summary>
/// Base of every stage object. The game moves objects through position, angle and scale (game units
/// are world units), and UpdateTransform copies them to the transform; LateUpdate does it each frame
/// for every class that does not declare its own LateUpdate.
/// </summary>
public class FPBaseObject : MonoBehaviour {

	public static int classID;

	[Header("Object Settings")]
	public FPDirection direction;
	public float angle;
	public Vector3 scale = new Vector3(1f, 1f, 1f);
	// With useRotation the transform turns by angle; with useScaling it takes scale whenever scale
	// changes (a scale.x of -1 mirrors the sprite), so classes that mirror their transform
	// themselves keep it while scale stays put.
	public bool useRotation;
	public bool useScaling = true;
	// Otherwise the transform is placed on whole units.
	public bool allowFloatPositions;

	// NEVER_ACTIVE objects wait for ObjectSpawner; XY_RANGE objects run while they are within
	// activationRange of the camera's view.
	public FPActivationMode activationMode = FPActivationMode.XY_RANGE;
	public Vector2 activationRange = new Vector2(640f, 360f);

	// A layer mask: terrain colliders on GameObject layer n are solid when bit n is set. Objects
	// start on plane A (see PlaneLayerIDs).
	public int collisionLayer = (int)PlaneLayerIDs.FG_PLANE_A;
	public bool terrainCollision = true;

	[HideInInspector]
	public Vector2 position;
	[HideInInspector]
	public Vector2 velocity;
	[HideInInspector]
	public int objectID;

	Vector3 lastScale = new Vector3(float.NaN, 0f, 0f);

	/// <summary>
	/// Subclasses call this before they register, so position starts where the object was placed.
	/// </summary>
	public void Start() {
		position.x = transform.position.x;
		position.y = transform.position.y;
	}

	/// <summary>
	/// FPStage.CreateStageObject calls this each time the object is taken from its pool.
	/// </summary>
	public virtual void ObjectCreated() {
	}

	protected void LateUpdate() {
		UpdateTransform();
	}

	/// <summary>
	/// Copies position (rounded unless allowFloatPositions), angle (if useRotation) and a changed
	/// scale (if useScaling) to the transform; z is kept.
	/// </summary>
	public void UpdateTransform() {
		Vector3 p = transform.position;
		if (allowFloatPositions) {
			p.x = position.x;
			p.y = position.y;
		} else {
			p.x = Mathf.Floor(position.x + 0.5f);
			p.y = Mathf.Floor(position.y + 0.5f);
		}
		transform.position = p;
		if (useRotation)
			transform.rotation = Quaternion.Euler(0f, 0f, angle);
		if (useScaling && !scale.Equals(lastScale)) {
			transform.localScale = scale;
			lastScale = scale;
		}
	}
}
