/*
 * Spawns a text object at this position and reveals itemName one slot per frame. Each revealed
 * slot flickers through random capital letters until its own timer reaches letterSpawnTime, then
 * shows the real character. After 120 time units the text object and this object are both
 * destroyed.
 */
using System;
using UnityEngine;

public class ItemLabel : MonoBehaviour {
	public GameObject itemText;
	public string itemName;
	public float letterSpawnTime;

	int currentLetter;
	float[] letterDisplayTimer;

	TextMesh textMesh;
	
	float endTimer;

	private void Start() {
		// The prefab reference is replaced by the spawned copy, so the Destroy calls in Update act
		// on this instance only.
		itemText = Instantiate(itemText);
		itemText.transform.position = transform.position;
		textMesh = itemText.GetComponent<TextMesh>();
		// There is one timer per character; an empty name gives an empty array, and the loops
		// below then do nothing.
		letterDisplayTimer = new float[itemName.Length];
	}
	
	private void Update() {
		// One more slot is revealed each frame regardless of deltaTime, so a 5-letter name is
		// fully revealed after 5 frames.
		if (itemName.Length > 0 && currentLetter < itemName.Length)
			currentLetter += 1;
		textMesh.text = "";

		for (int i = 0; i < itemName.Length; i++) {
			// Unrevealed slots are padded with spaces, so the string length stays the same while
			// letters appear.
			if (i >= currentLetter) {
				textMesh.text += " ";
			} else {
				// A slot's timer only advances while it is scrambling. With letterSpawnTime 10, a
				// letter shows random characters for about 10 time units after it is revealed.
				if (letterDisplayTimer[i] >= letterSpawnTime) {
					textMesh.text += itemName[i];
				} else {
					letterDisplayTimer[i] += FPStage.deltaTime;

					string allAlphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
					char randomLetter = allAlphabet[UnityEngine.Random.Range(0,allAlphabet.Length)];

					textMesh.text += randomLetter;
				}
			}
		}

		endTimer += FPStage.deltaTime;

		if (endTimer > 120) {
			Destroy(itemText.gameObject);
			Destroy(gameObject);
		}
	}
}
