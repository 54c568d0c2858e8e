/*
 * Drives one rat along a zigzag path. Each frame it moves forward at a fixed speed and, when its
 * timer runs out, turns by an alternating yaw about the vertical axis. Init pre-turns by half the
 * angle and sets the first timer to half the interval, so the path stays centered on the starting
 * heading. For example, with an angle of 60 it starts at +30, then turns to -30, then back to +30.
 * Every trigger entry is passed to the owning power, which filters repeats.
 */
using UnityEngine;

public class RatTideRat : MonoBehaviour
{
    // ------------------------------------------------------------------------
    // MEMBERS
    // ------------------------------------------------------------------------

    private RatTidePower m_Power;
    private float m_Speed;
    private float m_DelayDirectionSwitch;
    private float m_DelayDirectionSwitchTimeRemaining;
    private bool m_JustDidAnOddRotation;
    private Quaternion m_OddRotation;
    private Quaternion m_EvenRotation;

    // ------------------------------------------------------------------------
    // METHODS
    // ------------------------------------------------------------------------

    public void Init(RatTidePower aPower, float aSpeed, float aDelayDirectionSwitch, float aAngleDirectionSwitch, bool aRandomInitialDirection)
    {
        m_Power = aPower;
        m_Speed = aSpeed;
        m_DelayDirectionSwitch = aDelayDirectionSwitch;

        // The first leg is half as long, which matches the half-angle pre-turn.
        m_DelayDirectionSwitchTimeRemaining = aDelayDirectionSwitch / 2.0f;

        float directionMultiplier = 1.0f;
        if (aRandomInitialDirection)
            directionMultiplier = Random.Range(0, 2) == 1 ? 1.0f : -1.0f;

        Vector3 axis = new Vector3(0.0f, 1.0f, 0.0f);
        transform.rotation *= Quaternion.AngleAxis(aAngleDirectionSwitch / 2.0f * directionMultiplier, axis);   // Initial pre orientation since it should do half turn at first
        // Starting with the flag set makes the first switch apply the even rotation, which turns
        // back across the starting heading.
        m_JustDidAnOddRotation = true;      // Initial state for the zigzag
        m_OddRotation = Quaternion.AngleAxis(aAngleDirectionSwitch * directionMultiplier, axis);
        m_EvenRotation = Quaternion.AngleAxis(aAngleDirectionSwitch * (-directionMultiplier), axis);
    }

    void Update()
    {
        // Move forward
        transform.position += transform.forward * m_Speed * Time.deltaTime;

        // Performing some switch if necessary
        m_DelayDirectionSwitchTimeRemaining -= Time.deltaTime;
        if (m_DelayDirectionSwitchTimeRemaining <= 0.0f)
        {
            if (m_JustDidAnOddRotation)
                transform.rotation *= m_EvenRotation;
            else
                transform.rotation *= m_OddRotation;

            m_JustDidAnOddRotation = !m_JustDidAnOddRotation;
            // The timer resets to the full interval. Any overshoot from this frame is discarded.
            m_DelayDirectionSwitchTimeRemaining = m_DelayDirectionSwitch;
        }
    }

    void OnTriggerEnter(Collider aOther)
    {
        m_Power.OnRatBeginTouch(aOther);
    }
}
