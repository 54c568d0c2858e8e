/*
 * Adds a hit-shield count to the controller in Init and removes it in EffectDone; on a
 * KnightController each received hit lowers the stored count by one, so EffectDone takes back only
 * what is left after those hits.
 */
using UnityEngine;

public class ShieldEffect : StatusEffect
{
    KnightController mKnight;
    float mAmountOfHitToShield;

    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);

        if (m_Controller is KnightController)
        {
            mKnight = m_Controller as KnightController;
            mKnight.OnReceiveHit += OnReceiveHit;
        }

        ShieldStatusEffectData data = aData as ShieldStatusEffectData;
        mAmountOfHitToShield = data.m_AmountOfHitToShield;

        m_Controller.AddShieldEffect(mAmountOfHitToShield);
    }

    protected override void EffectDone()
    {
        m_Controller.AddShieldEffect(-mAmountOfHitToShield);
        base.EffectDone();
    }

    void OnReceiveHit(HitData aData)
    {
        mAmountOfHitToShield--;
    }
}
