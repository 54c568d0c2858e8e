/*
 * Inspector settings for an intro camera: a tween between two targets, then a final placement
 * using a knight-relative offset and its own tween duration.
 */
using UnityEngine;

public class IntroCameraInfo : MonoBehaviour
{
    public Transform m_CameraIntroStartTarget;
    public Transform m_CameraIntroEndTarget;
    public float m_CameraIntroTweenDuration = 2.0f;

    public Transform m_CameraFinalPlacement;
    public Vector3 m_CameraFinalPlacementKnightOffset = new Vector3(0, 8, 13);
    public float m_CameraFinalPlacementTweenDuration = 5.0f;
}
