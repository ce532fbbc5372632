/*
 * Makes a background star twinkle. Start seeds a phase from the star's position, moves the star up
 * to 4 units from where it was placed, and picks a random brightness. Update advances the phase
 * unless the stage is paused, and tints and fades the sprite by the phase's cosine. Each time the
 * phase wraps, the star jumps to a new random spot near its placed position.
 */
using UnityEngine;

public class BGStar : MonoBehaviour
{
    private float step = 0;
    private SpriteRenderer spriteRenderer;
    private Vector3 start;
    private float baseAlpha = 0;

    // Start is called before the first frame update
    void Start()
    {
        step = (transform.position.x + Mathf.Cos(transform.position.y) * 360) % 360.0f;
        spriteRenderer = GetComponent<SpriteRenderer>();
        start = transform.position;
        Vector3 temp = transform.position;
        temp.x += Mathf.Cos(step) * 4.0f;
        temp.y += Mathf.Sin(step) * 4.0f;
        transform.position = temp;
        baseAlpha = Random.Range(0.5f, 1.0f);
    }

    // Update is called once per frame
    void Update()
    {
        if (FPStage.state != FPStageState.STATE_PAUSED)
        {
            step += 4.0f * FPStage.deltaTime;
            // Subtracting 360 at 180 keeps the phase between -180 and 180 degrees. At 4 per time
            // unit, one twinkle cycle takes 90 units.
            if (step >= 180.0f)
            {
                step -= 360.0f;

                float newAngle = Random.Range(0.0f, 360.0f);
                Vector3 temp = start;
                temp.x += Mathf.Cos(newAngle) * 4.0f;
                temp.y += Mathf.Sin(newAngle) * 4.0f;
                transform.position = temp;
                baseAlpha = Random.Range(0.5f, 1.0f);
            }
            float cosine = Mathf.Cos(0.017453292f * step);
            spriteRenderer.color = new Color(cosine * 1.0f, 0.65f + cosine * 0.35f, 0.75f + cosine *  0.25f, (0.5f + cosine * 1.0f) * baseAlpha);
        }
    }
}
