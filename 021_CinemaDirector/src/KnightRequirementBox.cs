/*
 * Holds the inspector references for one knight's requirement entry: its knight type, checkbox
 * object and name label.
 */
using UnityEngine;

public class KnightRequirementBox : MonoBehaviour
{
    public EKnightType KnightType;
    public GameObject Checkbox;
    public TMPro.TextMeshProUGUI m_KnightName;
}
