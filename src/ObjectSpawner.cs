/*
 * Releases the objects in objectList one at a time on a timer. Start registers the class with
 * FPStage and then deactivates its own GameObject, so Update runs only once that object is active
 * again. Each time spawnTimer reaches spawnDelay, the first entry still NEVER_ACTIVE is switched
 * to ALWAYS_ACTIVE and activated.
 */
using UnityEngine;

public class ObjectSpawner : FPBaseObject {

    public static int classID;

    [Header("Spawner Settings")]
    public float startOffset;
    public float spawnDelay;
    public FPBaseObject[] objectList;

    private float spawnTimer;

    public FPObjectState state;

    private void OnDrawGizmosSelected() {

        Gizmos.color = new Color(0f, 0f, 0f);
        Gizmos.DrawCube(transform.position, new Vector3(48f, 48f, 1f));

        Vector3 a;
        a.z = 0f;
        Vector3 b;
        b.z = 0f;

        Gizmos.color = new Color(0.5f, 0.5f, 1f, 1f);

        // Outlines, edge by edge, the box spanning plus and minus activationRange around the
        // spawner.
        a.x = transform.position.x - activationRange.x;
        b.x = transform.position.x + activationRange.x;
        a.y = transform.position.y + activationRange.y;
        b.y = transform.position.y + activationRange.y;
        Gizmos.DrawLine(a, b);

        a.x = transform.position.x - activationRange.x;
        b.x = transform.position.x + activationRange.x;
        a.y = transform.position.y - activationRange.y;
        b.y = transform.position.y - activationRange.y;
        Gizmos.DrawLine(a, b);

        a.x = transform.position.x - activationRange.x;
        b.x = transform.position.x - activationRange.x;
        a.y = transform.position.y + activationRange.y;
        b.y = transform.position.y - activationRange.y;
        Gizmos.DrawLine(a, b);

        a.x = transform.position.x + activationRange.x;
        b.x = transform.position.x + activationRange.x;
        a.y = transform.position.y + activationRange.y;
        b.y = transform.position.y - activationRange.y;
        Gizmos.DrawLine(a, b);

    }

    // Use this for initialization
    void Start () {

        // startOffset pre-fills the timer: with spawnDelay 60 and startOffset 45 the first release
        // comes after 15 units.
        spawnTimer = startOffset;

        base.Start();
        classID = FPStage.RegisterObjectType(gameObject, this.GetType().Name);
        objectID = classID;

        gameObject.SetActive(false);

    }
	
	// Update is called once per frame
	void Update () {

        spawnTimer += FPStage.deltaTime;

        if (spawnTimer >= spawnDelay) {

            for (int i = 0; i < objectList.Length; ++i) {
                if (objectList[i].activationMode == FPActivationMode.NEVER_ACTIVE) {
                    objectList[i].activationMode = FPActivationMode.ALWAYS_ACTIVE;
                    objectList[i].gameObject.SetActive(true);
                    break;
                }
            }

            // Subtracting keeps any overshoot; the timer resets even when nothing was left to
            // release, and at most one object is released per frame.
            spawnTimer -= spawnDelay;
        }

    }

}
