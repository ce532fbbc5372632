/*
 * Runs a vertical menu as a sequence of steps held in animationStep. Step 0 caches the button
 * renderers and selects the first button. Step 1 slides the buttons toward their targets and
 * handles wrapping up/down movement and confirm. Step 2 waits out a delay, then starts a wipe to
 * the arena menu or the main menu. After step 2, animationStep is 3, no case matches, and Update
 * only advances genericTimer. The selected button aims for 320 + xOffsetSelected, the others for
 * 320 + xOffsetRegular, and the cursor and text box follow the selection.
 */
using UnityEngine;

public class FPVictoryMenu : MonoBehaviour
{
    [Header("Menu Prefabs")]
    public bool challengeMode;
    public MenuCursor cursor;
    public GameObject[] pfButtons;
    public GameObject pfTextBox;

    public Sprite[] menuSpritesRegular;
    public Sprite[] menuSpritesSelected;
    public float xOffsetRegular;
    public float xOffsetSelected;

    /// <summary>
    /// Indexes pfButtons and both sprite arrays, so each sprite array needs at least buttonCount
    /// entries.
    /// </summary>
    int menuSelection;
    SpriteRenderer[] menuButtons;
    float[] targetX;
    int buttonCount;

    //Animation data
    int animationStep;
    float genericTimer;
    int tallyTimer;
    float[] startX;
    bool[] isActive;

    void Start()
    {
        
    }

    void Update()
    {
        genericTimer += FPStage.deltaTime;
        switch (animationStep)
        {
            case 0: //Start menu
                buttonCount = pfButtons.Length;
                targetX = new float[pfButtons.Length];
                startX = new float[pfButtons.Length];
                menuButtons = new SpriteRenderer[buttonCount];
                for (int i = 0; i < buttonCount; i++)
                {
                    menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
                    startX[i] = pfButtons[i].transform.position.x;
                    targetX[i] = 320 + xOffsetRegular;
                }
                targetX[0] = 320 + xOffsetSelected;
                menuSelection = 0;
                for (int i = 0; i < buttonCount; i++)
                {
                    menuButtons[i].sprite = menuSpritesRegular[i];
                }
                menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
                genericTimer = 0;
                animationStep++;
                break;

            case 1: //Wait for input
                UpdateMenuPosition();
                FPStage.UpdateMenuInput();
                // Movement is ignored with a single button. Selection wraps: with 3 buttons, up
                // from 0 gives -1 + 3 = 2.
                if (buttonCount > 1 && FPStage.menuInput.up)
                {
                    menuSelection--;
                    if (menuSelection < 0)
                    {
                        menuSelection += buttonCount;
                    }
                    FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
                }
                else if (buttonCount > 1 && FPStage.menuInput.down)
                {
                    menuSelection++;
                    if (menuSelection >= buttonCount)
                    {
                        menuSelection -= buttonCount;
                    }
                    FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
                }
                else if (FPStage.menuInput.confirm)
                {
                    cursor.optionSelected = true;
                    genericTimer = 0;
                    animationStep++;
                    FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
                }
                // All sprites are reset to regular before the selection is highlighted, which
                // clears the previous highlight.
                for (int i = 0; i < buttonCount; i++)
                {
                    menuButtons[i].sprite = menuSpritesRegular[i];
                }
                menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
                break;

            case 2: //Exit menu
                // genericTimer also rises at the top of Update, so it gains about two deltaTimes
                // per frame here and reaches 50 after about 25 units.
                if (genericTimer < 50)
                {
                    genericTimer += FPStage.deltaTime;
                }
                else
                {
                    FPStage.deltaTime = 1; //Stops hard pausing from freezing loading
                    // The scene must contain an object named "Screen Transition" with an
                    // FPScreenTransition component.
                    FPScreenTransition transitionControl = GameObject.Find("Screen Transition").GetComponent<FPScreenTransition>();
                    transitionControl.transitionType = FPTransitionTypes.WIPE;
                    transitionControl.transitionSpeed = 48;
                    if (challengeMode)
                    {
                        transitionControl.sceneToLoad = "ArenaMenu";
                        FPSaveManager.menuToLoad = FPSaveManager.MENU_ARENA;
                    }
                    else
                    {
                        transitionControl.sceneToLoad = "MainMenu";
                        FPSaveManager.menuToLoad = FPSaveManager.MENU_MAIN;
                    }
                    transitionControl.SetTransitionColor(0, 0, 0);
                    transitionControl.BeginTransition();
                    FPStage.checkpointEnabled = false;
                    FPAudio.PlayMenuSfx(FPAudio.SFX_NEXT);
                    animationStep++;
                }
                break;
        }
    }

    void UpdateMenuPosition()
    {
        for (int i = 0; i < buttonCount; i++) //split for readabily
        {
            // Each frame the button moves one fifth of the remaining distance to its target, and
            // this is not scaled by deltaTime. Example: x 0 with target 400 gives 80, then 144.
            float newXPos = (pfButtons[i].transform.position.x * 4 + targetX[i]) * 0.2f;
            float yPos = (pfButtons[i].transform.position.y);
            float zPos = pfButtons[i].transform.position.z;
            if (i == menuSelection)
            {
                // The cursor sits 32 units left of the selected button's new position.
                cursor.transform.position = new Vector3(newXPos - 32, yPos, zPos);

            }
            pfButtons[i].transform.position = new Vector3(newXPos, yPos, zPos);
            // Targets are reset each frame and only the current selection is raised again, so a
            // changed selection retargets the buttons immediately.
            targetX[i] = 320 + xOffsetRegular;
            if (i == menuSelection)
            {
                // The text box follows 96 units right of the selected button and keeps its own z.
                pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 96, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
                targetX[menuSelection] = 320 + xOffsetSelected;
            }
        }
    }
}
