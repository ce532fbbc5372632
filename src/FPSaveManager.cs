/*
 * Keeps game progress, settings and the player's in-stage state in static fields, with one
 * component instance kept alive across scenes. Awake loads settings from PlayerPrefs and applies
 * the window size. For the first instance only, it then reads the current slot's binary save into
 * the statics through PlayerData, whose type names SaveDataBinder checks. Before a restart,
 * knock-out or scene change, the Local_ methods copy the live player and stage timer into the
 * statics, and StageStart copies them back when a checkpoint-enabled stage begins. Static helpers
 * also supply item names, descriptions and bonus fractions, and handle crystal pickups and extra
 * stocks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

/// <summary>
/// Binary-serialized snapshot of one save slot. SaveToFile fills it from the static fields and
/// LoadFromFile copies it back. The array lengths set here are only initial values, since both
/// methods replace the arrays with the static ones or the loaded ones.
/// </summary>
[System.Serializable]
class PlayerData
{
	public float versionID;
	public FPGameMode gameMode;
	public int totalCrystals;
	public int totalCores;
	public int totalGoldGems;
	public float playTime;
	public int[] timeRecord = new int[30];
	public int[] challengeRecord = new int[99];
	public bool[] badges;
	/// <summary>
	/// Filled from the static collectedPowerups on save and copied back into collectedPowerups on
	/// load, not into the static inventory field.
	/// </summary>
	public bool[] inventory = new bool[50];
	public int lastMapLocation;
	public int[] storyFlag;
	public bool[] arenaUnlock = new bool[30];
	/// <summary>
	/// SaveToFile and LoadFromFile do not copy photosTaken to or from the static state.
	/// </summary>
	public bool[] photosTaken = new bool[60];
}

/// <summary>
/// Has no fields and is not used by the save or prefs code here; settings go through PlayerPrefs
/// instead.
/// </summary>
[System.Serializable]
class SettingsData
{
}

/// <summary>
/// Limits which types BinaryFormatter may create while reading a save to PlayerData and FPGameMode
/// by full name, plus any resolvable primitive or array of primitives. Any other name, or a name
/// that does not resolve, throws SerializationException. LoadFromFile does not catch it, so it
/// propagates to the caller.
/// </summary>
sealed class SaveDataBinder : SerializationBinder
{
	public override System.Type BindToType(string assemblyName, string typeName)
	{
		if (typeName == typeof(PlayerData).FullName) return typeof(PlayerData);
		if (typeName == typeof(FPGameMode).FullName) return typeof(FPGameMode);

		// The false argument makes an unresolvable name return null instead of throwing, so it
		// reaches the exception below with the save's own type name in the message.
		var type = System.Type.GetType(typeName + ", " + assemblyName, false);
		// Admits, for example, System.Single for versionID and System.Int32[] or System.Boolean[]
		// for the record arrays; strings and other reference types are refused.
		if (type != null && (type.IsPrimitive || (type.IsArray && type.GetElementType().IsPrimitive))) return type;

		throw new SerializationException("Unexpected type in save file: " + typeName);
	}
}


/// <summary>
/// The first instance becomes currentSave and survives scene loads. All game data lives in static
/// fields, so every instance reads and writes the same values.
/// </summary>
public class FPSaveManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; later instances compare against it and destroy themselves.
	/// </summary>
	public static FPSaveManager currentSave;
	/// <summary>
	/// Player whose state StageStart restores and the Local_ methods read; each of those methods
	/// reassigns it.
	/// </summary>
	public static FPPlayer targetPlayer = null;
	/// <summary>
	/// versionID is written into each save and overwritten by the value read from a loaded file.
	/// </summary>
	[Header("Global Variables")]
	public static float versionID = 1.0F;
	// Settings
	public static float volumeSfx = 0.5F;
	public static float volumeMusic = 0.5F;
	public static float volumeVoices = 1.0F;
	/// <summary>
	/// Passed to SetResolution: 1 to 3 pick a windowed multiple of 640 by 360, and 4 picks
	/// fullscreen.
	/// </summary>
	public static int screenSize = 2;
	public static int screenFiltering = 0;
	public static int autoZoom = 1;
	public static int targetFPS = 300;
	// Data
	public static int fileSlot = 1;
	public static FPGameMode gameMode;
	public static int currentLanguage;
	public static int totalCrystals;
	public static int totalGoldGems;
	public static int totalCores;
	public static float playTime;
	public static int[] timeRecord = new int[30];
	public static int[] challengeRecord = new int[99];
	public static bool[] badges;
	public static bool[] inventory = new bool[50];
	public static int lastMapLocation;
	public static int[] storyFlag;
	public static bool[] arenaUnlock = new bool[30];
	public static int currentArenaChallenge;

	[Header("Player Variables")]
	public static FPCharacterID character;
	/// <summary>
	/// StageStart only applies a value of zero or more, so a negative value leaves the player's own
	/// starting health in place.
	/// </summary>
	public static float health = -1;	// Must be negative;
	public static float energy;
	public static int stageCrystals;
	public static int stageTotalCrystals;
	public static int stageCores;
	public static int lives;
	public static int shieldID;
	public static int shieldHealth;
	public static bool hasSpecialItem;
	/// <summary>
	/// Equipped items scanned by PowerupEquipped, which needs this array non-null; Awake creates
	/// three slots if it is still null.
	/// </summary>
	public static FPPowerup[] powerups;
	/// <summary>
	/// Eight counts, one per POTION_ constant. For BOTTLE_BOOSTER, GetItemBonus subtracts 0.02 for
	/// every unit across all slots.
	/// </summary>
	public static int[] activePotions = new int[8];
	/// <summary>
	/// The values 0 to 7 match the eight slots of activePotions and are the cases of
	/// GetPotionDescription(int).
	/// </summary>
	[Header("Potion References")]
	public const int POTION_EXTRA_STOCK = 0;
	public const int POTION_STRONG_REVIVALS = 1;
	public const int POTION_CHEAPER_STOCKS = 2;
	public const int POTION_REGENERATION = 3;
	public const int POTION_ATTACK_UP = 4;
	public const int POTION_STRONG_SHIELDS = 5;
	public const int POTION_SPEED_UP = 6;
	public const int POTION_JUMP_UP = 7;

	// Stage Items
	public static byte milliSeconds;
	public static byte seconds;
	public static byte minutes;
	/// <summary>
	/// Saved and loaded as PlayerData.inventory.
	/// </summary>
	public static bool[] collectedPowerups = new bool[50];
	/// <summary>
	/// After a Local_ call this holds the same array object as FPStage.currentStage.collectedItems,
	/// because arrays are assigned by reference; StageStart hands that same object back.
	/// </summary>
	public static bool[] collectedItems;

	[Header("Game Over Variables")]
	public static string previousStage;
	public static Vector2 previousCheckpointPos;
	public static string previousBoss;

	/// <summary>
	/// The MENU_ARENA group reuses the values 0 to 3 of the first group, so a menuToLoad value
	/// alone does not say which group it came from.
	/// </summary>
	[Header("Menu System Variables")]
	public static int menuToLoad;
	public const int MENU_BOOTUP = 0;
	public const int MENU_CONTINUE = 1;
	public const int MENU_MAIN = 2;
	public const int MENU_MAIN_NOMUSIC = 3;
	public const int MENU_ARENA = 0;
	public const int MENU_ARENA_CHALLENGE = 1;
	public const int MENU_ARENA_BOSS = 2;
	public const int MENU_ARENA_HOMERUN = 3;
	public const int MENU_ARENA_RACE = 4;


	/// <summary>
	/// Gives the object a visible black 48 by 48 box in the editor scene view.
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.0F, 0.0F, 0.0F);
		Gizmos.DrawCube(transform.position, new Vector3(48.0F, 48.0F, 1.0F));
	}

	/// <summary>
	/// Runs on every instance, so a duplicate still loads prefs and applies the resolution before
	/// it is destroyed.
	/// </summary>
	void Awake()
	{
		LoadPrefs();
		SetResolution(screenSize);
		Cursor.visible = false;

		// Creates the record arrays and three power-up slots if they are still null; LoadFromFile
		// below may then replace the record arrays with those from the file.
		if (timeRecord == null) timeRecord = new int[30];
		if (challengeRecord == null) challengeRecord = new int[99];
		if (powerups == null) powerups = new FPPowerup[3];

		if (currentSave == null)
		{
			// Keeps this object across scene loads. Awake reads the save file only for this first
			// instance.
			DontDestroyOnLoad(gameObject);
			currentSave = this;
			LoadFromFile(fileSlot);
		}
		else if (currentSave != this)
		{
			// A second manager placed in a later scene removes itself, leaving currentSave in
			// place.
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Restores the state stored by a Local_ method into the new player and stage, but only when
	/// FPStage.checkpointEnabled is true; otherwise the player keeps its own start values. Expects
	/// FPStage.currentStage to be set already.
	/// </summary>
	public static void StageStart(FPPlayer p)
	{
		if (FPStage.checkpointEnabled == true)
		{
			targetPlayer = p;

			if (targetPlayer != null)
			{
				// Skipped while health is negative, as with its start value of -1.
				if (health >= 0) targetPlayer.health = health;
				targetPlayer.energy = energy;
				targetPlayer.crystals = stageCrystals;
				targetPlayer.cores = stageCores;
				targetPlayer.totalCrystals = stageTotalCrystals;
				targetPlayer.lives = lives;
				targetPlayer.shieldID = shieldID;
				targetPlayer.shieldHealth = shieldHealth;
				targetPlayer.hasSpecialItem = hasSpecialItem;
			}

			// The timer and collected items are restored even when p is null.
			FPStage.currentStage.milliSeconds = milliSeconds;
			FPStage.currentStage.seconds = seconds;
			FPStage.currentStage.minutes = minutes;
			FPStage.currentStage.collectedItems = collectedItems;
		}
	}

	/// <summary>
	/// This setter and the two below only store the value; SavePrefs has to be called for it to
	/// persist.
	/// </summary>
	public static void SetVolumeSfx(float v)
	{
		volumeSfx = v;
	}

	public static void SetVolumeMusic(float v)
	{
		volumeMusic = v;
	}

	public static void SetVolumeVoices(float v)
	{
		volumeVoices = v;
	}

	/// <summary>
	/// Maps a size setting to a window. Values 1 to 3 give a window of r*640 by r*360, so 2 gives
	/// 1280 by 720. A value of 4 switches to fullscreen at the current Screen size, and any other
	/// value leaves the mode unchanged. In every case the screen size is then stored in FPStage.
	/// </summary>
	public static void SetResolution(int r)
	{
		if (r > 0 && r < 4)
		{
			Screen.SetResolution(r * 640, r * 360, false);
		}
		else if (r == 4)
		{
			Screen.SetResolution(Screen.width, Screen.height, true);
		}

		FPStage.lastScreenWidth = Screen.width;
		FPStage.lastScreenHeight = Screen.height;
	}

	/// <summary>
	/// Sets a window of an exact size and records it in FPStage like the other overload.
	/// </summary>
	public static void SetResolution(int width, int height)
	{
		Screen.SetResolution(width, height, false);
		FPStage.lastScreenWidth = Screen.width;
		FPStage.lastScreenHeight = Screen.height;
	}

	/// <summary>
	/// Display name for each power-up; NONE and any value not listed give an empty string.
	/// </summary>
	public static string GetItemName(FPPowerup item)
	{
		switch (item)
		{
			case FPPowerup.NONE:
				return string.Empty;

			// Displayed names do not always follow the enum name, as here and for EASY_GUARDING,
			// STOCK_DRAIN, ENEMY_GUARDING, SPEED_UP and JUMP_UP, so search by enum value.
			case FPPowerup.RANDOM:
				return "Alchemical Burst";

			case FPPowerup.EXTRA_STOCK:
				return "Extra Stock";

			case FPPowerup.CHEAPER_STOCKS:
				return "Cheaper Stocks";

			case FPPowerup.REGENERATION:
				return "Regeneration";

			case FPPowerup.STRONG_REVIVALS:
				return "Strong Revivals";

			case FPPowerup.EASY_GUARDING:
				return "Auto Guarding";

			case FPPowerup.MAX_LIFE_UP:
				return "Max Life Up";

			case FPPowerup.MINUS_STOCK:
				return "Minus Stock";

			case FPPowerup.PRICY_STOCKS:
				return "Pricy Stocks";

			case FPPowerup.MAX_LIFE_DOWN:
				return "Max Life Down";

			case FPPowerup.MORE_PETALS:
				return "Crystals To Petals";

			case FPPowerup.POWERUP_START:
				return "Motorcycle Start";

			case FPPowerup.WOOD_CHARM:
				return "Wood Charm";

			case FPPowerup.EARTH_CHARM:
				return "Earth Charm";

			case FPPowerup.WATER_CHARM:
				return "Water Charm";

			case FPPowerup.FIRE_CHARM:
				return "Fire Charm";

			case FPPowerup.METAL_CHARM:
				return "Metal Charm";

			case FPPowerup.MIRROR_LENS:
				return "Mirror Lens";

			case FPPowerup.PAYBACK_RING:
				return "Payback Ring";

			case FPPowerup.STOCK_DRAIN:
				return "No Stocks";

			case FPPowerup.EXPENSIVE_STOCKS:
				return "Expensive Stocks";

			case FPPowerup.DOUBLE_DAMAGE:
				return "Double Damage";

			case FPPowerup.NO_REVIVALS:
				return "No Revivals";

			case FPPowerup.NO_GUARDING:
				return "No Guarding";

			case FPPowerup.NO_PETALS:
				return "No Petals";

			case FPPowerup.TIME_LIMIT:
				return "Time Limit";

			case FPPowerup.ONE_HIT_KO:
				return "One Hit KO";

			case FPPowerup.ENEMY_GUARDING:
				return "Enemy Armor";

			case FPPowerup.ITEMS_TO_BOMBS:
				return "Items To Bombs";

			case FPPowerup.GEM_BOOSTER:
				return "Gem Booster";

			case FPPowerup.STORY_MODE:
				return "Story Book";

			case FPPowerup.STRONG_SHIELDS:
				return "Strong Shields";

			case FPPowerup.BOTTLE_BOOSTER:
				return "Bottle Booster";

			case FPPowerup.ATTACK_UP:
				return "Attack Up";

			case FPPowerup.SPEED_UP:
				return "Accelerator";

			case FPPowerup.JUMP_UP:
				return "Super Feather";

			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Item help text; NONE has no case and falls through to the empty default.
	/// </summary>
	public static string GetItemDescription(FPPowerup item)
	{
		switch (item)
		{
			case FPPowerup.RANDOM:
				return "Increases your crystal bonus by 10%. It has a random side effect that can be good, bad, or nothing.";

			case FPPowerup.EXTRA_STOCK:
				return "You begin the stage with one extra stock.";

			case FPPowerup.CHEAPER_STOCKS:
				return "Reduces the number of crystals you need for a stock by 50.";

			case FPPowerup.REGENERATION:
				return "Your life meter recovers half a petal every 10 seconds.";

			case FPPowerup.STRONG_REVIVALS:
				return "You recover 4 life petals when reviving.";

			case FPPowerup.EASY_GUARDING:
				return "You automatically guard against attacks if possible.";

			case FPPowerup.MAX_LIFE_UP:
				return "Increases your maximum number of life petals by one.";

			case FPPowerup.MINUS_STOCK:
				return "Reduces your number of stocks by one.";

			case FPPowerup.PRICY_STOCKS:
				return "You need an extra 50 crystals for each stock.";

			case FPPowerup.MAX_LIFE_DOWN:
				return "Reduces your maximum number of life petals by one.";

			case FPPowerup.MORE_PETALS:
				return "Transforms all crystal flowers in the stage into life flowers.";

			case FPPowerup.POWERUP_START:
				return "Carol begins the stage with her motorcycle.";

			case FPPowerup.WOOD_CHARM:
				return "Transforms all shield crystals into Wood. You also start with a Wood shield.";

			case FPPowerup.EARTH_CHARM:
				return "Transforms all shield crystals into Earth. You also start with an Earth shield.";

			case FPPowerup.WATER_CHARM:
				return "Transforms all shield crystals into Water. You also start with a Water shield.";

			case FPPowerup.FIRE_CHARM:
				return "Transforms all shield crystals into Fire. You also start with a Fire shield.";

			case FPPowerup.METAL_CHARM:
				return "Transforms all shield crystals into Metal. You also start with a Metal shield.";

			case FPPowerup.MIRROR_LENS:
				return "The entire stage is flipped from right to left.";

			case FPPowerup.PAYBACK_RING:
				return "Your attack power increases when you have no stocks left.";

			case FPPowerup.STOCK_DRAIN:
				return "You begin the stage with no stocks.";

			case FPPowerup.EXPENSIVE_STOCKS:
				return "Increases the number of crystals you need for a stock by 100.";

			case FPPowerup.DOUBLE_DAMAGE:
				return "You take double damage from attacks.";

			case FPPowerup.NO_REVIVALS:
				return "You cannot revive after being knocked down.";

			case FPPowerup.NO_GUARDING:
				return "Guarding does not protect you from harm.";

			case FPPowerup.NO_PETALS:
				return "All life petals are transformed into crystals, making it much harder to heal damage.";

			case FPPowerup.TIME_LIMIT:
				return "A countdown timer appears. If it runs out, you receive no crystal bonus.";

			case FPPowerup.ONE_HIT_KO:
				return "You always have an empty life meter.";

			case FPPowerup.ENEMY_GUARDING:
				return "All enemies have twice as much vitality.";

			case FPPowerup.ITEMS_TO_BOMBS:
				return "All item containers are transformed into bombs.";

			case FPPowerup.GEM_BOOSTER:
				return "Increases your crystal bonus by 10%.";

			case FPPowerup.STORY_MODE:
				return "This item makes the game as easy as possible. Recommended if you just want to enjoy the story.";

			case FPPowerup.STRONG_SHIELDS:
				return "Shields will protect you for 2 seconds when hit instead of 0.5 seconds.";

			case FPPowerup.BOTTLE_BOOSTER:
				return "Fills empty space in your bottle with bonus crystals, up to 20% for an empty bottle.";

			case FPPowerup.ATTACK_UP:
				return "Increases the damage of your physical attacks by 20%.";

			case FPPowerup.SPEED_UP:
				return "Increases your maximum running speed on flat ground by 30%.";

			case FPPowerup.JUMP_UP:
				return "Increases jumping power by 20%.";

			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Text for the eight potion kinds, keyed by FPPowerup; other values give an empty string. It
	/// holds the same texts as the int overload, so a change in one is not seen through the other.
	/// </summary>
	public static string GetPotionDescription(FPPowerup item)
	{
		switch (item)
		{
			case FPPowerup.EXTRA_STOCK:
				return "You begin the stage with 25% towards your next stock. 4 units gives you an extra stock.";
			
			case FPPowerup.STRONG_REVIVALS:
				return "Increases the number of life petals you recover when reviving by 0.5.";

			case FPPowerup.CHEAPER_STOCKS:
				return "Reduces the number of crystals you need for a stock by 15.";

			case FPPowerup.REGENERATION:
				return "Increases life petal regeneration by 0.25 petals. Regeneration occurs every 10 seconds.";

			case FPPowerup.ATTACK_UP:
				return "Increases the damage of your physical attacks by 4%.";

			case FPPowerup.STRONG_SHIELDS:
				return "Increases shield invulnerability time by 0.2 seconds.";

			case FPPowerup.SPEED_UP:
				return "Increases your maximum running speed on flat ground by 5%.";

			case FPPowerup.JUMP_UP:
				return "Increases jumping power by 4%.";
			
			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Same texts keyed by the POTION_ slot numbers 0 to 7; other numbers give an empty string.
	/// </summary>
	public static string GetPotionDescription(int item)
	{
		switch (item)
		{
			case POTION_EXTRA_STOCK:
				return "You begin the stage with 25% towards your next stock. 4 units gives you an extra stock.";

			case POTION_STRONG_REVIVALS:
				return "Increases the number of life petals you recover when reviving by 0.5.";

			case POTION_CHEAPER_STOCKS:
				return "Reduces the number of crystals you need for a stock by 15.";

			case POTION_REGENERATION:
				return "Increases life petal regeneration by 0.25 petals. Regeneration occurs every 10 seconds.";

			case POTION_ATTACK_UP:
				return "Increases the damage of your physical attacks by 4%.";

			case POTION_STRONG_SHIELDS:
				return "Increases shield invulnerability time by 0.2 seconds.";

			case POTION_SPEED_UP:
				return "Increases your maximum running speed on flat ground by 5%.";

			case POTION_JUMP_UP:
				return "Increases jumping power by 4%.";

			default:
				return string.Empty;
		}
	}

	/// <summary>
	/// Returns the fraction an item adds to the bonus, so 0.1 for GEM_BOOSTER matches the 10% in
	/// its description. Items without a listed case return 0.
	/// </summary>
	public static float GetItemBonus(FPPowerup item)
	{
		switch (item)
		{
			case FPPowerup.NONE:
				return 0;

			case FPPowerup.RANDOM:
				return 0;

			case FPPowerup.EXTRA_STOCK:
				return 0;

			case FPPowerup.CHEAPER_STOCKS:
				return 0;

			case FPPowerup.REGENERATION:
				return 0;

			case FPPowerup.STRONG_REVIVALS:
				return 0;

			case FPPowerup.EASY_GUARDING:
				return 0;

			case FPPowerup.MAX_LIFE_UP:
				return 0;

			case FPPowerup.MINUS_STOCK:
				return 0;

			case FPPowerup.PRICY_STOCKS:
				return 0;

			case FPPowerup.MAX_LIFE_DOWN:
				return 0;

			case FPPowerup.MORE_PETALS:
				return 0;

			case FPPowerup.POWERUP_START:
				return 0;

			case FPPowerup.WOOD_CHARM:
				return 0;

			case FPPowerup.EARTH_CHARM:
				return 0;

			case FPPowerup.WATER_CHARM:
				return 0;

			case FPPowerup.FIRE_CHARM:
				return 0;

			case FPPowerup.METAL_CHARM:
				return 0;

			case FPPowerup.MIRROR_LENS:
				return 0.1F;

			case FPPowerup.PAYBACK_RING:
				return 0;

			case FPPowerup.STOCK_DRAIN:
				return 0.25F;

			case FPPowerup.EXPENSIVE_STOCKS:
				return 0.2F;

			case FPPowerup.DOUBLE_DAMAGE:
				// With ONE_HIT_KO equipped, DOUBLE_DAMAGE adds 0 instead of 0.25; ONE_HIT_KO
				// itself returns 1.0.
				if (PowerupEquipped(FPPowerup.ONE_HIT_KO) == true) return 0;
				return 0.25F;

			case FPPowerup.NO_REVIVALS:
				return 0.25F;

			case FPPowerup.NO_GUARDING:
				return 0.2F;

			case FPPowerup.NO_PETALS:
				// Same rule for NO_PETALS: 0 instead of 0.5 while ONE_HIT_KO is equipped.
				if (PowerupEquipped(FPPowerup.ONE_HIT_KO) == true) return 0;
				return 0.5F;

			case FPPowerup.TIME_LIMIT:
				return 0.25F;

			case FPPowerup.ONE_HIT_KO:
				return 1.0F;

			case FPPowerup.ENEMY_GUARDING:
				return 0.5F;

			case FPPowerup.ITEMS_TO_BOMBS:
				return 0.5F;

			case FPPowerup.GEM_BOOSTER:
				return 0.1F;

			case FPPowerup.STORY_MODE:
				return 0.0F;

			case FPPowerup.STRONG_SHIELDS:
				return 0;

			case FPPowerup.BOTTLE_BOOSTER:
				{
					// Starts at 0.2 and drops 0.02 for each potion unit summed over all eight
					// slots, floored at 0. For example, three units in total give 0.2 - 0.06 =
					// 0.14, and ten or more give 0.
					var result = 0.2F;

					for (var i = 0; i < activePotions.Length; i++)
					{
						result -= (activePotions[i] * 0.02F);
					}

					return Mathf.Max(result, 0);
				}

			case FPPowerup.ATTACK_UP:
				return 0;

			case FPPowerup.SPEED_UP:
				return 0;

			case FPPowerup.JUMP_UP:
				return 0;

			default:
				return 0;
		}
	}

	/// <summary>
	/// Handles one crystal pickup for the given player; this parameter is used, not the static
	/// targetPlayer of the same name. crystals counts down to the next stock, while totalCrystals
	/// counts up to a cap of 9999.
	/// </summary>
	public static void AddCrystal(FPPlayer targetPlayer)
	{
		targetPlayer.crystals -= 1;

		if (targetPlayer.totalCrystals < 9999)
			targetPlayer.totalCrystals+= 1;

		// Each crystal also adds five times the player's energy recovery rate.
		targetPlayer.energy += (targetPlayer.energyRecoverRate * 5);

		// The counter only grows while a fire shield is up with health left, and any other pickup
		// resets it, so twenty pickups in a row under that shield are needed.
		if (targetPlayer.shieldID == FPPlayer.SHIELD_FIRE && targetPlayer.shieldHealth > 0)
		{
			targetPlayer.crystalsToPetalDrop++;
		}
		else
		{
			targetPlayer.crystalsToPetalDrop = 0;
		}

		if (targetPlayer.crystalsToPetalDrop >= 20)
		{
			targetPlayer.crystalsToPetalDrop = 0;
			// Spawns the petal at the player's position, already released and moving upward at 4.
			ItemPetal itemPetal = (ItemPetal)FPStage.CreateStageObject(ItemPetal.classID, targetPlayer.position.x, targetPlayer.position.y);
			itemPetal.state = itemPetal.State_Released;
			itemPetal.velocity.y = 4.0F;
		}
		// 1up
		if (targetPlayer.crystals < 1)
		{
			// When the countdown drops below 1 it restarts at extraLifeCost and one stock is
			// added, up to 9. The HUD effect, stars and jingle play even when lives are already 9.
			targetPlayer.crystals = targetPlayer.extraLifeCost;
			if (targetPlayer.lives < 9)
				targetPlayer.lives++;

			var bonus = (CrystalBonus)FPStage.CreateStageObject(CrystalBonus.classID, 292, -64);
			bonus.animator.Play("HUD_Add");
			bonus.duration = 40;

			// Two stars are attached to the player 180 degrees apart, both at distance 320 with
			// descend set.
			var star1 = (InvincibilityStar)FPStage.CreateStageObject(InvincibilityStar.classID, -100, -100);
			star1.parentObject = targetPlayer;
			star1.distance = 320;
			star1.descend = true;

			var star2 = (InvincibilityStar)FPStage.CreateStageObject(InvincibilityStar.classID, -100, -100);
			star2.parentObject = targetPlayer;
			star2.rotation = 180;
			star2.distance = 320;
			star2.descend = true;

			FPAudio.PlayJingle(FPAudio.JINGLE_1UP);
			FPAudio.currentJingle = FPAudio.JINGLE_1UP;
		}
	}

	/// <summary>
	/// Stores state for a restart from a checkpoint. Health and energy are kept, crystal totals and
	/// cores come from FPStage's checkpoint values, and the shield is cleared. Each call looks up
	/// the object named Player 1.
	/// </summary>
	public void Local_Restart()
	{
		targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();

		if (targetPlayer != null)
		{
			character = targetPlayer.characterID;

			// The motorcycle form is stored as plain Carol.
			if (character == FPCharacterID.BIKECAROL) character = FPCharacterID.CAROL;

			health = targetPlayer.health;
			energy = targetPlayer.energy;
			stageCrystals = targetPlayer.crystals;
			stageTotalCrystals = FPStage.checkpointTotalCrystals;
			stageCores = FPStage.checkpointCores;
			lives = targetPlayer.lives;
			shieldID = 0;
			shieldHealth = 0;
			hasSpecialItem = targetPlayer.hasSpecialItem;
		}

		// Runs whether or not a player component was found, and needs FPStage.currentStage.
		milliSeconds = FPStage.currentStage.milliSeconds;
		seconds = FPStage.currentStage.seconds;
		minutes = FPStage.currentStage.minutes;
		collectedItems = FPStage.currentStage.collectedItems;
	}

	/// <summary>
	/// Stores state for continuing after a knock-out: full health from healthMax, zero energy and
	/// no shield. It takes the player's current crystal counts, where Local_Restart takes the
	/// checkpoint totals. The character is stored as is, motorcycle form included.
	/// </summary>
	public void Local_KO()
	{
		targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();

		if (targetPlayer != null)
		{
			character = targetPlayer.characterID;
			health = targetPlayer.healthMax;
			energy = 0;
			stageCrystals = targetPlayer.crystals;
			stageTotalCrystals = targetPlayer.totalCrystals;
			stageCores = targetPlayer.cores;
			lives = targetPlayer.lives;
			shieldID = 0;
			shieldHealth = 0;
			hasSpecialItem = targetPlayer.hasSpecialItem;
		}

		milliSeconds = FPStage.currentStage.milliSeconds;
		seconds = FPStage.currentStage.seconds;
		minutes = FPStage.currentStage.minutes;
		collectedItems = FPStage.currentStage.collectedItems;
	}

	/// <summary>
	/// Carries the player's state into the next scene as it is. It is the only one of the three
	/// Local_ methods that keeps shieldID and shieldHealth.
	/// </summary>
	public void Local_SceneChange()
	{
		targetPlayer = GameObject.Find("Player 1").GetComponent<FPPlayer>();

		if (targetPlayer != null)
		{
			character = targetPlayer.characterID;
			health = targetPlayer.health;
			energy = targetPlayer.energy;
			stageCrystals = targetPlayer.crystals;
			stageTotalCrystals = targetPlayer.totalCrystals;
			stageCores = targetPlayer.cores;
			lives = targetPlayer.lives;
			shieldID = targetPlayer.shieldID;
			shieldHealth = targetPlayer.shieldHealth;
			hasSpecialItem = targetPlayer.hasSpecialItem;
		}

		milliSeconds = FPStage.currentStage.milliSeconds;
		seconds = FPStage.currentStage.seconds;
		minutes = FPStage.currentStage.minutes;
		collectedItems = FPStage.currentStage.collectedItems;
	}

	/// <summary>
	/// Linear scan of the equipped slots, returning true at the first match.
	/// </summary>
	public static bool PowerupEquipped(FPPowerup powerup)
	{
		for (int i = 0; i < powerups.Length; i++)
		{
			if (powerups[i] == powerup) return true;
		}

		return false;
	}

	/// <summary>
	/// Writes the progress statics to a file named after the slot number plus .sav in
	/// Application.persistentDataPath (slot 1 gives 1.sav), replacing any existing file. Settings
	/// are not included; they go through SavePrefs.
	/// </summary>
	public static void SaveToFile(int fileSlot)
	{
		var formatter = new BinaryFormatter();
		var file = File.Create(Application.persistentDataPath + "/" + fileSlot + ".sav");
		var data = new PlayerData();

		data.versionID = versionID;
		data.gameMode = gameMode;
		data.totalCrystals = totalCrystals;
		data.totalCores = totalCores;
		data.totalGoldGems = totalGoldGems;
		data.playTime = playTime;
		data.timeRecord = timeRecord;
		data.challengeRecord = challengeRecord;
		data.badges = badges;
		// Saves collectedPowerups under the inventory name; LoadFromFile maps it back the same
		// way.
		data.inventory = collectedPowerups;
		data.lastMapLocation = lastMapLocation;
		data.storyFlag = storyFlag;
		data.arenaUnlock = arenaUnlock;

		formatter.Serialize(file, data);
		file.Close();
	}

	/// <summary>
	/// Reads a slot written by SaveToFile; when no file exists, the statics keep their current
	/// values. The binder makes deserialization throw on any type outside PlayerData, FPGameMode
	/// and primitives, and that exception is not caught here.
	/// </summary>
	public static void LoadFromFile(int fileSlot)
	{
		if (File.Exists(Application.persistentDataPath + "/" + fileSlot + ".sav"))
		{
			var formatter = new BinaryFormatter();
			formatter.Binder = new SaveDataBinder();
			var file = File.Open(Application.persistentDataPath + "/" + fileSlot + ".sav", FileMode.Open);
			var data = (PlayerData)formatter.Deserialize(file);

			file.Close();

			// versionID is replaced by the file's value, so a later SaveToFile writes that value
			// back. The arrays are taken as loaded, with the lengths stored in the file.
			versionID = data.versionID;
			gameMode = data.gameMode;
			totalCrystals = data.totalCrystals;
			totalCores = data.totalCores;
			totalGoldGems = data.totalGoldGems;
			playTime = data.playTime;
			timeRecord = data.timeRecord;
			challengeRecord = data.challengeRecord;
			badges = data.badges;
			collectedPowerups = data.inventory;
			lastMapLocation = data.lastMapLocation;
			storyFlag = data.storyFlag;
			arenaUnlock = data.arenaUnlock;
		}
	}

	/// <summary>
	/// Stores settings in PlayerPrefs under fixed keys that LoadPrefs reads back; Save writes them
	/// out.
	/// </summary>
	public static void SavePrefs()
	{
		PlayerPrefs.SetFloat("Volume SFX", volumeSfx);
		PlayerPrefs.SetFloat("Volume Music", volumeMusic);
		PlayerPrefs.SetFloat("Volume Voices", volumeVoices);
		PlayerPrefs.SetInt("Screen Size", screenSize);
		PlayerPrefs.SetInt("Screen Filtering", screenFiltering);
		PlayerPrefs.SetInt("Auto Zoom", autoZoom);
		PlayerPrefs.SetInt("Frame Rate", targetFPS);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Missing keys fall back to the same defaults as the field initializers, so a first run
	/// behaves as if nothing were stored.
	/// </summary>
	public static void LoadPrefs()
	{
		volumeSfx = PlayerPrefs.GetFloat("Volume SFX", 0.5F);
		volumeMusic = PlayerPrefs.GetFloat("Volume Music", 0.5F);
		volumeVoices = PlayerPrefs.GetFloat("Volume Voices", 1.0F);
		screenSize = PlayerPrefs.GetInt("Screen Size", 2);
		screenFiltering = PlayerPrefs.GetInt("Screen Filtering", 0);
		autoZoom = PlayerPrefs.GetInt("Auto Zoom", 1);
		targetFPS = PlayerPrefs.GetInt("Frame Rate", 300);
	}
}
