/*
 * Plays a hit effect on a character each time it receives a hit, for as long as the dome is
 * active. Init subscribes to the character's HitReceived event only when an effect is given. Kill
 * unsubscribes and clears the references, so it belongs after Init.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class ProtectiveDome : MonoBehaviour
{
    private CharacterController m_targetController;

    private RData m_HitFx;
    private float m_HitFxScale;

    private List<FXColor> m_FxColor;

    public void Init(CharacterController aTarget, RData aHitFX = null, float aHitFxScale = 1f, List<FXColor> aFxColor = null)
    {
        m_targetController = aTarget;

        m_HitFx = aHitFX;
        m_HitFxScale = aHitFxScale;

        m_FxColor = aFxColor;

        if (m_HitFx !=null)
        {
            // With no effect given, there is no subscription.
            m_targetController.HitReceived += OnShieldHit;
        }
    }

    public void Kill()
    {
        m_targetController.HitReceived -= OnShieldHit;
        m_targetController = null;

        m_HitFx = null;
        m_FxColor = null;
    }

    private void OnShieldHit(CharacterController aTarget, float aDamage)
    {
        // Each hit spawns a new effect, which is parented to the target, placed at its origin and
        // scaled uniformly by m_HitFxScale.
        PlayingFX fX = FXManager.Instance.PlayFX(m_HitFx, 1f, "CombatSpecific");
        fX.SetFxColor(m_FxColor);
        fX.SetParent(m_targetController.transform);
        fX.transform.localScale = Vector3.one * m_HitFxScale;
        fX.transform.localPosition = Vector3.zero;
    }

    public CharacterController GetTarget()
    {
        return m_targetController;
    }
}
