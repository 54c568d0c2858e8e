/*
 * A timed effect zone that damages characters inside with a single damage-over-time status and
 * destroys its own object when the duration runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FireTrail : EffectZone
{
    private float mDuration;

    /// <summary>
    /// Builds a FireTrailDamageOverTimeEffect whose hit carries no source objects and registers it,
    /// offering it at once to characters already inside.
    /// </summary>
    public void Init(float aHitFrequency, int aDamage, float aDuration, EPowerColor aPowerColor)
    {
        this.mDuration = aDuration;
        DamageOverTimeData lData = new DamageOverTimeData();
        lData.HitFrequency = aHitFrequency;
        lData.m_StatusClass = typeof(FireTrailDamageOverTimeEffect);
        lData.m_HitData = new HitData(aDamage, null, null);
        lData.m_HitData.PowerColor = aPowerColor;

        this.AddStatus(lData);
    }

    void Update()
    {
        this.DestroySplash();
    }

    private void DestroySplash()
    {
        // The object is destroyed on the first frame after the remaining time drops below zero.
        if (this.mDuration < 0)
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }
        else
        {
            this.mDuration -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Replaces the base entry handling: there is no OnCharacterAdded, no crowd control and no
    /// immunity test. A character already carrying any FireTrailDamageOverTimeEffect, from this or
    /// another trail, gets nothing new.
    /// </summary>
    protected override void OnEnterCollider(CharacterController aCharacter)
    {
        for (int i = 0; i < this.mStatusEffectList.Count; i++)
        {
            if (aCharacter.gameObject.GetComponent<FireTrailDamageOverTimeEffect>() == null)
            {
                StatusEffect lNewStatus = aCharacter.gameObject.AddComponent(this.mStatusEffectList[i].m_StatusClass) as StatusEffect;
                lNewStatus.Init(this.mStatusEffectList[i]);

                if (!this.mStatusByGameCharacter.ContainsKey(aCharacter))
                    this.mStatusByGameCharacter[aCharacter] = new List<StatusEffect>();
                this.mStatusByGameCharacter[aCharacter].Add(lNewStatus);
            }
        }
    }
}
