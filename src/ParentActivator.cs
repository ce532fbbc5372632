/*
 * Registers its type with FPStage in Start and stores the returned class ID as objectID.
 */
using UnityEngine;

public class ParentActivator : FPBaseObject {

    public static int classID;

    // Use this for initialization
    void Start () {

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
        objectID = classID;

    }
	
}
