using UnityEngine;

public class ZLSpotlight : MonoBehaviour {

	public float offset;
	
	// Update is called once per frame
	void Update () {
		// Sways plus or minus 30 degrees; offset shifts the phase, in degrees.
		transform.rotation = Quaternion.Euler (0, 0, Mathf.Sin ((FPStage.platformTimer + offset) * 0.017453292f) * 30);
	}
}
