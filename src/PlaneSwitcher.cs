/*
 * A box trigger that sets each overlapping player's collisionLayer. The value depends on which
 * quadrant around the box's centre the player is in.
 */
using UnityEngine;

public class PlaneSwitcher : FPBaseObject {
	public static int classID = -1;

	[Header("Plane Switcher Settings")]
	public float xsize = 32;
	public float ysize = 32;
	public PlaneLayerIDs topLeftPlane;
	public PlaneLayerIDs topRightPlane;
	public PlaneLayerIDs bottomLeftPlane;
	public PlaneLayerIDs bottomRightPlane;

	private FPHitBox hbTouch;

	private void OnDrawGizmos() {
		//Hitbox
		Gizmos.color = new Color(0.75F, 0, 0, 0.5F);
		// Draws the trigger area in the editor as a translucent red box of xsize by ysize.
		Gizmos.DrawCube(transform.position, new Vector3(xsize, ysize, 1));
	}
	new void Start() {

		// Builds a hitbox centred on the object; for example, 32 by 32 spans ±16 on each axis.
		hbTouch.left = xsize * -0.5F;
		hbTouch.right = xsize * 0.5F;
		hbTouch.top = ysize * 0.5F;
		hbTouch.bottom = ysize * -0.5F;
		hbTouch.enabled = true;

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 0);
		this.objectID = classID;
	}


	void Update () {

		FPBaseObject gb = null;
		while (FPStage.ForEach(FPPlayer.classID, ref gb)) {
			FPPlayer thisPlayer = (FPPlayer)gb;

			if (FPCollision.CheckAABB(this, hbTouch, gb, thisPlayer.hbTouch)) {
				// The quadrant comes from the player's position relative to this object's centre.
				// A player exactly on a centre line counts as bottom or right.
				if (gb.position.y > this.position.y) {
					if (gb.position.x < this.position.x) {
						gb.collisionLayer = (int)topLeftPlane;
					}
					else {
						gb.collisionLayer = (int)topRightPlane;
					}
				}
				else {
					if (gb.position.x < this.position.x) {
						gb.collisionLayer = (int)bottomLeftPlane;
					}
					else {
						gb.collisionLayer = (int)bottomRightPlane;
					}
				}
			}
		}
	}
}
