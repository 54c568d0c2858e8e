/*
 * Builds a vertical ribbon mesh, a fence of the given height, through an ordered list of child
 * point objects, and at Start assigns it with fenceMaterial. Each point gives a bottom vertex and
 * a top vertex raised by height. UVs run along cumulative distance, and vertex colors follow
 * either height or distance along the fence. AddPoint, RemovePoint and RectifyPoints edit the
 * point list, and gizmos draw the outline in the scene view.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class FencedZoneCreator : MonoBehaviour
{
    public enum colorDirectionList
    {
        Height,
        Distance
    };

    public string pointBaseName = "BasePoint";

    public float height = 1f;

    public Material fenceMaterial;

    public colorDirectionList colorDirection;

    public Color startVertexColor = new Color(1f, 1f, 1f, 1f);
    public Color endVertexColor = new Color(0f, 0f, 0f, 0f);

    public bool autoUV;
    public bool m_HaveOpening;
    public Vector2 stretchUV = new Vector2(1f, 1f);

    [HideInInspector]
    public float totalLength;

    [HideInInspector]
    public List<GameObject> goPoints = new List<GameObject>();
    [HideInInspector]
    public List<float> vertDistance = new List<float>();

    void Start()
    {
        GetComponent<MeshFilter>().mesh = CreatePlaneMesh();
        GetComponent<Renderer>().material = fenceMaterial;
    }

    /// <summary>
    /// Quads need at least two points. Vertex 2k is the bottom of point k and vertex 2k+1 is its
    /// top.
    /// </summary>
    Mesh CreatePlaneMesh()
    {
        Mesh baseMesh = new Mesh();

        int vertexCount = goPoints.Count;

        Vector3[] vertices = new Vector3[vertexCount * 2];
        Vector2[] uv = new Vector2[vertexCount * 2];
        int[] triangles = new int[((vertexCount - 1) * 6)];
        Color[] color = new Color[vertexCount * 2];

        //CALCULATE THE DISTANCE IN BETWEEN EACH POINT.
        for (int i = 0; i < vertexCount; i++)
        {
            if (i == 0)
            {
                vertDistance.Add(0f);
            }

            else
            {
                // Stores the cumulative length up to point i: points spaced 3 and 4 apart give 0,
                // 3 and 7, and totalLength ends at 7.
                vertDistance.Add(Vector3.Distance(goPoints[i].transform.localPosition, goPoints[i - 1].transform.localPosition) + vertDistance[i - 1]);
                totalLength += Vector3.Distance(goPoints[i].transform.localPosition, goPoints[i - 1].transform.localPosition);
            }
        }

        for (int i = 0; i < vertexCount; i++)   //INSERT VERTS ON EVEN NUMBERED SLOTS.
        {
            vertices[i * 2] = goPoints[i].transform.localPosition;
            if (autoUV)
            {
                // autoUV tiles the texture once per fence height of length, which keeps texels
                // square: with height 2, a point 5 along gets u 2.5. Otherwise u runs from 0 to
                // stretchUV.x over the whole fence.
                uv[i * 2] = new Vector2(vertDistance[i] / height, 0);
            }
            else
            {
                uv[i * 2] = new Vector2(vertDistance[i] / totalLength * stretchUV.x, 0);
            }
            if (colorDirection == colorDirectionList.Height)
            {
                // In Height mode bottoms take startVertexColor and tops take endVertexColor. In
                // Distance mode both vertices of a point get the same blend, set by how far along
                // the fence the point lies.
                color[i * 2] = startVertexColor;
            }
            if (colorDirection == colorDirectionList.Distance)
            {
                color[i * 2] = Color.Lerp(startVertexColor, endVertexColor, vertDistance[i] / totalLength);
            }
        }

        for (int i = 0; i < vertexCount; i++)   //INSERT VERTS ON ODD NUMBERED SLOTS & CASCADE HEIGHT STATS DOWN.
        {
            vertices[i * 2 + 1] = new Vector3(goPoints[i].transform.localPosition.x, goPoints[i].transform.localPosition.y + height, goPoints[i].transform.localPosition.z);
            if (autoUV)
            {
                uv[i * 2 + 1] = new Vector2(vertDistance[i] / height, 1 * stretchUV.y);
            }
            else
            {
                uv[i * 2 + 1] = new Vector2(vertDistance[i] / totalLength * stretchUV.x, 1 * stretchUV.y);
            }
            if (colorDirection == colorDirectionList.Height)
            {
                color[i * 2 + 1] = endVertexColor;
            }
            if (colorDirection == colorDirectionList.Distance)
            {
                color[i * 2 + 1] = Color.Lerp(startVertexColor, endVertexColor, vertDistance[i] / totalLength);
            }
        }

        // Builds two triangles per segment. The loop yields 0,1,2 and then 1,3,2 for the first
        // quad, and 2,3,4 and then 3,5,4 for the next. For segment k that is (2k, 2k+1, 2k+2) and
        // (2k+1, 2k+3, 2k+2).
        for (int i = 0; i < (vertexCount - 1) * 6; i++) //CALCULATE TRIANGLE ORDER.
        {
            if (i % 2 == 0 && i % 3 != 0)
            {
                triangles[i] = (int)(Mathf.Ceil(i / 3f)) + 1;
            }
            else
            {
                triangles[i] = (int)Mathf.Ceil(i / 3f);
            }
        }

        baseMesh.vertices = vertices;
        baseMesh.uv = uv;
        baseMesh.triangles = triangles;
        baseMesh.colors = color;
        baseMesh.RecalculateNormals();

        return baseMesh;

    }

    public void AddPoint()
    {
        GameObject go = new GameObject();
        go.name = pointBaseName + ":" + goPoints.Count;
        go.transform.parent = this.transform;

        // A new point starts at the last point's position, or at this object for the first point.
        // Until it is moved it adds no length and duplicates its neighbour.
        if (goPoints.Count == 0)
        {
            go.transform.position = this.transform.position;
        }
        else
        {
            go.transform.position = goPoints[goPoints.Count - 1].transform.position;
        }

        goPoints.Add(go);
    }

    public void RemovePoint()
    {
        if (goPoints.Count != 0)
        {
            // DestroyImmediate also works in edit mode; the point is then dropped from the list.
            DestroyImmediate((goPoints[goPoints.Count - 1]));
            goPoints.RemoveAt(goPoints.Count - 1);
        }
    }

    public void RectifyPoints()
    {
        List<GameObject> nonDuplicatePoints = new List<GameObject>();

        // Keeps the first point at each world position and drops later ones with an identical
        // position. Dropped objects are only taken out of the list, not destroyed.
        for (int i = 0; i < goPoints.Count; i++)
        {
            if (PointIsDuplicate(goPoints[i], i))
            {
                continue;
            }

            nonDuplicatePoints.Add(goPoints[i]);
        }

        goPoints = nonDuplicatePoints;
    }

    bool PointIsDuplicate(GameObject aGo, int aIndex)
    {
        for (int i = 0; i < aIndex; i++)
        {
            if ((goPoints[i].transform.position == aGo.transform.position) && aIndex != i)
            {
                return true;
            }
        }
        return false;
    }

    void OnDrawGizmos()
    {
        if (goPoints.Count != 0)
        {
            // For each point this draws a black post of the fence height, black bottom and top
            // rails to the previous point, and a red sphere of radius 0.5 at the base.
            for (int i = 0; i < goPoints.Count; i++)
            {
                Gizmos.color = Color.black;
                Gizmos.DrawLine(goPoints[i].transform.position, new Vector3(goPoints[i].transform.position.x, goPoints[i].transform.position.y +
                    height, goPoints[i].transform.position.z));

                if (i >= 1)
                {
                    Gizmos.DrawLine(goPoints[i].transform.position, goPoints[i - 1].transform.position);
                    Gizmos.DrawLine(new Vector3(goPoints[i].transform.position.x, goPoints[i].transform.position.y + height, goPoints[i].transform.position.z), new Vector3(goPoints[i - 1].transform.position.x, goPoints[i - 1].transform.position.y +
                        height, goPoints[i - 1].transform.position.z));
                }

                Gizmos.color = Color.red;
                Gizmos.DrawSphere(goPoints[i].transform.position, 0.5f);
            }
        }
    }
}
