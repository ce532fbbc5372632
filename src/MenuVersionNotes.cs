/*
 * Shows a notes screen until confirm or cancel is pressed, then marks the cursor as selected. It
 * waits for the cursor's countdown to reach 10, spawns nextMenu, and destroys itself on the next
 * frame. Menu input is polled only while the stage is not paused.
 */
using UnityEngine;
public class MenuVersionNotes : MonoBehaviour
{
    public FPObjectState state;
    [Header("Prefabs")]
    public MenuCursor cursor;
    [Header("Menus")]
    public GameObject nextMenu;
    private int menuSelection;
    private SpriteRenderer[] menuButtons;
    private float[] startX;
    private float[] targetX;
    private int buttonCount;
    private float genericTimer;
    void Start()
    {
        state = State_Main;
    }
    void Update()
    {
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
            cursor.optionSelected = true;
            state = State_ModeSelected;
            FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
        }
    }
    void State_ModeSelected()
    {
        genericTimer += FPStage.deltaTime;
        // After MenuCursor sets timer to 30 for the selection, this waits for the countdown to
        // fall to 10.
        if (cursor.timer <= 10)
        {
            Instantiate(nextMenu);
            genericTimer = 0;
            state = State_Go;
        }
    }
    void State_Go()
    {
        Destroy(gameObject);
    }
}
