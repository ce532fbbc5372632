/*
 * Shows a "ready" sprite until Go is called, then swaps to a "go" sprite, slides it right, and
 * destroys it. The timer stays at 0 until Go nudges it above zero, which is what lets Update start
 * counting.
 */
using UnityEngine;

public class Ready : MonoBehaviour
{
	// Hidden variables
	private SpriteRenderer spriteRenderer;
	/// <summary>
	/// Zero means the countdown has not started; any positive value means Go has been called.
	/// </summary>
	private float timer;

	public Sprite spriteReady;
	public Sprite spriteGo;

	/*
	============
	Start
	============
	*/
	private void Start() {
		spriteRenderer = GetComponent<SpriteRenderer> ();

		spriteRenderer.sprite = spriteReady;

		timer = 0;
	}
	
	/*
	============
	Go
	============
	*/
	public void Go() {
		spriteRenderer.sprite = spriteGo;
		// Go adds one deltaTime so timer becomes positive; without this Update never advances it.
		timer += FPStage.deltaTime;
	}
	
	/*
	============
	Update
	============
	*/
	private void Update()
	{
		if (timer > 0)
		{
			timer += FPStage.deltaTime;
		}
		// After 30 units the sprite moves 24 units right each frame unless the stage is paused; it
		// is destroyed after 50.
		if (timer > 30 && FPStage.state != FPStageState.STATE_PAUSED)
		{	
			transform.position = new Vector3(transform.position.x + 24, transform.position.y, transform.position.z);
		}

		if (timer > 50)
		{
			Destroy(gameObject);
		}
	}
}
