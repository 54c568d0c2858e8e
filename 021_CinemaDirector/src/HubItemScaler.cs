using UnityEngine;

// Auto scale objects corresponding as the X position going away from 0

[RequireComponent(typeof(CanvasGroup))]
public class HubItemScaler : MonoBehaviour
{
    private CanvasGroup m_CanvasGroup;

    [Tooltip("The distance from 0 at which scale should be zero.")]
    public int m_CutoffDistance = 2500;

    [Tooltip("Affect alpha too.")]
    public float m_AlphaRatio = 2;

    void Awake()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();
    }

    void Start()
    {
        SetScale();
    }

    void Update()
    {
        SetScale();
    }

    /// <summary>
    /// Sets the scale. Scaling factor is proportional to distance between item and layout middle.
    /// </summary>
    private void SetScale()
    {
        if(transform != null && transform.parent != null)
        {
            // Combines the parent and item x positions, so it works as the carousel content
            // scrolls; with a cutoff of 2500 an item at x = 1250 gets a ratio of 0.5, and the
            // ratio reaches 0 at 2500.
            float ratio = Mathf.Clamp(1 - Mathf.Abs((transform.parent.localPosition.x + transform.localPosition.x) / m_CutoffDistance), 0, 1);

            transform.localScale = Vector3.one * ratio;

            if (m_CanvasGroup != null)
            {
                // With an alpha ratio of 2, alpha falls twice as fast as scale: a ratio of 0.5
                // gives alpha 0, and ratios below that give negative values, which the CanvasGroup
                // treats as fully transparent.
                m_CanvasGroup.alpha = m_AlphaRatio * (ratio - 1) + 1;
            }
        }
    }
}
