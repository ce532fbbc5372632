/*
 * Spins its transform about Z by rotationSpeed degrees per frame unless the stage is paused,
 * wrapping into 0 to 360, and can counter-rotate the first child so its world rotation stays zero.
 */
using UnityEngine;

public class RotatingSprite : MonoBehaviour {

    public float rotationSpeed;
    public float angleOffset;
    public bool disableChildRotation;

    private float angle;
    private Transform child;

    private void Start() {

        angle = angleOffset;
        if (transform.childCount > 0) {
            child = transform.GetChild(0);
        }

    }

    private void Update() {

        if (FPStage.state != FPStageState.STATE_PAUSED) {

            // The step is per frame, not multiplied by FPStage.deltaTime.
            angle += rotationSpeed;
            if (angle >= 360f) {
                angle -= 360f;
            }
            else if (angle < 0f) {
                angle += 360f;
            }

            transform.rotation = Quaternion.Euler(0f, 0f, angle);

            if (disableChildRotation && child != null) {
                child.localRotation = Quaternion.Euler(0f, 0f, -angle);
            }

        }

    }

}
