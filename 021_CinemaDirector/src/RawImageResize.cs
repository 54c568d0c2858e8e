using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Resizes a RawImage to keep its texture's aspect ratio, fitted to the parent's width.
/// </summary>
public class RawImageResize : MonoBehaviour
{
    private RectTransform m_ParentRectTransform;
    private RectTransform m_RectTransform;
    private RawImage m_RawImage;

    public void ResizeFromImage()
    {
        m_ParentRectTransform = gameObject.transform.parent.GetComponent<RectTransform>();
        m_RectTransform = gameObject.GetComponent<RectTransform>();
        m_RawImage = gameObject.GetComponent<RawImage>();

        if (m_ParentRectTransform == null || m_RectTransform == null || m_RawImage == null)
        {
            return;
        }

        // The checks for width and height greater than zero prevent division by zero in the
        // formulas below.
        if (m_RawImage.texture != null && m_RawImage.texture.height > 0 && m_RawImage.texture.width > 0)
        {
            float lWidth = m_RawImage.texture.width * m_RectTransform.sizeDelta.y / m_RawImage.texture.height; // width formula with the given height
            float lHeight = m_RawImage.texture.height * m_RectTransform.sizeDelta.x / m_RawImage.texture.width; // height formula with the given width
            
            // Example: a 200x100 texture in a 300x100 rect gives width 200. If the parent is 250
            // wide, the width becomes 200; if it is 150 wide, the height becomes 100*300/200 = 150.
            if (lWidth < m_ParentRectTransform.sizeDelta.x)
            {
                m_RectTransform.sizeDelta = new Vector2(lWidth, m_RectTransform.sizeDelta.y); // resize width
            }
            else
            {
                m_RectTransform.sizeDelta = new Vector2(m_RectTransform.sizeDelta.x, lHeight); // resize height
            }
        }
    }
}
