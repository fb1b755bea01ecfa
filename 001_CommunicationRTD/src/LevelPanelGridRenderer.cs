/*
 * Builds a flat grid of square outline frames, one per panel, and assigns it to this GameObject's
 * MeshFilter. CreateMesh places eight vertices per panel, an outer square at 48% and an inner
 * square at 45% of panelSize. It then joins each pair of squares with eight triangles into a thin
 * border ring. Each call replaces the mesh and its arrays.
 */
using UnityEngine;

public class LevelPanelGridRenderer : MonoBehaviour
{
    Mesh mesh;
    Vector3[] meshVectices;
    int[] meshTriangles;
    public LevelPanelGridRenderer()
    {
        
    }

    public void CreateMesh(float panelSize, int numX, int numY)
    {
        mesh = new Mesh();

        meshVectices = new Vector3[(numX * numY) * 8];
        // Eight triangles of three indices per panel; a 2×3 grid gives 48 vertices and 144
        // indices.
        meshTriangles = new int[(numX * numY) * 3 * 8];

        float s1 = panelSize * 0.48f;
        float s2 = panelSize * 0.45f;
        Vector3[] offset = new Vector3[8]
        {
            new Vector3(s1, 0, -s1),
            new Vector3(-s1, 0, -s1),
            new Vector3(s1, 0, s1),
            new Vector3(-s1, 0, s1),

            new Vector3(s2, 0, -s2),
            new Vector3(-s2, 0, -s2),
            new Vector3(s2, 0, s2),
            new Vector3(-s2, 0, s2),
        };

        Vector3 centerPos = Vector3.zero;
        // Centers the grid on the origin, because rows (y) advance along +x and columns (x) step
        // along -z; with panelSize 1 and numY 3, rows sit at x = -1, 0, 1.
        centerPos.x -= 0.5f * panelSize * (numY - 1);
        // Lifts the frames slightly above y = 0.
        centerPos.y += 0.02f;
        centerPos.z += 0.5f * panelSize * (numX - 1);

        Vector3 pos = centerPos;
        int n = 0;
        int n1 = 0;
        for (int y = 0; y < numY; ++y)
        {
            for (int x = 0; x < numX; ++x)
            {
                for (int i = 0; i < 8; ++i)
                {
                    meshVectices[n++] = pos + offset[i];
                }
                pos.z -= panelSize;
            }

            // Resets z so each row starts at the same column position.
            pos.z = centerPos.z;
            pos.x += panelSize;
        }

        int tileNum = numX * numY;
        int fi = 0;
        for (int i = 0; i < tileNum; ++i)
        {
            // Four quads span the outer and inner edges, two triangles each, leaving the panel's
            // centre open.
            meshTriangles[fi++] = i * 8 + 0;
            meshTriangles[fi++] = i * 8 + 1;
            meshTriangles[fi++] = i * 8 + 4;
            meshTriangles[fi++] = i * 8 + 1;
            meshTriangles[fi++] = i * 8 + 5;
            meshTriangles[fi++] = i * 8 + 4;
            meshTriangles[fi++] = i * 8 + 1;
            meshTriangles[fi++] = i * 8 + 3;
            meshTriangles[fi++] = i * 8 + 5;
            meshTriangles[fi++] = i * 8 + 3;
            meshTriangles[fi++] = i * 8 + 7;
            meshTriangles[fi++] = i * 8 + 5;
            meshTriangles[fi++] = i * 8 + 3;
            meshTriangles[fi++] = i * 8 + 2;
            meshTriangles[fi++] = i * 8 + 7;
            meshTriangles[fi++] = i * 8 + 2;
            meshTriangles[fi++] = i * 8 + 6;
            meshTriangles[fi++] = i * 8 + 7;
            meshTriangles[fi++] = i * 8 + 2;
            meshTriangles[fi++] = i * 8 + 0;
            meshTriangles[fi++] = i * 8 + 6;
            meshTriangles[fi++] = i * 8 + 0;
            meshTriangles[fi++] = i * 8 + 4;
            meshTriangles[fi++] = i * 8 + 6;
        }

        mesh.vertices = meshVectices;
        mesh.triangles = meshTriangles;

        // Needs a MeshFilter already on this GameObject.
        MeshFilter mf = GetComponent<MeshFilter>();
        mf.mesh = mesh;
    }
}
