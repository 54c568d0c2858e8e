using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One side's dialog box: speaker portrait and name, the typed message and the "next" marker.
/// </summary>
public class DialogPanel : MonoBehaviour
{
    public Image m_Speaker;
    public TextMeshProUGUI m_NameLabel;
    public TextMeshProUGUI m_MessageLabel;
    public NexTypeWritterEffect m_Typewritter;
    public GameObject m_NextTriangle;
}
