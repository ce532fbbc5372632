/*
 * Moves a background laser each running frame by its velocity, lets accel bend its vertical speed,
 * and destroys it after 120 units of stage time.
 */
using UnityEngine;
public class ASBackgroundLaser : MonoBehaviour
{
    [HideInInspector]
    public Vector2 velocity;
    [HideInInspector]
    public float accel;
    private float decay;
    void Start()
    {

    }
    void Update()
    {
        if (FPStage.state == FPStageState.STATE_RUNNING)
            State_Default();
    }
    void State_Default()
    {
        transform.position = new Vector3(transform.position.x + (velocity.x * FPStage.deltaTime), transform.position.y + (velocity.y * FPStage.deltaTime), transform.position.z);
        velocity.y += accel * FPStage.deltaTime;
        // The clamp keeps vertical speed between -5 and 5.
        velocity.y = Mathf.Min(Mathf.Max(-5.0f, velocity.y), 5.0f);
        decay += FPStage.deltaTime;
        if (decay > 120)
            Destroy(gameObject);
    }
}
