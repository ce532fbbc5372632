/*
 * Serializable arena spawn data: ArenaSpawnList holds start objects, an array of
 * ArenaRoundSpawnList entries (each an object list with a boss flag) and spawnDelay values.
 */
using System;
using UnityEngine;

[Serializable]
public struct ArenaRoundSpawnList {
    public FPBaseObject[] objectList;
    public bool bossBattle;
}

[Serializable]
public struct ArenaSpawnList {
    public int challengeID;
    public int rewardCrystals;
    public bool spawnAllies;
    public bool alliesAreHostile;
    public FPBaseObject[] spawnAtStart;
    public ArenaRoundSpawnList[] roundObjectList;
    public float[] spawnDelay;
}
