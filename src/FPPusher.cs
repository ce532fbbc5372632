/*
 * Moves overlapping players along pushVelocity. It pushes from the start when its activation
 * hitbox is disabled, otherwise only after a player has touched that zone. Start registers the
 * type with FPStage and keeps the returned ID. Update walks every player through FPStage.ForEach,
 * tests AABB overlap between the pusher's touch box and the player's, and shifts the player's
 * position directly. OnDrawGizmos draws both hitboxes in the editor.
 */
using UnityEngine;

public class FPPusher : FPBaseObject {

	/// <summary>
	/// Shared by all pushers; each Start overwrites it with the ID FPStage returns for this type
	/// name.
	/// </summary>
	public static int classID;

	[Header("Pusher Settings")]
	public FPHitBox hbTouch;
	public FPHitBox hbActivationZone;
	public Vector2 pushVelocity;
	/// <summary>
	/// Set to true once a player overlaps the activation zone. Nothing in this class sets it back
	/// to false.
	/// </summary>
	bool enabled;
	
	
	void Start () {
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
	}
	
	void OnDrawGizmos() {
		
		Vector3 p1;
		Vector3 p2;
		
		p1.z = 0;
		p2.z = 0;
		
		// The touch box is drawn as a translucent grey cube plus a white outline. The activation
		// zone is drawn as a green outline only.
		if (hbTouch.visible) {
			Gizmos.color = new Color (0.75f,0.75f,0.75f,0.5f);
			Gizmos.DrawCube(transform.position, new Vector3(hbTouch.right-hbTouch.left, hbTouch.top-hbTouch.bottom, 1));
			Gizmos.color = new Color (1,1,1,1);
			p1.x = transform.position.x + hbTouch.left; p2.x = transform.position.x + hbTouch.right;
			p1.y = transform.position.y + hbTouch.top; p2.y = transform.position.y + hbTouch.top;
			Gizmos.DrawLine (p1, p2);
			p1.x = transform.position.x + hbTouch.left; p2.x = transform.position.x + hbTouch.right;
			p1.y = transform.position.y + hbTouch.bottom; p2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (p1, p2);
			p1.x = transform.position.x + hbTouch.left; p2.x = transform.position.x + hbTouch.left;
			p1.y = transform.position.y + hbTouch.top; p2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (p1, p2);
			p1.x = transform.position.x + hbTouch.right; p2.x = transform.position.x + hbTouch.right;
			p1.y = transform.position.y + hbTouch.top; p2.y = transform.position.y + hbTouch.bottom;
			Gizmos.DrawLine (p1, p2);
		}
		
		if (hbActivationZone.visible) {
			Gizmos.color = new Color (0,0.75f,0,0.5f);
			p1.x = transform.position.x + hbActivationZone.left; p2.x = transform.position.x + hbActivationZone.right;
			p1.y = transform.position.y + hbActivationZone.top; p2.y = transform.position.y + hbActivationZone.top;
			Gizmos.DrawLine (p1, p2);
			p1.x = transform.position.x + hbActivationZone.left; p2.x = transform.position.x + hbActivationZone.right;
			p1.y = transform.position.y + hbActivationZone.bottom; p2.y = transform.position.y + hbActivationZone.bottom;
			Gizmos.DrawLine (p1, p2);
			p1.x = transform.position.x + hbActivationZone.left; p2.x = transform.position.x + hbActivationZone.left;
			p1.y = transform.position.y + hbActivationZone.top; p2.y = transform.position.y + hbActivationZone.bottom;
			Gizmos.DrawLine (p1, p2);
			p1.x = transform.position.x + hbActivationZone.right; p2.x = transform.position.x + hbActivationZone.right;
			p1.y = transform.position.y + hbActivationZone.top; p2.y = transform.position.y + hbActivationZone.bottom;
			Gizmos.DrawLine (p1, p2);
		}
	}
	
	void Update() {
		
		FPBaseObject c;
		
		// Pushing runs when already armed or when the zone hitbox is disabled, so a pusher without
		// an active zone pushes immediately.
		if (enabled || !hbActivationZone.enabled) {
			c = null;
			while (FPStage.ForEach(FPPlayer.classID, ref c)) {
				FPPlayer p = (FPPlayer)c;
				if (FPCollision.CheckAABB(this, hbTouch, c, p.hbTouch)) {
					
					if (pushVelocity.x > 0) {
						// The player moves by pushVelocity.x times deltaTime, but never past the
						// box's right edge plus halfWidth and never backward. Example: right edge
						// at x 10, halfWidth 8, player at 15, step 5 gives max(15, min(20, 18)) =
						// 18.
						p.position.x = Mathf.Max(p.position.x, Mathf.Min(p.position.x + pushVelocity.x*FPStage.deltaTime, position.x+hbTouch.right+p.halfWidth));
					} else if (pushVelocity.x < 0) {
						p.position.x = Mathf.Min(p.position.x, Mathf.Max(p.position.x + pushVelocity.x*FPStage.deltaTime, position.x+hbTouch.left-p.halfWidth));
					}
					
					// Same clamping on y, carrying the player toward the box's top or bottom edge
					// plus halfHeight.
					if (pushVelocity.y > 0) {
						p.position.y = Mathf.Max(p.position.y, Mathf.Min(p.position.y + pushVelocity.y*FPStage.deltaTime, position.y+hbTouch.top+p.halfHeight));
					} else if (pushVelocity.y < 0) {
						p.position.y = Mathf.Min(p.position.y, Mathf.Max(p.position.y + pushVelocity.y*FPStage.deltaTime, position.y+hbTouch.bottom-p.halfHeight));
					}
				}
			}
		} else {
			c = null;
			while (FPStage.ForEach(FPPlayer.classID, ref c)) {
				FPPlayer p = (FPPlayer)c;
				// Any player overlapping the zone arms the pusher. Pushing starts on the following
				// Update, because this branch moves nobody.
				if (FPCollision.CheckAABB(this, hbActivationZone, c, p.hbTouch)) {
					enabled = true;
				}
			}
		}
	}
}
