using UnityEngine;

/// <summary>
/// Estimates the ground area seen by the main camera as a box on the XZ plane, for zone streaming.
/// </summary>
public class CameraFrustrum2D : MonoBehaviour
{
    float m_DeplacementZ = 0;
    //Vector3 Used for the box bounds Position.
    Vector3 m_BoundPosition;
    //Vector3 Used for the box bounds Size.
    Vector3 m_BoundSize;               
    //If you want the frustrum to be bigger or smaller.
    public float m_Scale = 1;

    /// <summary>
    /// Initialize the CameraFrustrum.
    /// </summary>
    public void Init()
    {
        m_BoundPosition = new Vector3(0, 0, 0);
        m_BoundSize = new Vector3(0,4,0);
    }

    /// <summary>
    /// Used to calculate the Frustrum.
    /// </summary>
    public void CalculateFrustrum()
    {
        // Half the vertical field of view; the angle math below treats the camera as tilted down
        // about X over ground at y = 0.
        float lFOV =Camera.main.fieldOfView * 0.5f;

        //Calculate farValue.
        float lBeta = (90 - Camera.main.transform.rotation.eulerAngles.x + lFOV) * Mathf.Deg2Rad;
        // Far edge distance: camera at height 10, pitch 45 and half FOV 30 give tan(75°)·10 ≈
        // 37.3.
        float lFarValue = Mathf.Tan(lBeta) * Camera.main.transform.position.y;
        
        //Calculate nearValue.
        lBeta = (90 - (Camera.main.transform.rotation.eulerAngles.x + lFOV)) * Mathf.Deg2Rad;
        // Near edge distance: with the same values, tan(15°)·10 ≈ 2.7.
        float lNearValue = Mathf.Tan(lBeta) * Camera.main.transform.position.y;

        //Used to set the Bounds.
        m_BoundSize.x = Mathf.Tan(lFOV * Mathf.Deg2Rad) * lFarValue * 2 * Camera.main.aspect * m_Scale;
        //Calculate the distance between the most far value((0,0,0) Position) to the Camera.
        m_BoundSize.z = lFarValue - lNearValue;

        // Box centre is halfway between near and far edges, taken before scaling so scale grows
        // the box around its centre.
        m_DeplacementZ = lNearValue + m_BoundSize.z * 0.5f;
        //Scale the bounds that have been initial calculated.
        m_BoundSize.z = m_BoundSize.z * m_Scale;
    }

    /// <summary>
    /// Return the Bounds.
    /// </summary>
    /// <returns>Bounds.</returns>
    public Bounds GetFrustrum2D()
    {
        //Used to move the box to the good position.
        m_BoundPosition.x = Camera.main.transform.position.x;
        // Tracks the camera each call; only the offset needs CalculateFrustrum.
        m_BoundPosition.z = Camera.main.transform.position.z + m_DeplacementZ;

        //Return the Bounds.
        return new Bounds(m_BoundPosition, m_BoundSize);
    }


    /// <summary>
    /// Draw a box for the developer only.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        //Draw the frustrum.
        Bounds FrustrumBound = GetFrustrum2D();
        Gizmos.color = Color.cyan;
        Gizmos.DrawCube(FrustrumBound.center, FrustrumBound.size);
    }

}
