using UnityEngine;

public class PolygonTools {

    /// <summary>
    /// Tests if a given point is inside of the specified polygon
    /// </summary>
    /// <param name="polygon">The points that define the polygon</param>
    /// <param name="position">The position to test if it is within the polygon</param>
    /// <remarks>
    /// This uses a version of the ray-tracing method to determine the result.
    /// </remarks>
    public static bool IsPointInPolygon(Vector2[] polygon, Vector2 position) 
    { 
        int i, j; 
        bool c = false; 
        // Even-odd ray cast toward +x. j trails i so every edge, including last-to-first, is
        // tested once.
        for (i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++) 
        { 
            // The half-open test on y counts a vertex exactly at the ray's height for only one of
            // its edges, which stops double toggles. It also skips horizontal edges, so the
            // division never sees a zero denominator.
            if ((((polygon[i].y <= position.y) && (position.y < polygon[j].y)) || ((polygon[j].y <= position.y) && (position.y < polygon[i].y))) 
                && (position.x < (polygon[j].x - polygon[i].x) * (position.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x)) 
                c = !c; 
        }
        return c;
    }

    /// <summary>
    /// Tests if a polygon is clockwise from the given points
    /// </summary>
    /// <param name="Points">Polygon 2-dimensional points (as a Vector2 array)</param>
    /// <returns>True if the polygon is clockwise</returns>
    public static bool IsPolygonClockwise(params Vector2[] points) {
        // http://stackoverflow.com/a/4168285 Answer to clockwise point question
        int n = points.Length;
        float cwTest = 0;

        for (int i = 0; i < n; i++) {

            // Get nextNum point or start from the beginning of the list
            int nextIdx = (i + 1 >= n) ? 0 : (i + 1);

            // Get the x and y of the next point in the list
            float x1 = points[nextIdx].x - points[i].x;
            // The sum of (x2−x1)(y2+y1) is twice the signed area with the sign flipped. A positive
            // sum means clockwise in a y-up frame.
            float y1 = points[nextIdx].y + points[i].y;

            cwTest += (x1 * y1);
        }

        // if less than 0, the polygon runs counter-clockwise
        return (cwTest < 0) ? false : true;
    }
	
	/// <summary>
    /// Generates an upward facing surface from a given polygon
    /// </summary>
    /// <param name="poly">The polygon points</param>
    /// <returns></returns>
    public static Mesh Surface(Vector2[] poly)
    {        
        Triangulator t = new Triangulator(poly);
        // The triangle indices point straight into poly, so the vertex order must match. Polygon y
        // becomes mesh z on the y=0 plane.
        int[] indices = t.Triangulate();        

        Mesh msh = new Mesh();        
        Vector3[] verts = new Vector3[poly.Length];
        for (int i = 0; i < poly.Length; i++)
        {
            verts[i].x = poly[i].x;
            verts[i].y = 0;
            verts[i].z = poly[i].y;
        }
        msh.vertices = verts;
        msh.triangles = indices;
        msh.RecalculateNormals();
        msh.RecalculateBounds();
        return msh;
    }


    /// <summary>
    /// Generates an 3d extruded surface from a given polygon
    /// </summary>
    /// <param name="poly">The polygon vertices</param>
    /// <param name="height">The height to extrude it upwards</param>
    /// <param name="capped">If true generates top and bottom faces</param>
    /// <param name="extend">This will extend the skin from -height to height. This is useful for planes</param>
    public static Mesh Extrude(Vector2[] poly, float height = 10.0f, bool capped = false, bool extend = false, bool aHaveOpening = false)
    {        
        // Generate the top face - we re-use these incase the mesh called for caps
        Triangulator t = new Triangulator(poly);
        int[] indices = t.Triangulate();
                
        // Create mesh
        Mesh msh = new Mesh();        
        // The first half holds the bottom ring and the second half the top ring. Vertex i and
        // i+poly.Length are the same corner.
        Vector3[] verts = new Vector3[poly.Length * 2];
        // Living dangerously, assume you already know how to go from 2d to 3d
        for (int i = 0; i < poly.Length; i++)
        {
            verts[i].x = poly[i].x;
            verts[i].y = extend ? -height : 0;
            verts[i].z = poly[i].y;

            verts[i + poly.Length].x = poly[i].x;
            verts[i + poly.Length].y = height;
            verts[i + poly.Length].z = poly[i].y;
        }

        // Assemble triangles
        int indexLength = capped ? indices.Length * 2 + poly.Length * 6 : poly.Length * 6; // we iterate the length twice plus the connecting tris if we're doing caps
        int[] tris = new int[indexLength];

        int triIdx = 0;
        // cap indices
        if (capped)
        {
            for (int i = 0; i < indices.Length; i += 3)
            {
                tris[i] = indices[i] + poly.Length;
                tris[i + 1] = indices[i + 1] + poly.Length;
                tris[i + 2] = indices[i + 2] + poly.Length;
            }
            triIdx += indices.Length; // offset triIdx by indices.Length

            // bottom indices, flipped winding
            for (int i = 0; i < indices.Length; i += 3)
            {
                // Reversing the index order flips the winding so this cap faces the other way. The
                // indices stay in the bottom ring.
                tris[triIdx + i]     = indices[i + 2];
                tris[triIdx + i + 1] = indices[i + 1];
                tris[triIdx + i + 2] = indices[i];
            }
            // Update triangle index offset accordingly
            triIdx += indices.Length;
        }
        
        // With an opening, the closing edge from last vertex back to first gets no side. Its 6
        // indices in tris stay zero, which produces a degenerate triangle pair.
        int l = aHaveOpening ? poly.Length - 1 : poly.Length;
        
        // sides
        for (int i = 0; i < l; i++)
        {
            // The modulo wraps the last edge back to vertex 0.
            int n = (i + 1) % poly.Length;

            tris[triIdx]     = i;
            tris[triIdx + 1] = n;
            tris[triIdx + 2] = i + poly.Length;

            tris[triIdx + 3] = n;
            tris[triIdx + 4] = n + poly.Length;
            tris[triIdx + 5] = i + poly.Length;
            triIdx += 6;
        }

        msh.vertices = verts;
        msh.triangles = tris;
        msh.RecalculateNormals();
        msh.RecalculateBounds();
        return msh;
    }
}   
