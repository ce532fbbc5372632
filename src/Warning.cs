/*
 * Keeps a flashing warning box on screen for an off-screen parent object. Start and ObjectCreated
 * record a start point and collapse the back sprite, and Update's first call scales it to
 * warningBoxSize. Each later update either tracks the parent, hiding the box while the parent is
 * visible and otherwise clamping it to the chosen screen edges, or clamps a fixed start point
 * against the camera. The warning is destroyed when it loses its parent or when a non-negative
 * duration runs out.
 */
using UnityEngine;

public class Warning : FPBaseObject
{
	// Public variables
	[Header("Warning Settings")]
	public SpriteRenderer backSprite;
	/// <summary>
	/// Full width and height of the box; the clamps keep the box centre half of this away from each
	/// edge.
	/// </summary>
	public Vector2 warningBoxSize;
	public Sprite warningBoxIcon;
	/// <summary>
	/// When set, the box follows parentObject plus parentOffset and is placed relative to the
	/// camera rather than the stage.
	/// </summary>
	public bool snapToParent;
	/// <summary>
	/// Added to the parent's position before any visibility test or clamp.
	/// </summary>
	public Vector2 parentOffset;
	
	/// <summary>
	/// Each flag enables the clamp against that screen edge; edges left false are not limited.
	/// </summary>
	[Header("Screen Boundaries")]
	public bool top;
	public bool left;
	public bool right;
	public bool bottom;
	
	// Hidden variables
	public static int classID;
	/// <summary>
	/// Point the box is clamped from; it is refreshed from the parent every update when snapping.
	/// </summary>
	[HideInInspector] private Vector2 start;
	/// <summary>
	/// False until the first Update has enlarged the back sprite from the zero scale set in
	/// ObjectCreated.
	/// </summary>
	private bool spawnChild;
	[HideInInspector] public FPBaseObject parentObject;
	/// <summary>
	/// Hides the base class member of the same name; Start fills it from this object's own
	/// SpriteRenderer.
	/// </summary>
	[HideInInspector] public new SpriteRenderer spriteRenderer;
	/// <summary>
	/// Phase angle in degrees that drives the red pulse of the back sprite.
	/// </summary>
	private float colorFlashTimer;
	/// <summary>
	/// A value of -1 or below means no time limit; any larger value counts down and destroys the
	/// warning below zero.
	/// </summary>
	public float duration = -1;
	
	/*
	============
	OnDrawGizmos
	============
	*/
	private void OnDrawGizmos() {
		// Outlines the box size in the editor around the transform position.
		Gizmos.color = new Color(1, 1, 1, 1);
	
		Vector3 vecPos;
		vecPos.z = 0;

		Vector3 vecScale;
		vecScale.z = 1;
		vecScale.x = warningBoxSize.x;
		vecScale.y = warningBoxSize.y;

		vecPos.y = transform.position.y;
		vecPos.x = transform.position.x;

		Gizmos.DrawWireCube(vecPos, vecScale);
	}

	/*
	============
	Start
	============
	*/
	private void Start() {
		start.x = transform.position.x;
		start.y = transform.position.y;

		spriteRenderer = GetComponent<SpriteRenderer>();
		
		// Base script start
		base.Start();
		
		// Set class ID + Register object type
		classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name, 16); 		
		objectID = classID;
	}

	/*
	============
	ObjectCreated
	============
	*/
	public override void ObjectCreated() {
		// Each time the object is created, start is reset to the stage position, which the
		// non-snapping clamps use as the resting point.
		start = position;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
		spawnChild = false;
		// The back sprite starts at zero scale and is only sized on the first Update, so a fresh
		// warning is never drawn at its previous size.
		backSprite.transform.localScale = new Vector3(0, 0, 1);
	}

	/*
	============
	Update
	============
	*/
	private void Update() {
		if (spawnChild == false) {
			backSprite.transform.localScale = new Vector3(warningBoxSize.x, warningBoxSize.y, 1);
			spawnChild = true;
		}

		// With no parent there is nothing to point at, so the warning removes itself.
		if (parentObject == null) {
			FPStage.DestroyStageObject(this);
		} else if (parentObject.transform.position.x < -50) {
			parentObject = null;
		} else {
			float sLeft = (float)FPCamera.stageCamera.left;
			float sRight = (float)FPCamera.stageCamera.right;
			float sTop = (float)FPCamera.stageCamera.top;
			float sBottom = (float)FPCamera.stageCamera.bottom;

			if (snapToParent == true) {
				start.x = parentObject.position.x + parentOffset.x;
				start.y = parentObject.position.y + parentOffset.y;

				// If the parent's point lies within the camera view widened by half the box on
				// each side, the parent is considered visible and both sprites are hidden.
				if (start.x > sLeft - warningBoxSize.x * 0.5f && start.x < sRight + warningBoxSize.x * 0.5f && start.y > sBottom - warningBoxSize.y * 0.5f && start.y < sTop + warningBoxSize.y * 0.5f) {
					spriteRenderer.enabled = false;
					backSprite.enabled = false;
				} else {
					spriteRenderer.enabled = true;
					backSprite.enabled = true;

					// Subtracting the camera's left and top and dividing by zoom converts the
					// point into camera-relative units. For example, with left 1000 and zoom 2, a
					// parent at x 1600 maps to 300.
					start.x -= FPCamera.stageCamera.left;
					start.x /= FPCamera.stageCamera.zoom;
					start.y -= FPCamera.stageCamera.top;
					start.y /= FPCamera.stageCamera.zoom;

					position.x = start.x;
					position.y = start.y;

					// In these camera-relative units the top edge is at 0 and the bottom at
					// -ySize, so the top clamp caps y at minus half the box height and the bottom
					// clamp raises it to at least -ySize plus half the height.
					if (top == true && bottom == true) {
						position.y = Mathf.Max(Mathf.Min(start.y, 0.0f - warningBoxSize.y * 0.5f), -FPCamera.stageCamera.ySize + warningBoxSize.y * 0.5f);
					} else if (top == true) {
						position.y = Mathf.Min(start.y, 0.0f - warningBoxSize.y * 0.5f);
					} else if (bottom == true) {
						position.y = Mathf.Max(start.y, -FPCamera.stageCamera.ySize + warningBoxSize.y * 0.5f);
					}

					// Horizontally the valid range is half the box width to xSize minus half the
					// width. With xSize 400 and a 64-wide box, x is kept between 32 and 368.
					if (right == true && left == true) {
						position.x = Mathf.Max(Mathf.Min(start.x, FPCamera.stageCamera.xSize - warningBoxSize.x * 0.5f), 0.0f + warningBoxSize.x * 0.5f);
					} else if (right == true) {
						position.x = Mathf.Min(start.x, FPCamera.stageCamera.xSize - warningBoxSize.x * 0.5f);
					} else if (left == true) {
						position.x = Mathf.Max(start.x, 0.0f + warningBoxSize.x * 0.5f);
					}
				}
			} else {
				// Without snapping the clamps use stage coordinates straight from the camera
				// edges. If both flags on an axis are set, the later clamp wins.
				if (top == true) {
					position.y = Mathf.Min(start.y, sTop - warningBoxSize.y * 0.5f);
				}

				if (bottom == true) {
					position.y = Mathf.Max(start.y, sBottom + warningBoxSize.y * 0.5f);
				}

				if (right == true) {
					position.x = Mathf.Min(start.x, sRight - warningBoxSize.x * 0.5f);
				}

				if (left == true) {
					position.x = Mathf.Max(start.x, sLeft + warningBoxSize.x * 0.5f);
				}
			}

			// The phase advances 20 degrees per time unit and wraps at 360, so one pulse lasts 18
			// units.
			colorFlashTimer += FPStage.deltaTime * 20;
			if (colorFlashTimer >= 360)
				colorFlashTimer -= 360;
			
			// The red channel follows cos(phase)*0.5+0.5 at half alpha: phase 0 gives full red and
			// phase 180 gives none.
			Color newColor = new Color(Mathf.Cos(Mathf.Deg2Rad * colorFlashTimer) * 0.5f + 0.5f, 0, 0, 0.5f);
			backSprite.color = newColor;
		}

		// A duration of exactly 0 still counts down and is destroyed on the update where it drops
		// below zero.
		if (duration > -1) {
			duration -= FPStage.deltaTime; 

			if (duration < 0) {
				FPStage.DestroyStageObject(this);
				return;
			}
		}
	}
}
