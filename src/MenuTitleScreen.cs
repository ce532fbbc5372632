/*
 * Runs the title screen: it shows the pause button's icon beside the start text, scatters sparkles
 * around a fixed point, and waits for confirm or cancel. After input it plays the start sound and
 * flashes the highlight for 60 time units, then spawns nextMenu, starts menu music and destroys
 * itself. Sparkles spawn every frame regardless of state or pause, but menu input is polled only
 * when the stage is not paused.
 */
using UnityEngine;
public class MenuTitleScreen : MonoBehaviour
{
    public FPObjectState state;
    [Header("Prefabs")]
    public MenuText pfText;
    public GameObject pfStartText;
    public FPHudDigit pfButton;
    public float buttonXOffset;
    public GameObject highlight;
    [Header("Audio")]
    public AudioClip sfxStart;
    public AudioClip bgmMenu;
    [Header("Next Menu")]
    public GameObject nextMenu;
    private FPHudDigit[] pfButtonIcons;
    private MenuText[] pfButtonIconLabel;
    private KeyMapping[] keyMapping;
    private float genericTimer;
    private float sparkleTimerA;
    private float sparkleTimerB;
    private int totalButtons;
    void Start()
    {
        // Single-entry arrays hold one button icon and its label, both placed at the start text
        // shifted by buttonXOffset and 2 units up.
        pfButtonIcons = new FPHudDigit[1];
        pfButtonIconLabel = new MenuText[1];
        pfButtonIcons[0] = Instantiate(pfButton);
        pfButtonIcons[0].transform.parent = transform;
        pfButtonIcons[0].transform.position = new Vector3(pfStartText.transform.position.x + buttonXOffset, pfStartText.transform.position.y + 2, 0);
        pfButtonIconLabel[0] = Instantiate(pfText);
        pfButtonIconLabel[0].transform.parent = transform;
        pfButtonIconLabel[0].transform.position = new Vector3(pfStartText.transform.position.x + buttonXOffset, pfStartText.transform.position.y + 2, 0);
        // The icon shows whatever input is bound as the primary pause button.
        FPStage.ButtonGraphic(pfButtonIcons[0], pfButtonIconLabel[0], pfButtonIconLabel[0].GetComponent<TextMesh>(), Controls.buttons.pause.primaryInput.ToString());
        state = State_Main;
    }
    void Update()
    {
        sparkleTimerA += FPStage.deltaTime;
        sparkleTimerB += FPStage.deltaTime;
        // Resetting to a random 0–10 instead of 0 makes the interval about 20–30 units for A and
        // 30–40 for B.
        if (sparkleTimerA > 30)
        {
            sparkleTimerA = Random.Range(0f, 10f);
            // Sparkle A spreads ±240 on x around the point 320 right of and 136 below this object.
            Sparkle spa = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x + 320 + Random.Range(-240f, 240f), transform.position.y - 136 + Random.Range(-30f, 30f));
            spa.spriteRenderer.sprite = null;
            spa.animator.Play("SparkleSmall");
        }
        if (sparkleTimerB > 40)
        {
            sparkleTimerB = Random.Range(0f, 10f);
            Sparkle spb = (Sparkle)FPStage.CreateStageObject(Sparkle.classID, transform.position.x + 320 + Random.Range(-50f, 50f), transform.position.y - 136 + Random.Range(-80f, 30f));
            spb.spriteRenderer.sprite = null;
            spb.animator.Play("SparkleSmall");
        }
        if (FPStage.state != FPStageState.STATE_PAUSED)
            FPStage.UpdateMenuInput();
        //run object state
        if (FPStage.objectsRegistered)
            if (state != null)
                state();
    }
    void State_Main()
    {
        if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
        {
            FPAudio.PlaySfx(sfxStart);
            state = State_Go;
            genericTimer = 0;
        }
    }
    void State_Go()
    {
        genericTimer += FPStage.deltaTime;
        if (genericTimer > 60)
        {
            Instantiate(nextMenu);
            FPAudio.PlayMusic(bgmMenu);
            Destroy(gameObject);
        }
        else
        {
            // Alpha pulses between 0 and 1 with a period of 3 time units, since 120 degrees per
            // unit gives 360 in 3.
            highlight.GetComponent<SpriteRenderer>().color = new Color(0, 0.9f, 1, (0.5f + (Mathf.Sin(Mathf.Deg2Rad * genericTimer * 120) * 0.5f)));
        }
    }
}
