/*
 * Builds invisible physics for a fenced zone at startup: one box wall per edge of the polygon
 * traced by the fence's point objects, flattened onto the XZ plane, plus a large flat floor mesh
 * collider. Start caches the sibling FencedZoneCreator, builds the colliders, then hides this
 * object's own MeshRenderer so only hand-made visuals show. When a CombatManager exists, the walls
 * parent is handed to it and the floor takes its ground physics material.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(FencedZoneCreator))]
public class FenceCollider : MonoBehaviour
{
    static readonly int LAYER_WALL = LayerConstants.ARENA_LIMIT;
    static readonly int LAYER_FLOOR = LayerConstants.GROUND;

    public ENormalOrientation m_NormalsOrientation;

    public bool m_AddCollisionSamplable;
    FencedZoneCreator m_Fence;

    /// <summary>
    /// Filled lazily by ZonePolygon from the fence points' world X and Z, and built only once, so
    /// later point moves are not picked up.
    /// </summary>
    List<Vector2> m_ZonePolygon;

    void Start()
    {
        m_Fence = GetComponent<FencedZoneCreator>();
        SetupCollider();

        GetComponent<MeshRenderer>().enabled = false;     //On ne veut pas voir la mesh de collision, la mesh visuelle doit etre fait a la main par dessus
    }

    void SetupCollider()
    {
        Vector2[] points = ZonePolygon.ToArray();

        var lWalls = new GameObject("Walls");
        lWalls.transform.parent = transform;
        lWalls.layer = LAYER_WALL;

        for (int i = 0; i < points.Length; i++)
        {
            Vector3 a = new Vector3(points[i].x, 0, points[i].y);
            // The last point joins back to points[0], closing the polygon; the Vector2 to Vector3
            // conversion puts y in the Y slot, so the next line moves it to Z.
            Vector3 b = (i + 1 < points.Length) ? points[i + 1] : points[0];
            b = new Vector3(b.x, 0, b.y);
            Vector3 vect_ab = b - a;
            var go = new GameObject("WallPart_" + (i + 1));
            go.transform.parent = lWalls.transform;
            go.layer = LAYER_WALL;

            if (m_AddCollisionSamplable)
            {
                go.AddComponent<SamplableWall>();
            }

            var pathCollider = go.AddComponent<BoxCollider>();
            pathCollider.size = new Vector3(1, m_Fence.height, vect_ab.magnitude);
            // The box is one unit thick, as tall as the fence and as long as the edge, and is
            // shifted half a unit to the local right of the edge instead of straddling it.
            pathCollider.center = new Vector3(0.5f, m_Fence.height / 2f, 0f);

            go.transform.position = a + vect_ab / 2.0f;
            go.transform.rotation = Quaternion.LookRotation(vect_ab);
        }

        var lFloor = new GameObject("Floor");
        MeshCollider lFloorCollider = lFloor.AddComponent<MeshCollider>();

        // The floor is a fixed 1000 by 1000 square centred on the origin, whatever the fence
        // shape.
        Vector2[] CornerCoord = new Vector2[4];
        CornerCoord[0] = new Vector2(500, 500);
        CornerCoord[1] = new Vector2(500, -500);
        CornerCoord[2] = new Vector2(-500, -500);
        CornerCoord[3] = new Vector2(-500, 500);

        lFloorCollider.sharedMesh = PolygonTools.Surface(CornerCoord);

		if(BelmeZa.MonoSingleton<CombatManager>.IsInstantiated)
		{
        	lFloorCollider.material = BelmeZa.MonoSingleton<CombatManager>.Instance.m_GroundPhysMat;
        	BelmeZa.MonoSingleton<CombatManager>.Instance.m_WallCollider = lWalls;
		}

        lFloor.transform.parent = transform;
        lFloor.layer = LAYER_FLOOR;

        Mesh lMesh = lFloor.GetComponent<MeshCollider>().sharedMesh;
        // If the first triangle's vertex normal points down, mirroring the floor in Y turns its
        // surface to face up.
        if (lMesh.normals[lMesh.triangles[0]].y < 0)
        {
            lFloor.transform.localScale = new Vector3(1, -1, 1);
        }
    }

    List<Vector2> ZonePolygon
    {
        get
        {
            if (m_ZonePolygon == null)
            {
                m_ZonePolygon = new List<Vector2>();
                m_Fence.goPoints.ForEach(
                    (e) => { m_ZonePolygon.Add(new Vector2(e.transform.position.x, e.transform.position.z)); }
                );

            }
            return m_ZonePolygon;
        }
    }
}
