/*
 * Moves a background object up and down while the stage runs; its x and z stay fixed.
 */
using UnityEngine;

public class ZLBackgroundTower : MonoBehaviour 
{
	private float startY;
	private float step;

	//Initialization
	void Start ()
	{
		startY = transform.localPosition.y;
	}
	
	//Main Loop
	void Update ()
	{
		if(FPStage.state == FPStageState.STATE_RUNNING)
		{
			step += FPStage.deltaTime * 2.0F;

			if(step > 300.0F)
			{
				step -= 600.0F;
			}

			float offset = (0.01745329251F * step);
			float newX = transform.localPosition.x;
			// The angle runs from -300 to 300 degrees. Near 0, sin(x)/x is close to 1, giving
			// about startY+60.6; at 300 it gives about startY-153.
			float newY = startY + (Mathf.Cos(Mathf.Sin(offset) / offset) * -480.0F) + 320.0F;
			float newZ = transform.localPosition.z;
			transform.localPosition = new Vector3(newX, newY, newZ);
		}
	}
}
