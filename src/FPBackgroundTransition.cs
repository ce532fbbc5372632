/*
 * Swaps sets of background objects when the camera's target player enters a rectangular hotspot
 * centred on this object. Start converts the range half-extents into world edges only once, so
 * moving the object afterwards does not move the hotspot. LateUpdate tests the player each frame
 * and acts only on the frame of entry. Leaving the hotspot just clears the flag, so the swap runs
 * again on the next entry.
 */
using UnityEngine;

public class FPBackgroundTransition : MonoBehaviour
{
	[Header("Hotspot Settings")]
	public Vector2 range;

	public GameObject[] spritesToHide;

	public GameObject[] spritesToShow;

	[HideInInspector]
	public float edgeLeft;

	[HideInInspector]
	public float edgeRight;

	[HideInInspector]
	public float edgeTop;

	[HideInInspector]
	public float edgeBottom;

	private bool playerInRange;

	private bool enforceBoundaryL;

	private bool enforceBoundaryR;

	private bool enforceBoundaryT;

	private bool enforceBoundaryB;

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f, 0f, 0f, 0.5f);
		Gizmos.DrawCube(base.transform.position, new Vector3(48f, 48f, 1f));
		Gizmos.color = new Color(1f, 1f, 0f, 0.5f);
		Gizmos.DrawWireCube(base.transform.position, new Vector3(range.x * 2f, range.y * 2f, 1f));
	}

	private void Start()
	{
		edgeLeft = base.transform.position.x - range.x;
		edgeRight = base.transform.position.x + range.x;
		edgeBottom = base.transform.position.y - range.y;
		edgeTop = base.transform.position.y + range.y;
	}

	private void LateUpdate()
	{
		// The comparisons are strict, so a player exactly on an edge counts as outside.
		if (FPCamera.stageCamera.targetPlayer != null && FPCamera.stageCamera.targetPlayer.position.x > edgeLeft && FPCamera.stageCamera.targetPlayer.position.x < edgeRight && FPCamera.stageCamera.targetPlayer.position.y > edgeBottom && FPCamera.stageCamera.targetPlayer.position.y < edgeTop)
		{
			if (!playerInRange)
			{
				playerInRange = true;
				for (int i = 0; i < spritesToHide.Length; i++)
				{
					spritesToHide[i].gameObject.SetActive(value: false);
				}
				for (int j = 0; j < spritesToShow.Length; j++)
				{
					spritesToShow[j].gameObject.SetActive(value: true);
				}
			}
		}
		else if (playerInRange)
		{
			playerInRange = false;
		}
	}
}
