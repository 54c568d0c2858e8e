/*
 * Sets a transform's local scale to the orthographic camera's full height and to a width derived
 * from the aspect ratio, recomputing on Start, on enable and whenever a new ratio is passed in.
 */
using UnityEngine;

public class FullscreenVideoWithAspectRatio : MonoBehaviour 
{
    public Camera m_Camera = null;
    public Transform m_VideoToScale = null;
    public float m_AspectRatio = 16.0f / 12.0f;
	
	void Start () 
    {
        SetVideoScaleUsingAspectRatio();
	}

    private void OnEnable()
    {
        SetVideoScaleUsingAspectRatio();
    }

    public void SetVideoScaleUsingAspectRatio(float aAspectRatio)
    {
        m_AspectRatio = aAspectRatio;
        SetVideoScaleUsingAspectRatio();
    }

    private void SetVideoScaleUsingAspectRatio()
    {
        float cameraHeight = m_Camera.orthographicSize * 2;
        float cameraWidth = GetWidthWithAspectRatio(cameraHeight);

        m_VideoToScale.localScale = new Vector3(cameraWidth, cameraHeight, 1.0f);
    }

    /// <summary>
    /// Rounds to a whole unit: orthographicSize 5 gives height 10, and 10 × 16/12 ≈ 13.33 becomes
    /// width 13.
    /// </summary>
    private float GetWidthWithAspectRatio(float aHeight)
    {
        return Mathf.RoundToInt(aHeight * m_AspectRatio);
    }
}
