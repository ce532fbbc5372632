using UnityEngine;

/// <summary>
/// A ring drawn with line that grows from its centre to maxRadius and then returns to the pool.
/// With spawnCrystals set (the crystal ring item) every enemy projectile the ring passes over is
/// turned into a crystal.
/// </summary>
public class LinePulse : FPBaseObject {

	public static int classID = -1;

	[HideInInspector]
	public LineRenderer line;
	[HideInInspector]
	public float maxRadius = 200;
	[HideInInspector]
	public bool spawnCrystals;

	float radius = 0;
	private int segments = 32;

	// Use this for initialization
	new void Start () {

		line = GetComponent<LineRenderer>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 16);
		this.objectID = classID;

		// The template stays inactive; instances come from CreateStageObject.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Creators set these after this call; the defaults are a thin 200 unit pulse.
		maxRadius = 200;
		spawnCrystals = false;
		line.startWidth = 2;
		line.endWidth = 2;
		radius = 0;

		line.positionCount = segments + 1;
		DrawRing();
	}

	// Update is called once per frame
	void Update () {

		// Reaches maxRadius in 30 units of time.
		radius = Mathf.Min(radius + (maxRadius / 30) * FPStage.deltaTime, maxRadius);
		DrawRing();

		if (spawnCrystals) {
			CrystalCheck();
		}

		if (radius >= maxRadius) {
			FPStage.DestroyStageObject(this);
		}
	}

	void DrawRing() {
		// The last point closes the ring on the first.
		for (int i = 0; i <= segments; i++) {
			float rads = Mathf.Deg2Rad * (i * (360f / segments));
			line.SetPosition(i, new Vector3(position.x + Mathf.Cos(rads) * radius, position.y + Mathf.Sin(rads) * radius, transform.position.z));
		}
	}

	void CrystalCheck() {
		if (FPStage.FindObjectType("ProjectileBasic") > -1 && FPStage.FindObjectType("ItemCrystal") > -1) {
			// Projectiles of the nearest player's faction are spared.
			FPPlayer player = FPStage.FindNearestPlayer(this, 100000);
			if (player == null) {
				return;
			}

			FPBaseObject obj = null;
			while (FPStage.ForEach(ProjectileBasic.classID, ref obj)) {
				ProjectileBasic projectile = (ProjectileBasic)obj;
				if (projectile.faction != player.faction && Vector2.Distance(position, projectile.position) <= radius) {
					ItemCrystal crystal = (ItemCrystal)FPStage.CreateStageObject(ItemCrystal.classID, projectile.position.x, projectile.position.y);
					crystal.state = crystal.State_ReleasedInAir;
					FPStage.CreateStageObject(Sparkle.classID, projectile.position.x, projectile.position.y);
					FPStage.DestroyStageObject(projectile);
				}
			}
		}
	}
}
