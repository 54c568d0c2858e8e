/*
 * Point-in-shape tests on the XZ plane, with y ignored: IsOnLine gives a point's signed side of an
 * edge, and the triangle and polygon tests require that sign to match on every edge.
 */
using UnityEngine;
using BelmeZa;

public class MathUtil
{
    /// <summary>
    /// Zero means the point lies on the line through both vertices.
    /// </summary>
    public static float IsOnLine(Vector3 a_ObjPoint, Vector3 a_PointA, Vector3 a_PointB)
    {
        return (a_ObjPoint.x - a_PointB.x) * (a_PointA.z - a_PointB.z) - (a_PointA.x - a_PointB.x) * (a_ObjPoint.z - a_PointB.z);
    }

    public static bool IsInsideTriangle(Vector3 a_ObjPoint, Vector3 a_VertexA, Vector3 a_VertexB, Vector3 a_VertexC)
    {
        bool isIn0 = IsOnLine(a_ObjPoint, a_VertexA, a_VertexB) < 0.0f;
        bool isIn1 = IsOnLine(a_ObjPoint, a_VertexB, a_VertexC) < 0.0f;
        bool isIn2 = IsOnLine(a_ObjPoint, a_VertexC, a_VertexA) < 0.0f;

        return (isIn0 == isIn1) && (isIn1 == isIn2);
    }

    public static bool IsInsidePoly(Vector3 a_ObjPoint, Vector3[] a_VertexArray)
    {
        int insideCount = 0;
        int outsideCount = 0;
        float curDir;
        for (int i = 0; i < a_VertexArray.Length; ++i)
        {
            curDir = IsOnLine(a_ObjPoint, a_VertexArray[i], a_VertexArray[((i <= (a_VertexArray.Length - 2)) ? (i + 1) : 0)]);

            if(curDir < 0.0f)
            {
                insideCount++;
            }
            else if(curDir > 0.0f)
            {
                outsideCount++;
            }
        }

        // A zero side value counts toward neither total, so a point on an edge's line returns
        // false.
        return ((insideCount == a_VertexArray.Length) || (outsideCount == a_VertexArray.Length));
    }
}
