/*
 * Simulates a sagging rope bridge. Start clones the segment prefabs and spaces them evenly across
 * ±width. Each Update then finds where a grounded player touches the bridge and builds a two-sided
 * sine sag that peaks under that player. Segments ease toward those heights. When animateOnStep is
 * set, each segment's sprite frame steps toward a target that is highest under the player. Start
 * must run before Update so the height and animFrame arrays match segments.
 */
using UnityEngine;

public class BridgeSpawner : FPBaseObject {



	public static int classID;
	public FPObjectState state;

	[Header("Bridge Settings")]
	public FPChildSprite[] segments;
	public float width;
	public float maxTension;

	[Header("Bridge Animation")]
	public bool animateOnStep;
	public Sprite[] frames;


	float[] height;
	int[] animFrame;

	float frameTimer;
	bool frameTimerReset;

	FPHitBox hbTouch;


    void OnDrawGizmos()
    {

		Vector3 begin = new Vector3();
		begin.z = 0;
		Vector3 end = new Vector3();
		end.z = 0;

		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

		Vector3 size = new Vector3();
		size.z = 0;
		Vector3 span =  new Vector3();
		span.z = 1;
		span.y = 32;
		span.x = width * 2;

		begin.y = this.transform.position.y;
		begin.x = this.transform.position.x;
		Gizmos.DrawWireCube(begin, span);

		if (segments.Length > 0)
		{
			for (int i = 0; i < segments.Length; i++)
			{
				if (segments[i] != null)
				{
					if (segments[i].GetComponent<BoxCollider2D>() != null)
					{
						float half = segments[i].GetComponent<BoxCollider2D>().size.x * 0.5f;
						Gizmos.DrawWireSphere(new Vector3(this.transform.position.x - width + (((float)i/(float)(segments.Length-1)) * width * 2), this.transform.position.y, this.transform.position.z), half);

					}
				}
			}
		}
		

	}

	void Start()
	{


		// The touch box spans the full bridge width and 100 units above and below the spawner, so
		// any player over the span can weigh it down.
		hbTouch.left = -width;
		hbTouch.top = 100;
		hbTouch.right = width;
		hbTouch.bottom = -100;
		hbTouch.enabled = true;

		height = new float[segments.Length];
		animFrame = new int[segments.Length];

		for (int i = 0; i < segments.Length; i++)
		{

			// Each prefab entry is replaced by its clone. xOffset spreads the clones linearly:
			// with width 100 and 5 segments they sit at -100, -50, 0, 50 and 100.
			segments[i] = GameObject.Instantiate(segments[i]);
			segments[i].parentObject = this;
			segments[i].xOffset = -width + (((float)i / (float)(segments.Length - 1)) * width * 2);
		}

		base.Start();

		classID = FPStage.RegisterObjectType(this.gameObject, this.GetType().Name);
		objectID = BridgeSpawner.classID;


	}

	void Update()
	{




		for (int i = 0; i < segments.Length; i++)
		{

			height[i] = 0;
		}

		float seCollider = segments[0].GetComponent<BoxCollider2D>().size.x;

		// -9999 marks "no player"; for a bridge far from that x, multiplierWeight below clamps to
		// 0 and the bridge flattens. If several grounded players touch it, the last one iterated
		// wins.
		float weight = -9999;

		FPBaseObject player = null;
		while (FPStage.ForEach(FPPlayer.classID, ref player))
		{
			FPPlayer playrr = (FPPlayer)player;
			if (FPCollision.CheckOOBB(this, hbTouch, player, playrr.hbTouch) && playrr.onGround)
			{
				weight = playrr.position.x;
			}
		}

		// weightDist counts segment widths from the right end to the player. With width 100 and a
		// segment collider of 20, a player at the centre gives |0 - 100| / 20 = 5, at the right
		// edge 0 and at the left edge 10. multiplierWeight is full maxTension at the centre and
		// falls linearly to 0 at either end.
		int weightDist = (int)Mathf.Max(Mathf.Min( Mathf.Abs((weight - position.x) - width) / seCollider, width * 2), 0);
		float multiplierWeight = maxTension * Mathf.Max(1.0f - Mathf.Abs(Mathf.Floor(weight - position.x) / width), 0); 

		float wstart = 0; 
		float wangle = 180;
		float weightAdd = 90f / (float)(weightDist);
		float tensionAdd = 90f / (float)(segments.Length - weightDist); 

		// Left part: the angle falls from 180 by 90/(N - weightDist), so the sag grows from 0 at
		// the left end toward the player. With 10 segments and weightDist 5, i = 0..4 get sin 0,
		// .31, .59, .81, .95 times -multiplierWeight.
		for (int i = 0; i < segments.Length - weightDist; i++)
		{

			height[i] = Mathf.Sin(wangle * 0.0174532925f) * -multiplierWeight;

			wangle -= tensionAdd;
		}

		// Right part mirrors this from the last segment inward, with 180 - wstart stepping by
		// 90/weightDist, so the two curves meet under the player.
		for (int i = 0; i < weightDist; i++)
		{
			height[Mathf.Max(segments.Length - i - 1, 0)] = Mathf.Sin((180 - wstart) * 0.0174532925f) * -multiplierWeight;

			wstart += weightAdd;
		}


		// frameTimer climbs to 5. The update that reaches 5 lets frames step once and sets
		// frameTimerReset, and the next update clears the timer, so frames step at most once per
		// cycle.
		if (frameTimer < 5)
		{
			frameTimer += FPStage.deltaTime;
		}
		else
		{
			if (frameTimerReset)
			{
				frameTimer = 0;
			}
		}
		// Offset the actual nodes by the amount of compression/tension they experience
		for (int i = 0; i < segments.Length; i++)
		{

			// Each update closes 20% of the gap to the target height, which smooths the sag.
			segments[i].yOffset += (height[i] - segments[i].yOffset) * 0.2f;
			if (animateOnStep)
			{
				// Segment N - weightDist - 1, under the player, targets the last frame, and each
				// segment away targets one frame lower. With 4 frames, 10 segments and weightDist
				// 5, segment 4 gets frame 3 and segments 3 and 5 get frame 2.
				int frame = Mathf.Max(Mathf.Min((frames.Length - 1) - Mathf.Abs(segments.Length - i - weightDist - 1), frames.Length - 1), 0);
				
				if (frameTimer >= 5) 
				{
					frameTimerReset = true;
					if (animFrame[i] > frame)
					{
						animFrame[i]--;
					}
					else if (animFrame[i] < frame)
					{
						animFrame[i]++;
					}

				}
				
				segments[i].childSprite.sprite = frames[animFrame[i]];
				
			}
		}


	}

}
