/*
 * Emits one unattached TinySplash every frame near position plus spawnOffset, within ±10 in x and
 * 0–10 in y. Each splash drifts outward by half its x offset and rises by half its y offset plus
 * 1.
 */
using UnityEngine;
using System;

public class WaterFountainBase : FPBaseObject
{
	//Class Meta
	public static int classID;

	//Fountain Settings
	[Header("Fountain Settings")]
	public Vector2 spawnOffset;

	//Initialization
	void Start ()
	{
		base.Start ();
		WaterFountainBase.classID = FPStage.RegisterObjectType (this.gameObject, this.GetType().Name);
		objectID = WaterFountainBase.classID;
	}

	//Main Loop
	void Update ()
	{
		float randomX = UnityEngine.Random.Range(-10.0F, 10.0F);
		float randomY = UnityEngine.Random.Range(0.0F, 10.0F);
		TinySplash splash = (TinySplash)FPStage.CreateStageObject(TinySplash.classID, position.x + spawnOffset.x + randomX, position.y + spawnOffset.y + randomY);
		splash.parentObject = null;
		splash.velocity.x = randomX * 0.5F;
		splash.velocity.y = (randomY * 0.5F) + 1.0F;
		splash.xOffset = randomX;
		splash.yOffset = randomY;
	}
}
