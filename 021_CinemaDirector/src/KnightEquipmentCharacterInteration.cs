/*
 * Spins the current knight around its vertical axis while the mouse is dragged horizontally after
 * a press on this object's collider, then lets it coast to a stop after release.
 */
using BelmeZa;
using UnityEngine;

public class KnightEquipmentCharacterInteration : MonoBehaviour
{
    private float m_LastXPos;
    public float m_MaxLooseRotationSpd = 2f;
    public float m_MaxRotationSpd = 10f;
    public float m_RotationSpd = 4f;
    public float m_DecelSpd = 1f;
    private float m_CurRotSpeed;
    private bool m_DragStarted;

    private void OnMouseDown()
    {
        this.m_LastXPos = Input.mousePosition.x;
        this.m_CurRotSpeed = 0;
        this.m_DragStarted = true;
    }

    private void Update()
    {
        // Speed is zeroed when no knight is shown or no drag has started, so no rotation is
        // applied.
        if (!EquipmentKnigthSpawnManager.Instance.CurrentKnight || !this.m_DragStarted)
        {
            this.m_CurRotSpeed = 0;
            return;
        }

        float xVariation = Input.mousePosition.x - this.m_LastXPos;
        this.m_LastXPos = Input.mousePosition.x;

        if (Input.GetMouseButton(0))
        {
            // Example: a 30-pixel move at a deltaTime of 0.02 with speed 4 gives 2.4 degrees;
            // larger values are clamped to 10 and keep their sign.
            this.m_CurRotSpeed = xVariation * this.m_RotationSpd * Time.deltaTime;
            this.m_CurRotSpeed = Mathf.Min(this.m_MaxRotationSpd, Mathf.Abs(this.m_CurRotSpeed)) * Mathf.Sign(this.m_CurRotSpeed);
        }
        else
        {
            // After release, speed is capped at 2 and reduced by m_DecelSpd * deltaTime each
            // frame; when a step would pass zero, the drag ends.
            this.m_CurRotSpeed = Mathf.Min(this.m_MaxLooseRotationSpd, Mathf.Abs(this.m_CurRotSpeed)) * Mathf.Sign(this.m_CurRotSpeed);
            float speedDeceleration = this.m_DecelSpd * Time.deltaTime * Mathf.Sign(this.m_CurRotSpeed);
            if (Mathf.Abs(speedDeceleration) > Mathf.Abs(this.m_CurRotSpeed))
            {
                this.m_DragStarted = false;
                this.m_CurRotSpeed = 0f;
            }
            else
            {
                this.m_CurRotSpeed -= speedDeceleration;
            }
        }

        EquipmentKnigthSpawnManager.Instance.CurrentKnight.transform.Rotate(0f, -this.m_CurRotSpeed, 0f);
    }
}
