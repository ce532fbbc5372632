/*
 * Runs a photo mode menu that poses the player sprite and saves screenshots into an album folder
 * for each save slot. Start creates the folder and caches the button renderers. When lookForPlayer
 * is set, it also finds the player object, freezes its animators and stores its current sprites in
 * poseList as the ones to restore. In State_Main, button 0 cycles poses, button 1 switches to
 * State_Camera, button 2 opens the album menu and the last button exits, and the last two restore
 * the player first. State_Camera waits out genericTimer and calls TakeScreenshot, then AlbumCheck
 * refreshes the locked flag that disables capture once every filename slot is taken.
 */
using System;
using System.Threading;
using System.IO;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuPhoto : MonoBehaviour {
	
	public FPObjectState state;
	
	[Header("Prefabs")]
	
	public GameObject[] pfButtons;
	public MenuText[] pfText;
	public GameObject pfTextBox;
	
	public Sprite[] menuSpritesRegular;
	public Sprite[] menuSpritesSelected;
	public Sprite lockSprite;
	
	public float xOffsetRegular;
	public float xOffsetSelected;
	
	public SpriteRenderer screenshotPreview;
	
	[Header("Audio")]
	
	public AudioClip sfxCamera;
	
	[Header("Next Menu")]
	
	public GameObject albumMenu;
	public GameObject sourceMenu;
	
	int menuSelection;
	
	SpriteRenderer[] menuButtons;
	
	float[] startX;
	float[] targetX;
	
	int buttonCount;
	
	float genericTimer;
	
	[Header("Character Poses")]
	
	public MenuPhotoPose[] poseList;
	
	/// <summary>
	/// Shared by the ground and air cycles; it runs from 0 up to the pose count, and the count
	/// itself stands for the saved sprite.
	/// </summary>
	int currentPose;
	
	[Header("Screenshot Settings")]
	
	public int captureWidth = 640;
	public int captureHeight = 360;
	public Camera targetCamera;

	public bool lookForPlayer;
	
	/// <summary>
	/// Set by AlbumCheck when uniqueFilename finds no free name; it blocks the capture action.
	/// </summary>
	bool locked;
	
	/// <summary>
	/// Turned off for the capture so it is absent from the screenshot, and turned back on in
	/// State_Camera.
	/// </summary>
	public GameObject hideGameObject;
	
	/// <summary>
	/// When false, TakeScreenshot drops its cached render texture and Texture2D after each shot, so
	/// the next call sets them up again.
	/// </summary>
	public bool optimizeForManyScreenshots = true;
    public enum Format { RAW, JPG, PNG, PPM };
    public Format format = Format.PPM;
    public string folder;
    Rect rect;
    RenderTexture renderTexture;
    Texture2D screenShot;
	
	FPPlayer targetPlayer;
	SpriteRenderer targetSpriteRenderer;

	void Start () {
		// The album path is Application.dataPath plus /album/file and the save slot number, so
		// each save slot keeps its own photos.
		if (!Directory.Exists(Application.dataPath + "/album/file" + FPSaveManager.fileSlot))
		{
			Directory.CreateDirectory(Application.dataPath + "/album/file" + FPSaveManager.fileSlot);
		}

		folder = Application.dataPath + "/album/file" + FPSaveManager.fileSlot;

		buttonCount = pfButtons.Length;
		startX = new float[pfButtons.Length];
		targetX = new float[pfButtons.Length];
		menuButtons = new SpriteRenderer[buttonCount];
		for (int i = 0; i < buttonCount; i++) {
			menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
			startX[i] = pfButtons[i].transform.position.x;
			targetX[i] = 320+xOffsetRegular;
		}
		targetX[0] = 320+xOffsetSelected;
		menuSelection = 0;
		for (int i = 0; i < buttonCount; i++) {
			menuButtons[i].sprite = menuSpritesRegular[i];
		}
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		
		if (lookForPlayer)
			targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();
		
		if (targetPlayer != null)
		{
			// Animators are disabled so they don't overwrite the pose sprites set in State_Main;
			// the exit paths turn them back on.
			targetPlayer.animator.enabled = false;
			if (targetPlayer.childAnimator != null)
				targetPlayer.childAnimator.enabled = false;

			targetSpriteRenderer = targetPlayer.GetComponent<SpriteRenderer>();
			// The sprites showing now are stored as the restore point for the pose cycle and the
			// exit paths.
			poseList[(int)targetPlayer.characterID].savedSprite = targetSpriteRenderer.sprite;
			if (targetPlayer.childSprite != null)
				poseList[(int)targetPlayer.characterID].savedChildSprite = targetPlayer.childSprite.childSprite.sprite;
		}
		
		AlbumCheck();
		
		state = State_Main;
	}
	
	String uniqueFilename (int width, int height) {
		// Tries screen_0 to screen_59 with the lowercase format name as extension, e.g.
		// screen_0.ppm, and returns the first path not on disk, or null when all 60 exist.
		for (int i = 0; i < 60; ++i) {
			string filename = string.Format("{0}/screen_{1}.{2}", folder, i, format.ToString().ToLower());
			if (!File.Exists(filename)) return filename;
		}
		return null;
	}
	
	void UpdateMenuPosition () {
		float menuSpeed = 5f * FPStage.frameScale;

		float x, y, z;
		for (int i = 0; i < buttonCount; i++) {
			x = (pfButtons[i].transform.position.x * (menuSpeed-1f) + targetX[i]) / menuSpeed;
			y = pfButtons[i].transform.position.y;
			z = pfButtons[i].transform.position.z;
			pfButtons[i].transform.position = new Vector3(x, y, z);
			// Each frame the selected button aims at 320 plus the selected offset and the rest
			// revert to the regular one; the text box follows 144 units right of the selected
			// button.
			targetX[i] = 320+xOffsetRegular;
			if (i == menuSelection)
			{
				pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 144f, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
				targetX[menuSelection] = 320+xOffsetSelected;
			}
		}
	}
	
	void Update () {
		if (FPStage.state != FPStageState.STATE_PAUSED)
			FPStage.UpdateMenuInput();
		
		if (FPStage.objectsRegistered && state != null)
		state();
	}
	
	void State_Main () {
		if (FPStage.menuInput.up) {
			menuSelection--;
			if (menuSelection < 0)
				menuSelection += buttonCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.down) {
			menuSelection++;
			if (menuSelection >= buttonCount)
				menuSelection -= buttonCount;
			FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
		} else if (FPStage.menuInput.cancel) {
			// Cancel jumps to the exit button and sets genericTimer, so the same press does not
			// also leave the menu below.
			if (menuSelection < buttonCount-1)
			{
				menuSelection = buttonCount - 1;
				genericTimer = 10;
				FPAudio.PlayMenuSfx(FPAudio.SFX_MOVE);
			}
		}
		for (int i = 0; i < buttonCount; i++) {
			menuButtons[i].sprite = menuSpritesRegular[i];
		}
		menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
		
		// Index 1 is the capture button, shown with the lock sprite while the album is full.
		if (locked)
			menuButtons[1].sprite = lockSprite;
		
		// While genericTimer is positive, no confirm action runs; it is set after cancel, on
		// entering capture and after each shot.
		if (genericTimer > 0)
			genericTimer -= FPStage.deltaTime;
		else if (menuSelection == 0 && FPStage.menuInput.confirm)
		{
			if (targetPlayer != null)
			{
				// Poses apply only while the player is in its ground or air state, and onGround
				// chooses between the ground and air lists.
				if (targetPlayer.state == targetPlayer.State_Ground || targetPlayer.state == targetPlayer.State_InAir)
				{
					if (targetPlayer.onGround)
					{
						// With 3 ground sprites, presses show poses 0, 1 and 2, then the saved
						// sprite at currentPose 3; the count then reaches 4, which exceeds 3, so
						// it returns to 0, a cycle of four.
						if (currentPose < poseList[(int)targetPlayer.characterID].groundSprites.Length)
						{
							targetSpriteRenderer.sprite = poseList[(int)targetPlayer.characterID].groundSprites[currentPose];
							// The child sprite is cleared for a pose and restored together with
							// the saved sprite.
							if (targetPlayer.childSprite != null)
								targetPlayer.childSprite.childSprite.sprite = null;
						}
						else
						{
							targetSpriteRenderer.sprite = poseList[(int)targetPlayer.characterID].savedSprite;
							if (targetPlayer.childSprite != null)
								targetPlayer.childSprite.childSprite.sprite = poseList[(int)targetPlayer.characterID].savedChildSprite;
						}
						currentPose++;
						if (currentPose > poseList[(int)targetPlayer.characterID].groundSprites.Length)
							currentPose = 0;
					}
					else
					{
						// currentPose may carry over from the ground list; if it is past the end
						// of the air list, the saved sprite shows and the count resets to 0.
						if (currentPose < poseList[(int)targetPlayer.characterID].airSprites.Length)
						{
							targetSpriteRenderer.sprite = poseList[(int)targetPlayer.characterID].airSprites[currentPose];
							if (targetPlayer.childSprite != null)
								targetPlayer.childSprite.childSprite.sprite = null;
						}
						else
						{
							targetSpriteRenderer.sprite = poseList[(int)targetPlayer.characterID].savedSprite;
							if (targetPlayer.childSprite != null)
								targetPlayer.childSprite.childSprite.sprite = poseList[(int)targetPlayer.characterID].savedChildSprite;
						}
						currentPose++;
						if (currentPose > poseList[(int)targetPlayer.characterID].airSprites.Length)
							currentPose = 0;
					}
				}
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_SLIDER);
		}
		else if (menuSelection == 1 && FPStage.menuInput.confirm && !locked)
		{
			// The object stays off through State_Camera's countdown, so it is already gone when
			// the shot is rendered.
			if (hideGameObject != null)
				hideGameObject.SetActive(false);
			
			state = State_Camera;
			genericTimer = 10;
			// The camera sound plays on entry, and the capture follows once the 10-unit
			// genericTimer runs out.
			FPAudio.PlayMenuSfx(sfxCamera);
		}
		else if (menuSelection == 2 && FPStage.menuInput.confirm)
		{
			if (targetPlayer != null)
			{
				// The saved sprites and the animators are restored before leaving, so the player
				// is not left frozen in a pose.
				targetSpriteRenderer.sprite = poseList[(int)targetPlayer.characterID].savedSprite;
				if (targetPlayer.childSprite != null)
					targetPlayer.childSprite.childSprite.sprite = poseList[(int)targetPlayer.characterID].savedChildSprite;
				if (targetPlayer.childAnimator != null)
					targetPlayer.childAnimator.enabled = true;
				targetPlayer.animator.enabled = true;
			}

			FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
			Instantiate(albumMenu);
			Destroy(this.gameObject);
		}
		else if (menuSelection == buttonCount-1)
		{
			if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
			{
				if (targetPlayer != null)
				{
					targetSpriteRenderer.sprite = poseList[(int)targetPlayer.characterID].savedSprite;
					if (targetPlayer.childSprite != null)
						targetPlayer.childSprite.childSprite.sprite = poseList[(int)targetPlayer.characterID].savedChildSprite;
					if (targetPlayer.childAnimator != null)
						targetPlayer.childAnimator.enabled = true;
					targetPlayer.animator.enabled = true;
				}
				
				if (sourceMenu != null)
				{
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
					Instantiate(sourceMenu);
					Destroy(this.gameObject);
				}
				else
				{
					if (FPStage.pauseMenuObj != null)
					{
						FPStage.pauseMenuObj.SetActive(true);
						FPStage.pauseMenuObj.GetComponent<FPPauseMenu>().ResetMenuPosition();
					}
					Destroy(this.gameObject);
					FPAudio.PlayMenuSfx(FPAudio.SFX_SELECT);
				}
			}
		}
		
		UpdateMenuPosition();
	}
	
	void State_Camera () {
		// Counts down the delay set when capture was chosen.
		genericTimer -= FPStage.deltaTime;
		if (genericTimer <= 0)
		{
			TakeScreenshot();
			if (hideGameObject != null)
				hideGameObject.SetActive(true);
			// Rechecked after each shot, because the new file may have taken the last free name.
			AlbumCheck();
			state = State_Main;
			// Gives State_Main a pause before confirm input acts again.
			genericTimer = 30;
		}
	}
	
	void AlbumCheck () {
		String filename = uniqueFilename((int)this.rect.width, (int)this.rect.height);
		if (filename == null)
		{
			locked = true;
		}
		else
		{
			locked = false;
		}
	}
	
    void TakeScreenshot () {
		// The first call sets the capture rectangle, takes the stage camera's render target as
		// source and allocates an RGB24 texture of captureWidth by captureHeight; later calls
		// reuse them unless optimizeForManyScreenshots is false.
		if (renderTexture == null) {
			rect = new Rect(0, 0, captureWidth, captureHeight);
			renderTexture = FPCamera.stageCamera.renderTarget;
			screenShot = new Texture2D(captureWidth, captureHeight, TextureFormat.RGB24, false);
		}

		Camera camera = targetCamera;
		// ReadPixels copies from RenderTexture.active, so the source is made active after the
		// target camera renders and is cleared afterwards.
		camera.Render();
		RenderTexture.active = renderTexture;
		screenShot.ReadPixels(rect, 0, 0);
		camera.targetTexture = null;
		RenderTexture.active = null;
		
        string filename = uniqueFilename((int)rect.width, (int)rect.height);
        // With no free filename, nothing is written.
        if (filename == null) return;

		byte[] header = null;
		byte[] bytes = null;
		if (format == Format.RAW)
		{
			bytes = screenShot.GetRawTextureData();
		}
		else if (format == Format.PNG)
		{
			bytes = screenShot.EncodeToPNG();
		}
		else if (format == Format.JPG)
		{
			bytes = screenShot.EncodeToJPG();
		}
		else
		{
			// PPM output is the binary P6 form: a text header with width, height and a max value
			// of 255, then RGB bytes; at 640 by 360 with 3 bytes per pixel, that is 691200 bytes
			// after the header.
			string headerStr = string.Format("P6\n{0} {1}\n255\n", rect.width, rect.height);
			header = System.Text.Encoding.ASCII.GetBytes(headerStr);
			bytes = screenShot.GetRawTextureData();
		}
		(new Thread(() => {})).Start();

		// The header, when set, is written before the pixel bytes.
		FileStream screenOutFile = File.Create(filename);
		if (header != null)
			screenOutFile.Write(header, 0, header.Length);
		screenOutFile.Write(bytes, 0, bytes.Length);
		screenOutFile.Close();
		
		Debug.Log(string.Format("Wrote screenshot {0} of size {1}", filename, bytes.Length));
		
		if (!optimizeForManyScreenshots) {
			renderTexture = null;
			screenShot = null;
		}
		
		// The saved file is read back to build the preview sprite, with a centred pivot and one
		// pixel per unit.
		Texture2D folderIcon = LoadPNG(filename);
		if (folderIcon != null)
			screenshotPreview.sprite = Sprite.Create(folderIcon, new Rect(0, 0, folderIcon.width, folderIcon.height), new Vector2(0.5f, 0.5f), 1f);
		
	}
	
	/// <summary>
	/// Returns null when the file is missing; otherwise LoadImage resizes the 2 by 2 texture to the
	/// decoded image.
	/// </summary>
	public static Texture2D LoadPNG(string filePath) {
		Texture2D Tex2D = null;
		if (File.Exists(filePath))
		{
			byte[] FileData = File.ReadAllBytes(filePath);
        	Tex2D = new Texture2D(2, 2, TextureFormat.RGB24, false);
			Tex2D.LoadImage(FileData);
		}
        return Tex2D;
	}
	
}
