using UnityEngine;

/// <summary>
/// A short flash where something pops or lands. SetType picks the element of the burst from a
/// projectile's explode type; creators may stretch it through scale after creation.
/// </summary>
public class WhiteBurst : FPBaseObject {

	public static int classID = -1;

	Animator animator;

	// Use this for initialization
	new void Start () {

		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name, 32);
		this.objectID = classID;

		// The template stays inactive; instances come from CreateStageObject.
		gameObject.SetActive(false);
	}

	public override void ObjectCreated() {
		activationMode = FPActivationMode.ALWAYS_ACTIVE;

		// Some creators stretch the burst, so a reused one starts at normal size.
		scale = new Vector3(1, 1, 1);

		animator.Play("WhiteBurst", -1, 0);
	}

	public void SetType(FPExplodeType explodeType) {
		switch (explodeType) {
			case FPExplodeType.WOODBURST:
				animator.Play("WoodBurst", -1, 0);
				break;
			case FPExplodeType.EARTHBURST:
				animator.Play("EarthBurst", -1, 0);
				break;
			case FPExplodeType.WATERBURST:
				animator.Play("WaterBurst", -1, 0);
				break;
			case FPExplodeType.FIREBURST:
				animator.Play("FireBurst", -1, 0);
				break;
			case FPExplodeType.METALBURST:
				animator.Play("MetalBurst", -1, 0);
				break;
			case FPExplodeType.ICEWALL:
				animator.Play("IceBurst", -1, 0);
				break;
			default:
				animator.Play("WhiteBurst", -1, 0);
				break;
		}
	}

	// Update is called once per frame
	void Update () {

		if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
			FPStage.DestroyStageObject(this);
		}
	}
}
