/*
 * Moves a cutscene character toward a point on command, turning it to face the way it walks, and
 * signals arrival through OnPositionReached. When it is not moving, it can keep facing a target
 * object. For as long as the component exists, it answers the back button with the
 * forbidden-back-button popup. The handler is registered in Awake and removed in OnDestroy, or
 * earlier by UnregisterAndroidCallback.
 */
using System;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Drives a character in a cutscene: walks it to a point (running animation, OnPositionReached on
/// arrival) and turns it towards another object. While it lives the back button is held, so the
/// cutscene is not interrupted.
/// </summary>
public class CutSceneController : MonoBehaviour
{
    public float m_Speed = 6f;

    public event Action OnPositionReached;

    private Animator m_Animator;
    private Vector3 m_Destination;
    private bool m_IsMoving;
    private GameObject m_LookTarget;

    private void Awake()
    {
        m_Animator = GetComponentInChildren<Animator>();
        MonoSingleton<InputManager>.Instance.RegisterBackButton(OnBackButton);
    }

    private void OnDestroy()
    {
        UnregisterAndroidCallback();
    }

    private void OnBackButton()
    {
        MonoSingleton<PopupManagerGame>.Instance.ShowForbiddenBackButton();
    }

    public void UnregisterAndroidCallback()
    {
        // Only unregisters when an InputManager instance exists.
        if (InputManager.IsInstantiated)
        {
            InputManager.Instance.UnregisterBackButton(OnBackButton);
        }
    }

    public void MoveToPosition(Vector3 aPosition)
    {
        m_Destination = aPosition;
        m_IsMoving = true;
        if (m_Animator != null)
        {
            m_Animator.SetBool("IsRunning", true);
        }
    }

    public void LookAtThat(GameObject aTarget)
    {
        m_LookTarget = aTarget;
    }

    public void StopLooking()
    {
        m_LookTarget = null;
    }

    private void Update()
    {
        if (m_IsMoving)
        {
            Vector3 vPosition = transform.position;
            // The destination is flattened to the character's height, so it only turns around the
            // vertical axis. LookAt is skipped when the character is already there, since no
            // direction exists.
            Vector3 vFlat = new Vector3(m_Destination.x, vPosition.y, m_Destination.z);
            if (vFlat != vPosition)
            {
                transform.LookAt(vFlat, Vector3.up);
            }
            // At speed 6 and 0.016 s per frame, a step is about 0.1 units. MoveTowards lands
            // exactly on the destination on the last step, so the equality check below fires.
            transform.position = Vector3.MoveTowards(vPosition, m_Destination, m_Speed * Time.deltaTime);
            if (transform.position == m_Destination)
            {
                m_IsMoving = false;
                if (m_Animator != null)
                {
                    m_Animator.SetBool("IsRunning", false);
                }
                if (OnPositionReached != null)
                {
                    OnPositionReached();
                }
            }
        }
        else if (m_LookTarget != null)
        {
            // Moving takes precedence: the look target only turns the character while it stands
            // still.
            Vector3 vTarget = m_LookTarget.transform.position;
            vTarget.y = transform.position.y;
            if (vTarget != transform.position)
            {
                transform.LookAt(vTarget, Vector3.up);
            }
        }
    }
}
