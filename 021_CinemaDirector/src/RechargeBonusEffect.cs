/*
 * Grants the knight a recharge bonus for the effect's duration unless its current power color is
 * on the challenge immunity list.
 */
using BelmeZa;
using UnityEngine;

public class RechargeBonusEffect : StatusEffect
{
    RechargeBonusEffectData m_TypedData;
    KnightController        m_KnightController;
    bool                    m_BuffAdded;

    public RechargeBonusEffect()
    { }

	public override void Init(StatusEffectData aStatusData)
    {
        base.Init(aStatusData);

        m_BuffAdded = false;
        m_TypedData = aStatusData as RechargeBonusEffectData;

        m_KnightController = GetComponent<KnightController>();
        if (m_KnightController != null &&
            !MonoSingleton<ChallengeManager>.Instance.IsColorInImmunityList(m_KnightController.CurrentPower.PowerColor))
        {
            // m_BuffAdded records whether the bonus was applied, so EffectDone removes only what
            // was added, using the same modifier value.
            m_BuffAdded = true;
            m_KnightController.AddRechargeBonus(m_TypedData.m_RechargeModifier);
        }
    }

    protected override void EffectDone()
    {
        if (m_KnightController != null && m_BuffAdded)
        {
            m_KnightController.RemoveRechargeBonus(m_TypedData.m_RechargeModifier);
        }
        base.EffectDone();
    }
}
