/*
 * Drives a dialog box and a floating button prompt for the object named Player 1. Start builds the
 * box, arrow, prompt and talk bubble; Update runs the current state delegate, then places the
 * prompt from the player's buttonPromptAction. Dialog and CloseDialog move the delegate among
 * State_Open, State_Dialog, State_Close and State_Default, where opening and closing ease the
 * box's X scale over 15 timer units.
 */
using UnityEngine;

public class NPCController : MonoBehaviour {

    /// <summary>
    /// Set in Start, so with several controllers it holds whichever started last.
    /// </summary>
    public static NPCController stage;
    public FPObjectState state;

    [Header("Prefabs")]
    public GameObject pfDialogBox;
    public MenuText pfName;
    public MenuText pfText;
    public GameObject pfArrow;
    public FPHudDigit pfButton;
    public GameObject pfButtonPrompt;
    public GameObject pfTalkBubble;
    [HideInInspector]
    public GameObject dialogBox = null;
    [HideInInspector]
    public GameObject buttonPrompt = null;
    [HideInInspector]
    public GameObject arrow = null;
    [HideInInspector]
    public GameObject talkBubble = null;

    private FPHudDigit[] pfButtonIcons = null;
    private MenuText[] pfButtonIconLabel = null;

    private KeyMapping[] keyMapping = null;

    /// <summary>
    /// Shared by the open and close animations; each ends once it reaches 15 and resets it to 0.
    /// </summary>
    private float openTimer;
    private float buttonXOffset = -44f;


    [HideInInspector]
    public FPHubNPC targetNPC = null;
    private string textToDisplay;
    private string nameToDisplay;

    private float arrowTimer;

    [HideInInspector]
    public FPPlayer targetPlayer;

    private void OnDrawGizmos() {

        Gizmos.color = new Color(0f, 0f, 0f);
        Gizmos.DrawCube(transform.position, new Vector3(48f, 48f, 1f));

    }

    // Use this for initialization
    void Start ()
    {
		
        stage = this;
        openTimer = 0f;
        state = State_Default;
        // GameObject.Find returns null when no object has this name, so Start throws here in that
        // case.
        targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();

        dialogBox = Instantiate(pfDialogBox);
        // The box starts at zero width and stays collapsed until State_Open widens it.
        dialogBox.transform.localScale = new Vector3(openTimer, 1f, 1f);

        buttonPrompt = Instantiate(pfButtonPrompt);
        buttonPrompt.transform.parent = transform;


        arrow = Instantiate(pfArrow);
        arrow.transform.parent = dialogBox.transform;
        arrow.transform.localPosition = new Vector3(136f, -80f, 0f);

        talkBubble = Instantiate(pfTalkBubble);
        talkBubble.transform.parent = transform;

        
        pfButtonIcons = new FPHudDigit[1];
        pfButtonIconLabel = new MenuText[1];

        pfButtonIcons[0] = Instantiate(pfButton);
        pfButtonIcons[0].GetComponent<SpriteRenderer>().sortingOrder = 101;
        pfButtonIcons[0].transform.parent = buttonPrompt.transform;
        pfButtonIcons[0].transform.localPosition = new Vector3(buttonXOffset, 0f, 0f);
        pfButtonIcons[0].gameObject.layer = buttonPrompt.gameObject.layer;

        pfButtonIconLabel[0] = Instantiate(pfText);
        pfButtonIconLabel[0].GetComponent<MeshRenderer>().sortingOrder = 101;
        pfButtonIconLabel[0].transform.parent = pfButtonIcons[0].transform;
        pfButtonIconLabel[0].transform.localPosition = new Vector3(0f, -2f, 0f);
        pfButtonIconLabel[0].gameObject.layer = buttonPrompt.gameObject.layer;
        // The label text is the up control's primary binding, converted with ToString.
        FPStage.ButtonGraphic(pfButtonIcons[0], pfButtonIconLabel[0], pfButtonIconLabel[0].GetComponent<TextMesh>(), Controls.buttons.up.primaryInput.ToString());
        
        

    }
	
	// Update is called once per frame
	void Update () {

        if (state != null) {
            state();
        }

        // The prompt follows the player only while buttonPromptAction is non-empty, else it is
        // parked at (0, 800, 0); the text goes to the first TextMesh found under the prompt.
        if (targetPlayer.buttonPromptAction != string.Empty) {
            buttonPrompt.transform.position = targetPlayer.buttonPromptLocation;
            buttonPrompt.GetComponentInChildren<TextMesh>().text = targetPlayer.buttonPromptAction;
        }
        else {
            buttonPrompt.transform.position = new Vector3(0, 800, 0);
        }

    }

    public void State_Default() {
        ;
    }
    
    /// <summary>
    /// Each frame closes 1/o of the gap to full width, with o = 5 * frameScale; at frameScale 1 the
    /// X scale goes 0, 0.2, 0.36, 0.488. At 15 timer units it snaps to 1, writes the name and
    /// wrapped text, and moves to State_Dialog.
    /// </summary>
    void State_Open() {

        openTimer += FPStage.deltaTime;
        float o = 5f * FPStage.frameScale;
        dialogBox.transform.localScale = new Vector3( (dialogBox.transform.localScale.x * (o - 1f) + 1f ) / o, 1f, 1f);
        arrow.transform.localScale = new Vector3(0f, 0f, 0f);

        if (openTimer >= 15f) {
            openTimer = 0f;
            dialogBox.transform.localScale = new Vector3(1f, 1f, 1f);
            // Takes the first two MenuText components under the box as name and body, in that
            // order.
            MenuText[] m = dialogBox.GetComponentsInChildren<MenuText>();
            m[0].textMesh.text = nameToDisplay;
            m[1].textMesh.text = WordWrap(textToDisplay, 32);
            state = State_Dialog;
        }

    }

    /// <summary>
    /// Bobs the arrow: at 20 timer units it drops to y -88, at 40 it returns to -82 and the timer
    /// restarts; its first cycle starts from the -80 set in Start.
    /// </summary>
    public void State_Dialog() {
        arrow.transform.localScale = new Vector3(1f, 1f, 1f);
        arrowTimer += FPStage.deltaTime;
        if (arrowTimer >= 40f) {
            arrow.transform.localPosition = new Vector3(136f, -82f, 0f);
            arrowTimer = 0f;
        }
        else if (arrowTimer >= 20f) {
            arrow.transform.localPosition = new Vector3(136f, -88f, 0f);
        }
    }

    /// <summary>
    /// Mirror of State_Open toward zero width: with o = 5 the X scale goes 1, 0.8, 0.64. At 15
    /// units it snaps to 0 and returns to State_Default.
    /// </summary>
    void State_Close() {

        openTimer += FPStage.deltaTime;
        float o = 5f * FPStage.frameScale;
        dialogBox.transform.localScale = new Vector3( dialogBox.transform.localScale.x * (o - 1f) / o, 1f, 1f);
        arrow.transform.localScale = new Vector3(0f, 0f, 0f);

        if (openTimer >= 15f) {
            openTimer = 0f;
            dialogBox.transform.localScale = new Vector3(0f, 1f, 1f);
            state = State_Default;
        }

    }

    /// <summary>
    /// If the box is not showing, State_Open writes the text once fully open; if it is, the text is
    /// replaced at once. openTimer is not reset, so a call made mid-close opens from the partial
    /// width and the close's elapsed time.
    /// </summary>
    public void Dialog(string text, string speakerName)
    {

        textToDisplay = text;
        nameToDisplay = speakerName;

        if (state != State_Dialog)
        {
            state = State_Open;
        }

        else
        {
            MenuText[] m = dialogBox.GetComponentsInChildren<MenuText>();
            m[0].textMesh.text = nameToDisplay;
            m[1].textMesh.text = WordWrap(textToDisplay, 32);
        }

    }

    public void CloseDialog() {

        // Text clears at once, and the shrink runs from State_Dialog or from mid-open.
        textToDisplay = string.Empty;
        nameToDisplay = string.Empty;

        MenuText[] m = dialogBox.GetComponentsInChildren<MenuText>();
        m[0].textMesh.text = string.Empty;
        m[1].textMesh.text = string.Empty;
        talkBubble.transform.position = new Vector3(0, 800, 0);

        if (state == State_Dialog || state == State_Open) {
            // Resetting gives the shrink a full 15 units even when it interrupts State_Open.
            openTimer = 0f;
            state = State_Close;
        }

    }

    /// <summary>
    /// Packs space-separated words into lines of at most lineLength characters, counting a leading
    /// space on the first line; a word too long for any line gets a line of its own. With
    /// lineLength 10, "aa bbb cccc dd" gives "aa bbb", a newline, then "cccc dd", since adding "
    /// cccc" would reach 12. A null input throws at Split.
    /// </summary>
    private string WordWrap(string input, int lineLength) {

        string[] splitString = input.Split( new char[] {" "[0]} );
        string sentence = string.Empty;
        string line = string.Empty;

        foreach (string s in splitString) {
            if ((line + " " + s).Length > lineLength) {
                sentence += line + "\n";
                line = s;
            }
            else {
                line += " " + s;
            }
        }

        sentence += line;

        // Each build leaves one extra leading character, the space before the first word or a
        // newline when that word alone was too long; Substring(1) drops it, and empty input yields
        // an empty result.
        return sentence.Substring(1, sentence.Length-1);

    }

}
