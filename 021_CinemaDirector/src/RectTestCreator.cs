/*
 * Finds the patch of the y = 0 ground that the attached camera can see and tests colliders against
 * it. Get2DViewport casts rays from the camera through four viewport corners onto the ground plane
 * and wraps the hits in an axis-aligned box. The IsInViewport overloads intersect collider bounds
 * with that box. Start caches the camera and the plane, so it must run before either test is used.
 */
using UnityEngine;
using System.Collections.Generic;

public class RectTestCreator : MonoBehaviour
{
    private Camera m_Camera;
    private Plane m_Plane;

    private void Start()
    {
        m_Camera = GetComponent<Camera>();
        m_Plane = new Plane(Vector3.up, Vector3.zero);
    }

    public bool IsInViewport(Collider aCollider)
    {
        Bounds lRect = Get2DViewport();

        return aCollider.bounds.Intersects(lRect);
    }

    public bool IsInViewport(List<Collider> aCollider)
    {

        // An empty list counts as visible, so an object with no colliders is never culled.
        if (aCollider != null && aCollider.Count == 0)
        {
            return true;
        }

        foreach (Collider lCollider in aCollider)
        {
            if (IsInViewport(lCollider))
            {
                return true;
            }
        }

        return false;
    }

    //Retourne la zone visible de la caméra (viewport)
    private Bounds Get2DViewport()
    {
        // The top corners are taken at the far clip distance and the bottom corners at the near
        // one, and each becomes a ray direction from the camera.
        Vector3 lFarUpLeft = m_Camera.ViewportToWorldPoint(new Vector3(0, 1, m_Camera.farClipPlane));
        Vector3 lFarUpRight = m_Camera.ViewportToWorldPoint(new Vector3(1, 1, m_Camera.farClipPlane));
        Vector3 lNearBottomLeft = m_Camera.ViewportToWorldPoint(new Vector3(0, 0, m_Camera.nearClipPlane));
        Vector3 lNearBottomRight = m_Camera.ViewportToWorldPoint(new Vector3(1, 0, m_Camera.nearClipPlane));

        Ray lFarUpLeftRay = new Ray(m_Camera.transform.position, lFarUpLeft - m_Camera.transform.position);
        Ray lFarUpRightRay = new Ray(m_Camera.transform.position, lFarUpRight - m_Camera.transform.position);
        Ray lNearBottomLeftRay = new Ray(m_Camera.transform.position, lNearBottomLeft - m_Camera.transform.position);
        Ray lNearBottomRightRay = new Ray(m_Camera.transform.position, lNearBottomRight - m_Camera.transform.position);

        Vector3 lFarUpLeftPos = GetRectPosition(lFarUpLeftRay, lFarUpLeft);
        Vector3 lFarUpRightPos = GetRectPosition(lFarUpRightRay, lFarUpRight);
        Vector3 lNearBottomLeftPos = GetRectPosition(lNearBottomLeftRay, lNearBottomLeft);
        Vector3 lNearBottomRightPos = GetRectPosition(lNearBottomRightRay, lNearBottomRight);


        float lMinX = Mathf.Infinity, lMaxX = -Mathf.Infinity, lMinZ = Mathf.Infinity, lMaxZ = -Mathf.Infinity;

        List<Vector3> lViewportPoint = new List<Vector3>() { lFarUpLeftPos, lFarUpRightPos, lNearBottomLeftPos, lNearBottomRightPos };

        foreach (Vector3 lPoint in lViewportPoint)
        {
            if (lPoint.x < lMinX)
                lMinX = lPoint.x;
            if (lPoint.x > lMaxX)
                lMaxX = lPoint.x;
            if (lPoint.z < lMinZ)
                lMinZ = lPoint.z;
            if (lPoint.z > lMaxZ)
                lMaxZ = lPoint.z;
        }

        float lSizeX = (lMaxX - lMinX);
        float lSizeZ = (lMaxZ - lMinZ);

        Vector3 lCenter = new Vector3(lMinX + lSizeX / 2f, 0f, lMinZ + lSizeZ / 2f);

        // A height of 2 centred on y = 0 makes the box span -1 to 1 on y. Example: hits with x
        // from -3 to 5 and z from 2 to 10 give centre (1, 0, 6) and size (8, 2, 8).
        return new Bounds(lCenter, new Vector3(lSizeX, 2f, lSizeZ));
    }

    //Retourne le point sur le plan correspondant à un rayon envoyé depuis la caméra vers une position
    private Vector3 GetRectPosition(Ray aRay, Vector3 aDestination)
    {
        float lEnter = 0f;

        // When the ray does not reach the plane, because it is parallel to it or points away from
        // it, the corner point itself is dropped onto y = 0 instead.
        if (m_Plane.Raycast(aRay, out lEnter))
        {
            return aRay.GetPoint(lEnter);
        }
        else
        {
            Vector3 lPosition = aDestination;
            lPosition.y = 0f;
            return lPosition;
        }
    }

    void OnDrawGizmosSelected()
    {
        // m_Camera stays null until Start runs, so nothing is drawn outside play mode.
        if (m_Camera != null)
        {
            Gizmos.color = Color.yellow;
            Bounds lRoomBound = Get2DViewport();
            Gizmos.DrawCube(lRoomBound.center, lRoomBound.size);
        }
    }
}
