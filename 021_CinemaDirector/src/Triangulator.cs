using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple class that triangulates a polyure or polygon. It's not efficient, but it gets the job done.
/// The approach used is fairly simple, but perhaps not practical. 
/// http://stackoverflow.com/questions/1165647/how-to-determine-if-list-of-polygon-points-are-in-clock-wise-order
/// </summary>
public class Triangulator
{
    /// <summary>
    /// The points that define the shape to be triangulated
    /// </summary>
    private List<Vector2> m_points = new List<Vector2>();
    
    /// <summary>
    /// Initializes a new instance of the <see cref="Triangulator"/> class.
    /// </summary>
    /// <param name="points">The points.</param>
    public Triangulator(Vector2[] points)
    {
        // copy to local list
        m_points = new List<Vector2>(points);
    }

    /// <summary>
    /// Triangulate a given shape
    /// </summary>
    /// <returns>A list of indices</returns>
    public int[] Triangulate()
    {
        List<int> indices = new List<int>();

        int n = m_points.Count;
        if (n < 3) // 2 points is just a line, 1 point is a point...
            return indices.ToArray();

        int[] V = new int[n];
        // Positive area means counter-clockwise. V is ordered so the ear clipping always walks
        // counter-clockwise, and vertices are reversed otherwise.
        if (Area() > 0)
        {
            for (int v = 0; v < n; v++)
                V[v] = v;
        }
        else
        {
            for (int v = 0; v < n; v++)
                V[v] = (n - 1) - v;
        }

        int nv = n;
        // loop through - remove "ears" until we're left with a triangle
        int count = 2 * nv;
        // Ear clipping walks the remaining ring, removes one convex ear per success, and stops
        // when two vertices are left.
        for (int m = 0, v = nv - 1; nv > 2; )
        {
            // if we loop, it's probably a non-simple polygon
            if (0 >= (count--))
            {
                //** Triangulate: ERROR - probable bad polygon!
                return indices.ToArray();
            }

            // three consecutive vertices in current polygon, <u,v,w>
            int u = v;
            if (nv <= u)
                u = 0;     // previous
            v = u + 1;
            if (nv <= v)
                v = 0;     // new v    
            int w = v + 1;
            if (nv <= w)
                w = 0;     // next     

            if (Snip(u, v, w, nv, V))
            {
                int a, b, c, s, t;

                // true names of the vertices
                a = V[u];
                b = V[v];
                c = V[w];

                indices.Add(a);
                indices.Add(b);
                indices.Add(c);

                m++;

                // remove v from remaining polygon
                for (s = v, t = v + 1; t < nv; s++, t++)
                    V[s] = V[t]; nv--;

                // reset error detection counter
                count = 2 * nv;
            }
        }

        // the resulting set of triangles
        indices.Reverse();
        return indices.ToArray();
    }
    
    /// <summary>
    /// Sums the area of a given poly/shape.
    /// Imagine all the lines stitched down one into a straight line. The below equation will compute
    /// the area of that particular shape. Since concave objects may have negative area, it's important
    /// to take this into account when performing the triangulation.
    /// </summary>
    /// <returns>The area of the shape</returns>
    private float Area()
    {
        int n = m_points.Count;
        float A = 0.0f;
        for (int p = n - 1, q = 0; q < n; p = q++)
        {
            Vector2 pval = m_points[p];
            Vector2 qval = m_points[q];
            A += pval.x * qval.y - qval.x * pval.y;
        }
        // Shoelace formula. For a unit square wound counter-clockwise, the terms sum to 2 and the
        // area is 1.
        return (A * 0.5f);
    }

    /// <summary>
    /// Computes if the given triangle is an "ear" or part of the outer shell of the polygon
    /// If it is an ear, it can be removed from the triangulated poly
    /// </summary>
    /// <param name="u">The index of the first vert in V</param>
    /// <param name="v">The index of the second vert in V</param>
    /// <param name="w">The index of the third vert in V</param>
    /// <param name="n">Size of the V array</param>
    /// <param name="V">The index-to-point array that defines the shape</param>
    /// <remarks>
    /// more info: http://www.flipcode.com/archives/Efficient_Polygon_Triangulation.shtml
    /// </remarks>
    private bool Snip(int u, int v, int w, int n, int[] V)
    {
        int p;
        Vector2 A = m_points[V[u]];
        Vector2 B = m_points[V[v]];
        Vector2 C = m_points[V[w]];

        // Rejects reflex and collinear corners. The cross product must be positive, that is
        // counter-clockwise, by more than Mathf.Epsilon.
        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
            return false;

        for (p = 0; p < n; p++)
        {
            // Only the other remaining vertices are tested. Already clipped vertices no longer
            // belong to the ring.
            if ((p == u) || (p == v) || (p == w))
                continue;
            Vector2 P = m_points[V[p]];
            if (InsideTriangle(A, B, C, P))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Checks if a given point is within the given triangle
    /// </summary>
    /// <param name="A">Triangle vertex coordinates</param>
    /// <param name="B">Triangle vertex coordinates</param>
    /// <param name="C">Triangle vertex coordinates</param>
    /// <param name="P">Point location to test</param>
    /// <returns>If P is within the triangle defined by A, B, and C returns true</returns>
    private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        // Uses >= so points on an edge count as inside. A vertex touching the candidate ear
        // therefore blocks it.
        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
}
