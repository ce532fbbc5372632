using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A struct, so a copied pool shares its arrays but keeps its own counters. A change to
/// activeListSize or tempBufferPos on a copy never reaches the original.
/// </summary>
[Serializable]
public struct FPObjectPool {

    public string name;
    public FPBaseObject[] list;         // Main list of objects to create.
    public FPBaseObject[] activeList;   // List of objects active in the pool.
    public int[] stageListPos;
    public int activeListSize;
    public int poolSize;                // How many objects can be active at a time, for this pool.

    public int tempBufferSize;          // The total amount of available objects to recieve.
    public int tempBufferPos;           // How many objects have been asked to be activated.

    public int totalObjectCount;        // The total amount of objects created.

}
