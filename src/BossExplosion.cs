/*
 * A plain MonoBehaviour, not a stage object. It grows its sprite's height while genericTimer runs
 * up to duration and wobbles the width. Over the next 20 units it shrinks the width to zero, then
 * destroys itself.
 */
using UnityEngine;

public class BossExplosion : MonoBehaviour {

	float scale;
	float genericTimer;

	[Header("Explosion Settings")]
	public float duration = 0;

	SpriteRenderer spriteRenderer;

	float fade = 1;

	void Start() {
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	void Update () {
		transform.localScale = new Vector3(fade * (2 + (Mathf.Sin(genericTimer * 2) * 0.2F)), scale, transform.localScale.z);
		spriteRenderer.color = new Color(1, 1, 1, 1);

		genericTimer += FPStage.deltaTime;

		if (genericTimer > duration) {
			fade = Mathf.Max(fade - (0.05F * FPStage.deltaTime), 0);
			if (genericTimer > duration + 20) {
				Destroy(this.gameObject);
			}
		}
		else {
			// The growth rate starts at 0.1 and reaches 0.5 once genericTimer passes 10.
			scale += ((0.1F + Mathf.Min(genericTimer * 0.04F, 0.4F)) * FPStage.deltaTime);
		}
	}
}
