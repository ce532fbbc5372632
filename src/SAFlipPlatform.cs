/*
 * Opens and closes a platform from the shared stage platform timer, so platforms with the same
 * speed and offset stay in step. The open sound plays when the state changes to open, and the
 * close sound when it changes to closed.
 */
using UnityEngine;

public class SAFlipPlatform : FPBaseObject 
{
	public static int classID;

	[Header("Platform Settings")]
	public float retractSpeed = 3.0f;
	public float openDuration = 180.0f;
	public float retractOffset;

	[Header("Sfx Settings")]
	public AudioClip sfxOpen;
	public AudioClip sfxClose;

	bool isOpen;
	float spikeTimer;

	Animator animator;

	void Start()
	{
		animator = GetComponent<Animator>();

		base.Start();
		classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
		objectID = classID;
		gameObject.SetActive(false);
	}

	void Update()
	{
		// The timer works as a 0..360 cycle, and the last openDuration degrees of it are open. For
		// example, openDuration 180 is open for 180..360 and closed for 0..180.
		spikeTimer = (FPStage.platformTimer * retractSpeed + retractOffset) % 360.0f;
		if (spikeTimer >= 360.0f - openDuration && isOpen == false)
		{
			isOpen = true;
			FPAudio.PlayStaticSfx(sfxOpen);
		}
		else if (spikeTimer < 360.0f - openDuration && isOpen == true)
		{
			isOpen = false;
			FPAudio.PlayStaticSfx(sfxClose);
		}

		// The matching animation is played again every frame, not only when the state changes.
		if (isOpen)
		{
			animator.Play("Open");
		}
		else
		{
			animator.Play("Close");
		}
	}
}
