/*
 * Builds and draws the line that joins the selected battle panels as a hand-made mesh. Start sizes
 * every buffer from the manager's PanelX times PanelY grid and fixes the triangle indices once.
 * SetPosition and SetVertexCount feed points in local space, and Update rebuilds the vertices only
 * when SetPosition has marked them dirty. The renderer is hidden below two points.
 */
using UnityEngine;

public class SelectPanelLineRenderer : MonoBehaviour {

public void UnLoad()
{
	lineMesh = null;
}

    /// <summary>
    /// Each segment between two points uses 8 vertices: four pairs across the line width at 0, 0.3,
    /// 0.7 and 1 of its length.
    /// </summary>
    Mesh lineMesh = null;
    Vector3[] lineVertices = null;
    int[] lineTriangles = null;
    Color[] lineVertexColors = null;
    int lineVerticsCount = 0;
    Vector3[] linePositions = null;
    Color[] linePositionColors = null;
    int linePositionsMax = 8;
    bool isLineDirty = true;
    // Use this for initialization
    void Start() {
		// Must run before SetPosition, which writes into arrays that stay null until here.
		linePositionsMax = Singleton<SelectPanelManager>.Instance.PanelX * Singleton<SelectPanelManager>.Instance.PanelY;
        lineVertices = new Vector3[(linePositionsMax - 1) * 8];
        lineVertexColors = new Color[(linePositionsMax - 1) * 8];
        linePositions = new Vector3[linePositionsMax];
        linePositionColors = new Color[linePositionsMax * 2];
        lineMesh = new Mesh();
        lineMesh.name = "BattlePanelLines";
        GetComponent<MeshFilter>().mesh = lineMesh;
        lineMesh.vertices = lineVertices;
        lineMesh.colors = lineVertexColors;
        lineTriangles = new int[(linePositionsMax - 1) * 3 * 6];
        int j = 0;
        // Six triangles per segment over consecutive vertex triples. For example, segment 0 gives
        // (0,1,2), (1,2,3) and so on up to (5,6,7).
        for (int i = 0; i < linePositionsMax - 1; i++) {
            int baseIdx = i * 8;
            for (int k = 0; k < 6; k++) {
                lineTriangles[j] = 0 + k + baseIdx;
                j++;
                lineTriangles[j] = 1 + k + baseIdx;
                j++;
                lineTriangles[j] = 2 + k + baseIdx;
                j++;
            }
        }
        lineMesh.triangles = lineTriangles;
    }

    // Update is called once per frame
    void Update() {
        if (lineVerticsCount < 2) {
            if (renderer.enabled) {
                renderer.enabled = false;
            }
            return;
        }
        else {
            if (!renderer.enabled) {
                renderer.enabled = true;
            }
        }

        if (isLineDirty) {
            Vector3 vFwd = -Vector3.forward;
            // Each segment takes the colour of its end point, with alpha 0 at both end pairs so
            // segments fade out at the joints. Crossing the segment with -Z gives the width
            // direction in the XY plane; a zero-length segment normalises to zero and gets no
            // width.
            for (int i = 1; i < lineVerticsCount; i++) {
                int baseIdx = (i - 1) * 8;
                Vector3 vLine = linePositions[i] - linePositions[i - 1];
                Vector3 vSide = Vector3.Cross(vLine, vFwd);
                vSide.Normalize();
                lineVertices[baseIdx] = linePositions[i - 1] - vSide * GlobalDefines.SelectPanelLineWidth * 0.5f;
                lineVertexColors[baseIdx] = linePositionColors[i];
                lineVertexColors[baseIdx].a = 0.0f;
                lineVertices[baseIdx + 1] = linePositions[i - 1] + vSide * GlobalDefines.SelectPanelLineWidth * 0.5f;
                lineVertexColors[baseIdx + 1] = lineVertexColors[baseIdx];
                lineVertices[baseIdx + 2] = lineVertices[baseIdx] + vLine * 0.3f;
                lineVertexColors[baseIdx + 2] = linePositionColors[i];
                lineVertices[baseIdx + 3] = lineVertices[baseIdx + 1] + vLine * 0.3f;
                lineVertexColors[baseIdx + 3] = linePositionColors[i];
                lineVertices[baseIdx + 4] = lineVertices[baseIdx] + vLine * 0.7f;
                lineVertexColors[baseIdx + 4] = linePositionColors[i];
                lineVertices[baseIdx + 5] = lineVertices[baseIdx + 1] + vLine * 0.7f;
                lineVertexColors[baseIdx + 5] = linePositionColors[i];
                lineVertices[baseIdx + 6] = lineVertices[baseIdx] + vLine;
                lineVertexColors[baseIdx + 6] = linePositionColors[i];
                lineVertexColors[baseIdx + 6].a = 0.0f;
                lineVertices[baseIdx + 7] = lineVertices[baseIdx + 1] + vLine;
                lineVertexColors[baseIdx + 7] = lineVertexColors[baseIdx + 6];
            }
            // Unused vertices collapse onto the last point with a clear colour, so the remaining
            // triangles have no area.
            Vector3 lastPos = linePositions[lineVerticsCount - 1];
            for (int i = (lineVerticsCount - 1) * 8; i < (linePositionsMax - 1) * 8; i++) {
                lineVertices[i] = lastPos;
                lineVertexColors[i] = Color.clear;
            }
            lineMesh.Clear();
            lineMesh.vertices = lineVertices;
            lineMesh.colors = lineVertexColors;
            lineMesh.triangles = lineTriangles;
            lineMesh.RecalculateBounds();
            lineMesh.Optimize();
            isLineDirty = false;
        }
    }

    public void SetPosition(int index, Vector3 pos, Color color) {
        // Stored in this object's local space and pushed 0.01 along z.
        linePositions[index] = transform.InverseTransformPoint(pos);
        linePositions[index].z += 0.01f;
        linePositionColors[index] = color;
        isLineDirty = true;
    }

    /// <summary>
    /// Only stores the count; Update rebuilds the mesh only after SetPosition has marked it dirty.
    /// The count must not exceed the grid size.
    /// </summary>
    public void SetVertexCount(int count) {
        lineVerticsCount = count;
    }
}
