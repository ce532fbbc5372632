/*
 * Turns raw axis and button input into one-shot menu flags held in the static menuInput, which
 * other menu code reads. Start must run before the first Update, because it allocates the four
 * auto-repeat counters that UpdateMenuInput indexes. It also records this instance as currentMenu
 * and resets the frame timing values.
 */
using UnityEngine;

public class FPMenu : MonoBehaviour {
	public static FPMenu currentMenu;
	public static FPMenuInput menuInput;

	public static float deltaTime = 1f;
	public static float frameTime = 0.0166666675f;


	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f/255f, 0f/255f, 0f/255f);
		Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
	}

	void Start () {
		currentMenu = this;
		deltaTime = 1.0f;
		frameTime = 1f/60f;

		// Holds one auto-repeat counter per direction: 0 is left, 1 is right, 2 is up and 3 is
		// down.
		menuInput.autoTimer = new float[4];
		Application.targetFrameRate = FPSaveManager.targetFPS;
	}

	public static void UpdateMenuInput()
	{
		//Button Inputs
		float horizontal = Input.GetAxisRaw("Horizontal");
		if (horizontal < -0.5f)
		{
			// A direction fires only on frames where its counter is 0, and the counter wraps at
			// 16. Holding left therefore fires on frame 1, stays false on frames 2 to 16, and
			// fires again on frame 17. Releasing the direction resets the counter, so the next
			// press fires at once.
			if (menuInput.autoTimer[0] == 0)
			{
				menuInput.left = true;
			}
			else
			{
				menuInput.left = false;
			}
			menuInput.autoTimer[0]++;
			if (menuInput.autoTimer[0] >= 16)
			{
				menuInput.autoTimer[0] = 0;
			}
		}
		else
		{
			menuInput.left = false;
			menuInput.autoTimer[0] = 0;
		}
		if (horizontal > 0.5f)
		{
			if (menuInput.autoTimer[1] == 0)
			{
				menuInput.right = true;
			}
			else
			{
				menuInput.right = false;
			}
			menuInput.autoTimer[1]++;
			if (menuInput.autoTimer[1] >= 16)
			{
				menuInput.autoTimer[1] = 0;
			}
		}
		else
		{
			menuInput.right = false;
			menuInput.autoTimer[1] = 0;
		}
		float vertical = Input.GetAxisRaw("Vertical");
		if (vertical > 0.5f)
		{
			if (menuInput.autoTimer[2] == 0)
			{
				menuInput.up = true;
			}
			else
			{
				menuInput.up = false;
			}
			menuInput.autoTimer[2]++;
			if (menuInput.autoTimer[2] >= 16)
			{
				menuInput.autoTimer[2] = 0;
			}
		}
		else
		{
			menuInput.up = false;
			menuInput.autoTimer[2] = 0;
		}
		if (vertical < -0.5f)
		{
			if (menuInput.autoTimer[3] == 0)
			{
				menuInput.down = true;
			}
			else
			{
				menuInput.down = false;
			}
			menuInput.autoTimer[3]++;
			if (menuInput.autoTimer[3] >= 16)
			{
				menuInput.autoTimer[3] = 0;
			}
		}
		else
		{
			menuInput.down = false;
			menuInput.autoTimer[3] = 0;
		}
		// GetButtonDown is true only on the frame the button goes down, so confirm and cancel
		// never repeat while held.
		menuInput.confirm = (Input.GetButtonDown("Confirm") || Input.GetButtonDown("Jump"));
		menuInput.cancel = (Input.GetButtonDown("Cancel") || Input.GetButtonDown("Attack 1"));
	}

	void Update () 
	{
		UpdateMenuInput();
	}
}
