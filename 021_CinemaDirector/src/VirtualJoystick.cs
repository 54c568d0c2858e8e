/*
 * Turns one finger's drag into a clamped 2D input vector for an on-screen stick. A two-state
 * machine run from Update waits in RELEASED for a new touch inside the knob's rect that no
 * joystick in m_OtherJoystick already holds. It then records that finger's id and start position,
 * and in PRESSED moves the knob with the drag until the finger lifts, is cancelled or disappears.
 * The other joysticks read m_FingerIndex so one finger cannot drive two sticks.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VirtualJoystick : MonoBehaviour
{
    private enum VIRTUALJOYSTICK_STATE {PRESSED, RELEASED }
    private const float MAXJOYSTICKDIST = 150;

    public Camera m_Camera;
    public RectTransform m_Joystick;
    public RectTransform m_Origin;
    public List<VirtualJoystick> m_OtherJoystick;
    [HideInInspector]
    public int m_FingerIndex = -1;

    private Vector2 m_PressedCursorPos;
    private Vector2 m_InitialPos;

    private StateMachine m_StateMachine = new StateMachine();

    private void Awake()
    {
        m_InitialPos = m_Origin.anchoredPosition;

        m_StateMachine.AddState(VIRTUALJOYSTICK_STATE.PRESSED, StateMachine.TypeActionState.OnEnter, EnterPressed);
        m_StateMachine.AddState(VIRTUALJOYSTICK_STATE.PRESSED, StateMachine.TypeActionState.Update, UpdatePressed);
        m_StateMachine.AddState(VIRTUALJOYSTICK_STATE.RELEASED, StateMachine.TypeActionState.OnEnter, EnterReleased);
        m_StateMachine.AddState(VIRTUALJOYSTICK_STATE.RELEASED, StateMachine.TypeActionState.Update, UpdateReleased);
        m_StateMachine.SetState(VIRTUALJOYSTICK_STATE.RELEASED);
    }

    void Update()
    {
        m_StateMachine.SMUpdate();
    }

    private void EnterPressed()
    {
        // Runs right after GetInputDown has stored m_FingerIndex, so GetCursorPos finds the new
        // touch and its position becomes the drag origin.
        m_PressedCursorPos = GetCursorPos();
    }
    private void UpdatePressed()
    {
        // The knob offset is the input times 150, while the input reaches 1 after 75 px of drag,
        // so the knob travels twice the finger distance, up to 150 units.
        m_Joystick.anchoredPosition = m_InitialPos + GetInput() * MAXJOYSTICKDIST;
        if(GetInputUp())
        {
            m_StateMachine.SetState(VIRTUALJOYSTICK_STATE.RELEASED);
        }
    }
    private void EnterReleased()
    {
        // Clearing the finger id lets another joystick claim that finger.
        m_FingerIndex = -1;
        m_Joystick.anchoredPosition = m_InitialPos;
        m_Origin.anchoredPosition = m_InitialPos;
    }
    private void UpdateReleased()
    {
        if(GetInputDown())
        {
            m_StateMachine.SetState(VIRTUALJOYSTICK_STATE.PRESSED);
        }
    }

    public Vector2 GetInput()
    {
        if(!m_StateMachine.CompareState(VIRTUALJOYSTICK_STATE.PRESSED))
        {
            return Vector2.zero;
        }
        
        Vector2 vDir = GetCursorPos();
        // Divides the drag by 75 on each axis and clamps the length to 1: a 30 px drag to the
        // right gives (0.4, 0), and a 150 px drag gives (2, 0), clamped to (1, 0).
        return Vector2.ClampMagnitude(new Vector2((vDir.x - m_PressedCursorPos.x)/ (MAXJOYSTICKDIST/2), (vDir.y - m_PressedCursorPos.y) / (MAXJOYSTICKDIST/2)),1);
    }
    
    private bool IsInJoystickRect(Vector2 aPos)
    {
        return RectTransformUtility.RectangleContainsScreenPoint(m_Joystick, aPos, m_Camera);
    }

    private Vector2 GetCursorPos()
    {
        // If the finger is not among the current touches, this returns the position of a default
        // Touch, which is (0, 0).
        return GetCurrentTouch().position;
    }
    private bool GetInputDown()
    {
        // Only touches that begin this frame inside the knob's rect count; the first one not held
        // by another joystick is claimed, and later ones are ignored.
        foreach(Touch vTouch in Input.touches)
        {
            if(vTouch.phase != TouchPhase.Began)
                continue;
            if (!IsInJoystickRect(vTouch.position))
                continue;
            bool vFoundOther = false;
            foreach (VirtualJoystick vOtherJoystick in m_OtherJoystick)
            {
                if (vOtherJoystick.m_FingerIndex != vTouch.fingerId)
                    continue;

                vFoundOther = true;
                break;
            }
            if(!vFoundOther)
            {
                m_FingerIndex = vTouch.fingerId;
                return true;
            }
        }
        return false;
    }
    private bool GetInputUp()
    {
        // Counts as released when the tracked finger no longer appears among the touches, or when
        // its phase is Ended or Canceled.
        bool vFingerPresent = false;
        foreach (Touch vTouch in Input.touches)
        {
            if (vTouch.fingerId == m_FingerIndex)
                vFingerPresent = true;
        }
        if (!vFingerPresent)
            return true;
        Touch vCurrentTouch = GetCurrentTouch();
        return vCurrentTouch.phase == TouchPhase.Canceled || vCurrentTouch.phase == TouchPhase.Ended;
    }

    private Touch GetCurrentTouch()
    {
        for(int i = 0; i < Input.touches.Length; ++i)
        {
            if (Input.touches[i].fingerId != m_FingerIndex)
                continue;

            return Input.touches[i];
        }
        return new Touch();
    }

}
