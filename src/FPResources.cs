/*
 * Loads shared materials, animator controllers and child sprite prefabs from Resources into static
 * arrays during Awake, so other code can index them with the constants below. Array sizes match
 * the index constants: 6, 3 and 3. A new entry needs both a larger array and a new constant.
 */
using UnityEngine;

public class FPResources : MonoBehaviour {

	/// <summary>
	/// Static, so each FPResources instance's Awake refills the same slots.
	/// </summary>
	public static Material[] material = new Material[6];
	public static RuntimeAnimatorController[] animator = new RuntimeAnimatorController[3];
	public static FPChildSprite[] childSprite = new FPChildSprite[3];
	public const int MATERIAL_DEFAULT = 0;
	public const int MATERIAL_FLASH = 1;
	public const int MATERIAL_PLAYERHIT = 2;
	public const int MATERIAL_PLAYERHIT2 = 3;
	public const int MATERIAL_LOWFLASH = 4;
	public const int MATERIAL_ADD = 5;
	public const int ANIMATOR_CAROL = 0;
	public const int ANIMATOR_BIKECAROL = 1;
	public const int ANIMATOR_BIGWAVE = 2;
	public const int CHILDSPRITE_ICEBLOCK = 0;
	public const int CHILDSPRITE_ICEBLOCKBACK = 1;
	public const int CHILDSPRITE_RUNE = 2;
	public const int ELEMENT_WOOD = 0;
	public const int ELEMENT_EARTH = 1;
	public const int ELEMENT_WATER = 2;
	public const int ELEMENT_FIRE = 3;
	public const int ELEMENT_METAL = 4;
	public const int LANGUAGE_NONE = 0;
	public const int LANGUAGE_ENGLISH = 1;
	

	void Awake() {
		
		// Resources.Load returns null when no asset of that name and type exists, leaving the slot
		// null.
		material[MATERIAL_DEFAULT] = Resources.Load<Material>("MatDefault");

		material[MATERIAL_FLASH] = Resources.Load<Material>("MatFlash");
		material[MATERIAL_PLAYERHIT] = Resources.Load<Material>("MatPlayerHit");
		material[MATERIAL_PLAYERHIT2] = Resources.Load<Material>("MatPlayerHit2");
		
		material[MATERIAL_LOWFLASH] = Resources.Load<Material>("MatLowFlash");
		
		material[MATERIAL_ADD] = Resources.Load<Material>("MatAdd");
		
		// Controllers are loaded untyped and cast with as, so an asset of another type yields null
		// rather than throwing.
		animator[ANIMATOR_CAROL] = Resources.Load("Carol Animator") as RuntimeAnimatorController;
		animator[ANIMATOR_BIKECAROL] = Resources.Load("Carol Bike Animator") as RuntimeAnimatorController;
		animator[ANIMATOR_BIGWAVE] = Resources.Load("BigWave") as RuntimeAnimatorController;

		childSprite[CHILDSPRITE_ICEBLOCK] = Resources.Load<FPChildSprite>("IceBlock");
		childSprite[CHILDSPRITE_ICEBLOCKBACK] = Resources.Load<FPChildSprite>("IceBlockBack");
		childSprite[CHILDSPRITE_RUNE] = Resources.Load<FPChildSprite>("Rune");
	}
}
