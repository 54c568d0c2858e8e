/*
 * Holds a knocked-up character until it lands, then optionally plays a landing effect and sound
 * and ends. A coroutine started in OnEnter does all the work, so OnUpdate is empty.
 */
using UnityEngine;
using BelmeZa;

public class KnockedInAirBehavior : CrowdControledBehaviour
{
    BelmeZa.RData m_LandingFX;
    float m_LandingFXDuration;
    string m_LandingSFX = string.Empty;

    public override void OnEnter(object[] aParams)
    {
        base.OnEnter(aParams);
        // The landing data is optional, but when it is given it needs all three entries: an RData,
        // a float duration and a string sound.
        if (aParams != null && aParams.Length > 0)
        {
            m_LandingFX = (BelmeZa.RData)aParams[0];
            m_LandingFXDuration = (float)aParams[1];
            m_LandingSFX = (string)aParams[2];
        }
        StartCoroutine(WaitTillGroundedAnRelease());
    }

    System.Collections.IEnumerator WaitTillGroundedAnRelease()
    {
        // Without this delay, a character still grounded at the moment of the knock would skip the
        // loop and end at once.
        yield return new WaitForSeconds(0.1f);

        while (!m_Character.IsGrounded() && !m_Character.IsDead())
        {
            yield return null;
            // Each airborne frame pulls the character back to the nearest point inside the arena.
            transform.position = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_Character.Collider, transform.position);
        }
        
        // Landing FX
        if (m_LandingFX != null)
        {
            MonoSingleton<FXManager>.Instance.PlayFX(m_LandingFX, m_Character.Position, Vector3.zero, m_LandingFXDuration, "Power");
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_LandingSFX, m_Character.Position);
        }

        // End
        yield return new WaitForSeconds(0.1f);
        OnBehaviorDone();
    }

    public override void OnUpdate()
    {

    }
}
