/*
 * Spawns the playable character at this object's position when the scene starts. It uses either
 * the debug character with inspector-set powerups and potions, or the character, powerups and
 * potions from the save, and then hands the player to FPSaveManager.StageStart.
 */
using UnityEngine;

public class PlayerSpawnPoint : MonoBehaviour
{
    [Header("Spawn Point Settings")]
    public string playerName;

    public AudioClip[] characterMusic;

    [Header("Character Debugging")]
    public bool enableDebug;
    public FPCharacterID character;
    public FPPowerup[] powerups;
    public int[] potions;

    FPPlayer player;

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0, 1);
        // Draws a 48 by 64 box to mark the spawn point in the editor.
        Gizmos.DrawCube(transform.position, new Vector3(48, 64, 1));
    }

    void Start()
    {
        if (enableDebug) //Start the level with a specified character
        {
            // The character value, cast to int, indexes both FPStage.player and characterMusic, so
            // both need an entry for each character that can be chosen.
            player = Instantiate(FPStage.player[(int)character]);
            player.powerups = powerups;
            player.potions = potions;

            // Music changes only when the chosen character has a non-null clip.
            if (characterMusic[(int)character] != null)
            {
                FPAudio.PlayMusic(characterMusic[(int)character]);
            }
        }
        else //Start the level with the character in the current save
        {
            player = Instantiate(FPStage.player[(int)FPSaveManager.character]);
            player.powerups = FPSaveManager.powerups;
            player.potions = FPSaveManager.activePotions;

            if (characterMusic[(int)FPSaveManager.character] != null)
            {
                FPAudio.PlayMusic(characterMusic[(int)FPSaveManager.character]);
            }
        }

        // The name and position are set before StageStart receives the player.
        player.name = playerName;
        player.transform.position = transform.position;

        FPSaveManager.StageStart(player);
    }

    void Update()
    {
       
    }
}
