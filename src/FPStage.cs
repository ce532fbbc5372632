using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The stage manager, placed once in every scene (menus too). It keeps the registry of object types
/// and their pools, switches registered objects on and off around the camera, keeps the time step and
/// the stage clock, and pauses the stage. It ticks before every other object.
/// </summary>
[DefaultExecutionOrder(-1000)]
public class FPStage : MonoBehaviour {

	public static FPStage currentStage;

	/*Stage Settings*/
	[Header("Stage Settings")]
	public int stageID;
	public string stageName;
	public int targetTimeInSeconds;
	// Set in stages that open with a title card, which allows pausing once it ends.
	public bool disablePausing;
	// The character prefabs, indexed by FPCharacterID.
	public FPPlayer[] playerList = new FPPlayer[0];
	public GameObject pauseMenu;
	// The items whose collection is kept for a checkpoint restart, walked with collectedItems.
	public FPBaseObject[] itemList = new FPBaseObject[0];

	[HideInInspector]
	public bool[] collectedItems;
	[HideInInspector]
	public bool isPreloading;
	[HideInInspector]
	public AsyncOperation preload;

	// Stage clock; milliSeconds counts hundredths of a second.
	[HideInInspector]
	public byte minutes;
	[HideInInspector]
	public byte seconds;
	[HideInInspector]
	public byte milliSeconds;
	float clockTimer;
	float petalTimer;

	public static FPPlayer[] player;
	public static string stageNameString;
	public static FPStageState state;
	public static GameObject pauseMenuObj;
	public static bool timeEnabled;

	/*Time*/
	// deltaTime is 1 per 60 Hz frame times the game speed; frame and frameTime follow only the
	// engine's clock.
	public static float deltaTime = 1f;
	public static float frame = 1f;
	public static float frameTime = 1f / 60f;
	public static float frameScale = 1f;
	public static float platformTimer;
	public static int petalFrame;
	static float gameSpeed = 1f;

	/*Checkpoints*/
	public static bool checkpointEnabled;
	public static Vector2 checkpointPos;
	public static int checkpointTotalCrystals;
	public static int checkpointCores;

	public static float lastScreenWidth;
	public static float lastScreenHeight;

	/*Object Registry*/
	public static bool objectsRegistered;
	public static int objectLimit = 64;
	// Ids stay with their type name for the whole run, so a classID left from an earlier scene still
	// names the same type. Ids start at 1: a classID never set by registration (0) walks nothing.
	static Dictionary<string, int> objectTypeID = new Dictionary<string, int>();
	static FPObjectPool[] objectPool = new FPObjectPool[16];
	static int objectTypeCount = 1;
	static Dictionary<FPBaseObject, int> objectListPos = new Dictionary<FPBaseObject, int>();
	static List<FPBaseObject> pausedObjects = new List<FPBaseObject>();
	static int menuInputFrame;

	// stageListPos[i] tells where list[i] of a pool is.
	const int IN_POOL = -1;			// Hidden, waiting in the pool (or destroyed).
	const int PLACED = 0;			// Placed in the scene.
	const int CREATED = 1;			// Taken from the pool by CreateStageObject.
	const int REGISTERED = 2;		// Just registered with a pool size; placed if still shown on the next update, else a pool copy.

	public static FPMenuInput menuInput {
		get { return FPMenu.menuInput; }
	}

	void Start () {
		currentStage = this;
		player = playerList;
		stageNameString = stageName;
		collectedItems = new bool[itemList.Length];

		state = FPStageState.STATE_INIT;
		objectsRegistered = false;
		timeEnabled = false;
		gameSpeed = 1f;
		platformTimer = 0;
		pauseMenuObj = null;
		pausedObjects.Clear();
		FPMenu.menuInput.autoTimer = new float[4];
		Application.targetFrameRate = FPSaveManager.targetFPS;
		lastScreenWidth = Screen.width;
		lastScreenHeight = Screen.height;

		// The objects of the last scene are gone; every type registers again as this scene starts.
		objectListPos.Clear();
		for (int i = 1; i < objectTypeCount; i++) {
			objectPool[i].list = new FPBaseObject[16];
			objectPool[i].stageListPos = new int[16];
			objectPool[i].totalObjectCount = 0;
			objectPool[i].poolSize = 0;
			objectPool[i].tempBufferPos = 0;
		}
	}

	void Update () {
		frameTime = Time.deltaTime;
		frame = frameTime * 60f;
		frameScale = 1f / frame;

		// Every placed object ran its Start (and registered) before this first update; objects are
		// switched on and off from the next frame, once the camera has placed itself.
		if (!objectsRegistered) {
			objectsRegistered = true;
			state = FPStageState.STATE_RUNNING;
			deltaTime = frame * gameSpeed;
			return;
		}

		if (state == FPStageState.STATE_RUNNING && timeEnabled && !disablePausing && pauseMenu != null
			&& InputControl.GetButtonDown(Controls.buttons.pause)) {
			SetStageRunning(false);
			pauseMenuObj = Instantiate(pauseMenu);
			FPAudio.PauseSfx();
			if (FPAudio.currentJingle > 0) {
				FPAudio.PauseJingle();
			} else {
				FPAudio.PauseMusic();
			}
		}

		// Menus read their input themselves unless the stage is paused, when the pause menu and its
		// submenus rely on this. The paused objects are disabled, so the time step keeps going for
		// the menus, which count their timers with it.
		deltaTime = frame * gameSpeed;
		if (state == FPStageState.STATE_PAUSED) {
			UpdateMenuInput();
			return;
		}

		platformTimer += deltaTime;
		petalTimer += deltaTime;
		// Petals show 4 frames, 6 ticks each.
		petalFrame = (int)(petalTimer / 6f) % 4;

		if (timeEnabled) {
			// A hundredth of a second is 0.6 ticks; counting in hundredths of ticks keeps it exact.
			clockTimer += deltaTime * 100f;
			while (clockTimer >= 60f) {
				clockTimer -= 60f;
				milliSeconds++;
				if (milliSeconds >= 100) {
					milliSeconds = 0;
					seconds++;
					if (seconds >= 60) {
						seconds = 0;
						minutes++;
					}
				}
			}
		}

		// Activation: the stage shows (SetActive) each registered object while its activationMode and
		// activationRange allow it around the camera, and hides it otherwise. Hidden pool copies and
		// destroyed objects are left alone.
		for (int i = 1; i < objectTypeCount; i++) {
			FPObjectPool pool = objectPool[i];
			for (int j = 0; j < pool.totalObjectCount; j++) {
				FPBaseObject obj = pool.list[j];
				if (obj == null)
					continue;
				if (pool.stageListPos[j] == REGISTERED) {
					// A registered object that hid itself is the template of its pool.
					pool.stageListPos[j] = obj.gameObject.activeSelf ? PLACED : IN_POOL;
				}
				if (pool.stageListPos[j] == IN_POOL)
					continue;

				bool active = IsStageObjectActive(obj);
				if (obj.gameObject.activeSelf != active)
					obj.gameObject.SetActive(active);
			}
		}
	}

	static bool IsStageObjectActive(FPBaseObject obj) {
		switch (obj.activationMode) {
			case FPActivationMode.NEVER_ACTIVE:
				return false;
			case FPActivationMode.ALWAYS_ACTIVE:
				return true;
			case FPActivationMode.X_RANGE:
				return FPCamera.stageCamera == null || (obj.position.x >= FPCamera.stageCamera.left - obj.activationRange.x
					&& obj.position.x <= FPCamera.stageCamera.right + obj.activationRange.x);
			case FPActivationMode.Y_RANGE:
				return FPCamera.stageCamera == null || (obj.position.y >= FPCamera.stageCamera.bottom - obj.activationRange.y
					&& obj.position.y <= FPCamera.stageCamera.top + obj.activationRange.y);
			case FPActivationMode.XY_INVERT:
				return !IsStageObjectInRange(obj);
			default:
				return IsStageObjectInRange(obj);
		}
	}

	/// <summary>
	/// True while the object is within activationRange of the camera's view on both axes (always true
	/// without a stage camera), whatever its activationMode.
	/// </summary>
	public static bool IsStageObjectInRange(FPBaseObject obj) {
		if (FPCamera.stageCamera == null)
			return true;
		return IsStageObjectInZone(obj, FPCamera.stageCamera.left - obj.activationRange.x, FPCamera.stageCamera.right + obj.activationRange.x,
			FPCamera.stageCamera.bottom - obj.activationRange.y, FPCamera.stageCamera.top + obj.activationRange.y);
	}

	public static bool IsStageObjectInZone(FPBaseObject obj, float xMin, float xMax, float yMin, float yMax) {
		return obj.position.x >= xMin && obj.position.x <= xMax && obj.position.y >= yMin && obj.position.y <= yMax;
	}

	/// <summary>
	/// Registers the object under its type name and returns the type's id; called from each object's
	/// Start. With a pool size, the first object of the type is copied that many times for
	/// CreateStageObject; the copies run their own Start (and register again, getting the same id)
	/// in the same frame and then wait hidden. An object registering with a pool size stays placed in
	/// the scene unless it hides itself (a template), which makes it a pool copy too.
	/// </summary>
	public static int RegisterObjectType(GameObject obj, string name, int poolSize = 0) {
		int id;
		if (!objectTypeID.TryGetValue(name, out id)) {
			id = objectTypeCount++;
			if (id >= objectPool.Length)
				System.Array.Resize(ref objectPool, objectPool.Length * 2);
			objectTypeID[name] = id;
			objectPool[id].name = name;
			objectPool[id].list = new FPBaseObject[16];
			objectPool[id].stageListPos = new int[16];
		}

		FPBaseObject stageObject = obj.GetComponent<FPBaseObject>();
		int listPos;
		if (objectListPos.TryGetValue(stageObject, out listPos)) {
			if (objectPool[id].stageListPos[listPos] == IN_POOL)
				obj.SetActive(false);
			return id;
		}

		AddStageObject(id, stageObject, poolSize > 0 ? REGISTERED : PLACED);
		if (poolSize > 0 && objectPool[id].poolSize == 0) {
			objectPool[id].poolSize = poolSize;
			for (int i = 0; i < poolSize; i++) {
				AddStageObject(id, Instantiate(obj).GetComponent<FPBaseObject>(), IN_POOL);
			}
		}
		return id;
	}

	static void AddStageObject(int id, FPBaseObject obj, int listState) {
		if (objectPool[id].totalObjectCount >= objectPool[id].list.Length) {
			System.Array.Resize(ref objectPool[id].list, objectPool[id].list.Length * 2);
			System.Array.Resize(ref objectPool[id].stageListPos, objectPool[id].stageListPos.Length * 2);
		}
		int listPos = objectPool[id].totalObjectCount++;
		objectPool[id].list[listPos] = obj;
		objectPool[id].stageListPos[listPos] = listState;
		objectListPos[obj] = listPos;
	}

	/// <summary>
	/// The id of a type registered in this scene, or -1.
	/// </summary>
	public static int FindObjectType(string name) {
		int id;
		if (objectTypeID.TryGetValue(name, out id) && objectPool[id].totalObjectCount > 0)
			return id;
		return -1;
	}

	/// <summary>
	/// Takes a hidden copy from the type's pool, places it, shows it and calls its ObjectCreated. When
	/// every copy is in use, the one created longest ago is taken again. Types without a pool size
	/// cannot be created (null).
	/// </summary>
	public static FPBaseObject CreateStageObject(int classID, float x, float y) {
		if (classID <= 0 || classID >= objectTypeCount || objectPool[classID].poolSize == 0)
			return null;

		FPObjectPool pool = objectPool[classID];
		int listPos = -1;
		for (int i = 0; i < pool.totalObjectCount; i++) {
			if (pool.stageListPos[i] == IN_POOL && pool.list[i] != null) {
				listPos = i;
				break;
			}
		}
		if (listPos < 0) {
			for (int i = 1; i <= pool.totalObjectCount; i++) {
				int reuse = (pool.tempBufferPos + i) % pool.totalObjectCount;
				if (pool.stageListPos[reuse] == CREATED && pool.list[reuse] != null) {
					listPos = reuse;
					break;
				}
			}
			if (listPos < 0)
				return null;
		}
		objectPool[classID].tempBufferPos = listPos;
		pool.stageListPos[listPos] = CREATED;

		FPBaseObject obj = pool.list[listPos];
		obj.position = new Vector2(x, y);
		obj.transform.position = new Vector3(x, y, obj.transform.position.z);
		obj.gameObject.SetActive(true);
		obj.ObjectCreated();
		return obj;
	}

	/// <summary>
	/// Hides the object and gives it back to its pool; a placed object of a type without a pool stays
	/// hidden for the rest of the scene. A second call does nothing.
	/// </summary>
	public static void DestroyStageObject(FPBaseObject obj) {
		int id;
		int listPos;
		if (objectTypeID.TryGetValue(obj.GetType().Name, out id) && objectListPos.TryGetValue(obj, out listPos)) {
			if (objectPool[id].stageListPos[listPos] == IN_POOL)
				return;
			objectPool[id].stageListPos[listPos] = IN_POOL;
		}
		obj.gameObject.SetActive(false);
	}

	/// <summary>
	/// Walks the shown objects of one type: each call moves obj to the next one and returns true;
	/// at the end obj is set back to null and false is returned. Objects created or destroyed during
	/// the walk are safe.
	/// </summary>
	public static bool ForEach(int classID, ref FPBaseObject obj) {
		int listPos = 0;
		if ((object)obj != null && objectListPos.TryGetValue(obj, out listPos))
			listPos++;
		if (classID > 0 && classID < objectTypeCount) {
			FPObjectPool pool = objectPool[classID];
			for (int i = listPos; i < pool.totalObjectCount; i++) {
				if (pool.stageListPos[i] != IN_POOL && pool.list[i] != null && pool.list[i].gameObject.activeInHierarchy) {
					obj = pool.list[i];
					return true;
				}
			}
		}
		obj = null;
		return false;
	}

	public static FPPlayer FindNearestPlayer(FPBaseObject obj, float range = float.MaxValue) {
		FPPlayer nearestPlayer = null;
		FPBaseObject playerObj = null;
		while (ForEach(FPPlayer.classID, ref playerObj)) {
			float distance = Vector2.Distance(obj.position, playerObj.position);
			if (distance <= range) {
				nearestPlayer = (FPPlayer)playerObj;
				range = distance;
			}
		}
		return nearestPlayer;
	}

	/// <summary>
	/// Pausing stops the stage: the registered objects are disabled (they stay shown) and the clock
	/// stops until the stage runs again, which also closes the pause menu.
	/// </summary>
	public static void SetStageRunning(bool running) {
		if (running) {
			state = FPStageState.STATE_RUNNING;
			for (int i = 0; i < pausedObjects.Count; i++) {
				if (pausedObjects[i] != null)
					pausedObjects[i].enabled = true;
			}
			pausedObjects.Clear();
			if (pauseMenuObj != null)
				Destroy(pauseMenuObj);
			pauseMenuObj = null;
		} else {
			state = FPStageState.STATE_PAUSED;
			for (int i = 1; i < objectTypeCount; i++) {
				for (int j = 0; j < objectPool[i].totalObjectCount; j++) {
					FPBaseObject obj = objectPool[i].list[j];
					if (objectPool[i].stageListPos[j] != IN_POOL && obj != null && obj.enabled) {
						obj.enabled = false;
						pausedObjects.Add(obj);
					}
				}
			}
		}
	}

	/// <summary>
	/// Game speed for slow motion (0.25 while a boss explodes, back to 1 after).
	/// </summary>
	public static void SetGameSpeed(float speed) {
		gameSpeed = speed;
	}

	/// <summary>
	/// The engine's own clock (Time.timeScale), which animations follow.
	/// </summary>
	public static void SetTimeScale(int scale) {
		Time.timeScale = scale;
	}

	// Every menu alive calls this in its Update; the input advances once a frame.
	public static void UpdateMenuInput() {
		if (menuInputFrame == Time.frameCount)
			return;
		menuInputFrame = Time.frameCount;
		FPMenu.UpdateMenuInput();
	}

	public static void LoadScene(string sceneName) {
		SceneManager.LoadScene(sceneName);
	}

	/// <summary>
	/// Shows a control prompt: keys on the key cap (frame 0) with the key's name, joystick inputs on
	/// the pad button (frame 1) with the button or axis number.
	/// </summary>
	public static void ButtonGraphic(FPHudDigit icon, MenuText label, TextMesh text, string keyName) {
		if (keyName.StartsWith("Joystick")) {
			icon.SetDigitValue(1);
			int split = keyName.IndexOf(" Button ");
			if (split < 0)
				split = keyName.IndexOf(" Axis ");
			text.text = keyName.Substring(keyName.IndexOf(' ', split + 1) + 1);
		} else {
			icon.SetDigitValue(0);
			text.text = keyName;
		}
		// MenuText sets its textMesh only in Start, which has not run on a label made this frame.
		label.textMesh = text;
	}

	/// <summary>
	/// Breaks lines at spaces so that none is longer than width characters; a longer word keeps a
	/// line to itself, and line breaks already in the text stay.
	/// </summary>
	public static string WrapText(string text, int width) {
		string[] lines = text.Split('\n');
		string result = string.Empty;
		for (int i = 0; i < lines.Length; i++) {
			if (i > 0)
				result += "\n";
			int lineLength = 0;
			foreach (string word in lines[i].Split(' ')) {
				if (lineLength > 0 && lineLength + 1 + word.Length > width) {
					result += "\n";
					lineLength = 0;
				} else if (lineLength > 0) {
					result += " ";
					lineLength++;
				}
				result += word;
				lineLength += word.Length;
			}
		}
		return result;
	}

	/// <summary>
	/// A cosine made of straight lines: 1 at 0, -1 at pi, changing at a constant rate in between.
	/// </summary>
	public static float LinearCos(float angle) {
		float t = Mathf.Repeat(angle / (2f * Mathf.PI), 1f);
		return Mathf.Abs(t - 0.5f) * 4f - 1f;
	}

	/// <summary>
	/// Breaks a defeated boss apart: every sprite still shown on it is thrown out as Debris (if that
	/// type is registered) and hidden, and the animator stops.
	/// </summary>
	public static void DismantleBoss(GameObject boss, Animator animator) {
		animator.enabled = false;
		foreach (SpriteRenderer part in boss.GetComponentsInChildren<SpriteRenderer>()) {
			if (!part.enabled || part.sprite == null)
				continue;
			if (FindObjectType("Debris") > -1) {
				Debris debris = (Debris)CreateStageObject(Debris.classID, part.transform.position.x, part.transform.position.y);
				debris.velocity = new Vector2(Random.Range(-8f, 8f), Random.Range(8f, 16f));
				debris.gravityStrength = -0.7f;
				debris.debrisSprite = part.sprite;
			}
			part.enabled = false;
		}
	}
}
