/*
 * Each physics step, puts this camera target at the X and Z of whatever
 * GetControlledMechOverKnight returns plus the focus offset, with height fixed at the offset's Y;
 * with nothing returned it stays where it is.
 */
using UnityEngine;

public class NavigationCameraTarget : MonoBehaviour
{
    public Vector3 m_FocusOffset = Vector3.zero;

    void Awake()
    {
        UpdatePos();
    }

    void FixedUpdate()
    {
        UpdatePos();
    }

    private void UpdatePos()
    {
        var lMech = BelmeZa.MonoSingleton<CombatManager>.Instance.GetControlledMechOverKnight();
        if (lMech != null)
        {
            var lMechPos = lMech.transform.position;
            transform.position = new Vector3(lMechPos.x + m_FocusOffset.x, m_FocusOffset.y, lMechPos.z + m_FocusOffset.z);
        }
    }

    public void SetFocusOffset(Vector3 aOffset)
    {
        m_FocusOffset = aOffset;
    }
}
