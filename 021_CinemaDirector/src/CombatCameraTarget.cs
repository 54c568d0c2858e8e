/*
 * Keeps this object on its parent's local Z axis, level with the controlled knight's depth, and
 * refreshes it in Awake and every physics step.
 */
using UnityEngine;
using BelmeZa;

public class CombatCameraTarget : MonoBehaviour
{
    private void Awake()
    {
        UpdatePos();
    }

    private void FixedUpdate()
    {
        UpdatePos();
    }

    private void UpdatePos()
    {
        KnightController myActiveKnight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
        if (myActiveKnight != null)
        {
            // The knight's offset from the parent is projected onto world forward; for example, a
            // knight at z 12 and a parent at z 5 gives a local position of (0, 0, 7).
            float distOnForward = Vector3.Dot(myActiveKnight.transform.position - transform.parent.position, Vector3.forward);
            transform.localPosition = new Vector3(0f, 0f, distOnForward);
        }
    }
}
