using UnityEngine;

/// <summary>
/// Records the stage checkpoint when a player passes it in the direction checkpointType allows, so a
/// KO reload or "Return to checkpoint" restarts here with the player's crystals, cores and lives.
/// </summary>
public class FPCheckpoint : FPBaseObject {

	public static int classID = -1;

	public FPCheckpointType checkpointType;
	// The band a player must be inside, as offsets from the checkpoint.
	public FPHitBox hbTouch;
	public AudioClip sfxCheckpoint;
	[HideInInspector]
	public bool activated = false;
	// NaN until the first frame, so a player already past the checkpoint does not count as passing.
	float lastPlayerX = float.NaN;

	new void Start () {
		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
		activationMode = FPActivationMode.ALWAYS_ACTIVE;
	}

	void Update () {
		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID, ref player)) {
			FPPlayer fpPlayer = (FPPlayer)player;
			if (fpPlayer.name != "Player 1") continue;

			// A pass is a change of side between two frames inside the band.
			bool passedRight = lastPlayerX < position.x && fpPlayer.position.x >= position.x;
			bool passedLeft = lastPlayerX > position.x && fpPlayer.position.x <= position.x;
			lastPlayerX = fpPlayer.position.x;

			if (activated || !FPCollision.CheckAABB(this, hbTouch, fpPlayer, fpPlayer.hbTouch)) continue;
			if ((passedRight && checkpointType != FPCheckpointType.LEFT) || (passedLeft && checkpointType != FPCheckpointType.RIGHT)) {
				activated = true;
				FPStage.checkpointEnabled = true;
				FPStage.checkpointPos = position;
				FPStage.checkpointTotalCrystals = fpPlayer.totalCrystals;
				FPStage.checkpointCores = fpPlayer.cores;
				if (sfxCheckpoint != null) FPAudio.PlaySfx(sfxCheckpoint);
			}
		}
	}
}
