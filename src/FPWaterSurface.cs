/*
 * Draws a moving water surface and marks players as under water while they are below the object's
 * y. The mesh is 160 columns spaced 8 units apart, each with a surface vertex, a vertex just below
 * it and a deep bottom vertex. Two height buffers of bufferSize entries, one value per 8 world
 * units, take turns as current and previous frame. LateUpdate recentres the object on the camera,
 * picks the 160-entry window under it and runs one wave step that writes heights into the mesh.
 * Splashes write into a buffer so the next wave step spreads them. Start must call
 * CreateWaterSurface before Update or LateUpdate touches the buffers.
 */
using UnityEngine;

public class FPWaterSurface : FPBaseObject
{
    public static int classID = 0;

    public float surfaceSize = 12f;
    /// <summary>
    /// Number of height entries per buffer. At 8 world units per entry it sets how far along x the
    /// waves can exist.
    /// </summary>
    public int bufferSize = 4096;

    Vector3[] waterVertices;
    Color[] waterColors;
    int[] waterTriangles;
    Mesh waterMesh;

    public Color surfaceColor;
    public Color deepColor;

    float[] surfaceTensionA;
    float[] surfaceTensionB;

    /// <summary>
    /// Toggled 0/1 each wave step to choose which buffer is written. CreateSplash reads it to
    /// choose the buffer to disturb.
    /// </summary>
    int surfaceBufferID;
    int surfaceOffsetL;
    int surfaceOffsetR;

    /// <summary>
    /// 160 columns of 3 vertices. INDEX_DATA_SIZE is 159 column pairs times 12 indices.
    /// </summary>
    const int VERTEX_DATA_SIZE = 480;
    const int INDEX_DATA_SIZE = 1908;

    const int SURFACE_BUFFER_SIZE = 160;
    const int SURFACE_BUFFER_HALF = SURFACE_BUFFER_SIZE / 2;
    const float SURFACE_SPAN = 8f;

    /// <summary>
    /// Wave coefficients: tensionA weights the two neighbours, tensionB the column itself, and
    /// tensionC scales the result.
    /// </summary>
    public float tensionA;
    public float tensionB;
    public float tensionC;

    [Header("Sfx Settings")]

    public AudioClip sfxSplash;

    void Start()
    {
        waterMesh = new Mesh();
        GetComponent<MeshFilter>().mesh = waterMesh;

        CreateWaterSurface();
        waterMesh.vertices = waterVertices;
        waterMesh.colors = waterColors;
        waterMesh.triangles = waterTriangles;

        base.Start();

        classID = FPStage.RegisterObjectType(gameObject, GetType().Name);
        objectID = classID;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 0, 0);
        Gizmos.DrawCube(transform.position, new Vector3(48, 48, 1));
    }

    void Update()
    {
        FPBaseObject baseObject = null;
        FPPlayer player;

        while (FPStage.ForEach(FPPlayer.classID, ref baseObject))
        {
            player = (FPPlayer)baseObject;

            if (player.targetWaterSurface == this)
            {
                if (player.position.y > transform.position.y)
                {
                    player.Action_SetWaterFlag(null);

                    // The second argument is a height written into the wave buffer, not a
                    // position. Leaving upward writes -24 and entering writes 24.
                    CreateSplash(player.position.x, -24);
                    FPAudio.PlaySfx(sfxSplash);
                }
            }
            else if (player.position.y < transform.position.y)
            {
                player.Action_SetWaterFlag(this);

                CreateSplash(player.position.x, 24);
                FPAudio.PlaySfx(sfxSplash);
            }
        }
    }
    
    void LateUpdate()
    {
        Vector3 offset = transform.position;

        // Camera centre x, which decides where the mesh and the buffer window are placed.
        int xpos = (int)(((FPCamera.stageCamera.left + FPCamera.stageCamera.right) * 0.5f));

        // Example: camera centre 1003 gives 1003 >> 3 = 125, so surfaceOffsetL = 45 and
        // surfaceOffsetR = 205. The lower bound of 1 keeps l - 1 in range in the wave loop.
        surfaceOffsetL = (xpos >> 3) - SURFACE_BUFFER_HALF;
        if (surfaceOffsetL > bufferSize - SURFACE_BUFFER_SIZE) surfaceOffsetL = bufferSize - SURFACE_BUFFER_SIZE;
        if (surfaceOffsetL < 1) surfaceOffsetL = 1;
        
        surfaceOffsetR = surfaceOffsetL + SURFACE_BUFFER_SIZE;
        // The cap leaves room for the l + 1 read at the right end of the wave loop.
        if (surfaceOffsetR > bufferSize - 2) surfaceOffsetR = bufferSize - 2;

        // Masking the low three bits moves the mesh in 8-unit steps that match the column spacing.
        // For 1003 it gives 1000, so column k lines up with buffer index surfaceOffsetL + k.
        xpos &= 0xFFFFF8;
        offset.x = xpos;
        transform.position = offset;

        UpdateSurfaceTension();
    }

    public void CreateSplash(float xpos, float ypos)
    {
        // Converts world x to a buffer index (8 units per entry) and disturbs 4 entries, from
        // index - 2 up to index + 1, clamped to the buffer.
        int halfSize = ((int)xpos) >> 3;
        int halfBegin = halfSize - 2;
        int halfEnd = halfSize + 2;

        if (halfBegin < 0) halfBegin = 0;
        if (halfEnd > bufferSize) halfEnd = bufferSize;

        float[] s;

        // Writes into the buffer that the next wave step treats as the older frame, so the value
        // enters through the subtracted a[l] term. Example: with flat neighbours and a[l] = 24,
        // the next step gives -24 * tensionC.
        if (surfaceBufferID == 0) s = surfaceTensionB;
        else s = surfaceTensionA;

        while (halfBegin < halfEnd) { s[halfBegin] = ypos; halfBegin++; }

        if (FPStage.FindObjectType("Splash") > -1) FPStage.CreateStageObject(Splash.classID, xpos, position.y);
    }

    void UpdateSurfaceTension()
    {
        int l;
        // Swapping first makes a the buffer being overwritten, which holds the older frame, and b
        // the most recent frame.
        surfaceBufferID ^= 1;

        float[] a;
        float[] b;

        if (surfaceBufferID == 0)
        {
            a = surfaceTensionA;
            b = surfaceTensionB;
        }
        else
        {
            a = surfaceTensionB;
            b = surfaceTensionA;
        }

        l = surfaceOffsetL;

        while (l < surfaceOffsetR)
        {
            // Each new height combines the neighbour and self values from the latest frame,
            // subtracts this column's older value, and scales the result by tensionC.
            a[l] = ((b[l - 1] + b[l + 1]) * tensionA + b[l] * tensionB - a[l]) * tensionC;
            l++;
        }

        // Mesh.vertices returns a copy, so the edited array is assigned back at the end to update
        // the mesh.
        waterVertices = waterMesh.vertices;

        l = surfaceOffsetL;

        for (int i = 0; i < VERTEX_DATA_SIZE; i += 3)
        {
            waterVertices[i].y = a[l];
            // The second vertex of each column follows the surface at 1.25 times its height,
            // shifted down by surfaceSize. The deep third vertex is never moved.
            waterVertices[i+1].y = waterVertices[i].y * 1.25f - surfaceSize;

            l++;
        }

        waterMesh.vertices = waterVertices;
    }

    void CreateWaterSurface()
    {
        waterVertices = new Vector3[VERTEX_DATA_SIZE];
        waterColors = new Color[VERTEX_DATA_SIZE];

        // 160 columns at 8-unit spacing run from -640 to 632, centred on the object.
        float surface = -640;

        for (int i = 0; i < VERTEX_DATA_SIZE;)
        {
            waterVertices[i].x = surface;
            waterVertices[i].y = 0;
            waterVertices[i].z = 0;
            waterColors[i] = surfaceColor;
            i++;

            waterVertices[i].x = surface;
            waterVertices[i].y = -8f;
            waterVertices[i].z = 0;
            waterColors[i] = deepColor;
            i++;

            waterVertices[i].x = surface;
            // A very deep bottom vertex, so the water body extends far below the visible surface.
            waterVertices[i].y = -(1 << 14);
            waterVertices[i].z = 0;
            waterColors[i] = deepColor;
            i++;

            surface += SURFACE_SPAN;
        }

        waterTriangles = new int[INDEX_DATA_SIZE];

        int index = 0;

        // Each step joins column i to column i+3 with two quads, 12 indices in all: one between
        // the surface and second vertices, one between the second and deep vertices.
        for (int i = 0; i < VERTEX_DATA_SIZE - 3; i += 3)
        {
            waterTriangles[index] = i;
            index++;

            waterTriangles[index] = i + 1;
            index++;

            waterTriangles[index] = i + 3;
            index++;

            waterTriangles[index] = i + 1;
            index++;

            waterTriangles[index] = i + 3;
            index++;

            waterTriangles[index] = i + 4;
            index++;

            waterTriangles[index] = i + 1;
            index++;

            waterTriangles[index] = i + 2;
            index++;

            waterTriangles[index] = i + 4;
            index++;

            waterTriangles[index] = i + 2;
            index++;

            waterTriangles[index] = i + 4;
            index++;

            waterTriangles[index] = i + 5;
            index++;
        }

        // Both buffers start at zero, which is a flat surface.
        surfaceTensionA = new float[bufferSize];
        surfaceTensionB = new float[bufferSize];
    }
}
