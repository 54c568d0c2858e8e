/*
 * Runs the knight summoning on the effect object that the power spawns. Init builds one art set
 * per knight, places each knight on the ring and starts OrderKnights. OrderKnights releases the
 * knights one by one and then grants the caster speed, damage and defence effects. The buffs are
 * applied as soon as the last knight has been released, not when the knights arrive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class OrderOfKnight : MonoBehaviour
{
	public List<EachKnightScript> m_Knights;

    List<KnightAnim> m_KnightsFX;

    public void Init(OrderOfTheKnightsCodePower aPower)
    {
        InitResources(aPower);
        // m_Knights may hold at most five entries, since m_KnightsFX has five and is indexed by
        // the same i.
        for (int i = 0; i < m_Knights.Count; i++)
        {
            m_Knights[i].Init(m_KnightsFX[i], aPower, i);
        }
        StartCoroutine(OrderKnights(aPower));
    }

    public void InitResources(OrderOfTheKnightsCodePower aPower)
    {
        OrderOfTheKnightsCodeData data = aPower.TypedPowerData;

        m_KnightsFX = new List<KnightAnim>();
        // The order of this list matches the knight index, which decides both the art each knight
        // gets and its 72 degree slot on the ring.
        m_KnightsFX.Add(new KnightAnim(data.m_ArronPortal_FX, data.m_ArronTrail_FX, data.m_LanceTrail_FX));
        m_KnightsFX.Add(new KnightAnim(data.m_AxlPortal_FX, data.m_AxlTrail_FX, data.m_LanceTrail_FX));
        m_KnightsFX.Add(new KnightAnim(data.m_ClayPortal_FX, data.m_ClayTrail_FX, data.m_LanceTrail_FX));
		m_KnightsFX.Add(new KnightAnim(data.m_LancePortal_FX, data.m_LancePortal_FX, data.m_LanceTrail_FX));
		m_KnightsFX.Add(new KnightAnim(data.m_MacyPortal_FX, data.m_MacyTrail_FX, data.m_LanceTrail_FX));
    }

    IEnumerator OrderKnights(OrderOfTheKnightsCodePower aPower)
    {
        // For example, with m_hologrameTimer at 0.5 and five knights, the buffs come 0.2 + 5 × 0.5
        // = 2.7 seconds after Init.
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < m_Knights.Count; i++)
        {
            m_Knights[i].PlayKnightAnim();
            yield return new WaitForSeconds(aPower.TypedPowerData.m_hologrameTimer);
        }

        DoPowerEffet(aPower);
    }

    void DoPowerEffet(OrderOfTheKnightsCodePower aPower)
    {
		// Every effect below carries the power's color and elements and takes its length from
		// GetDuration.
		EPowerColor c = aPower.TypedPowerData.GenericData.PowerColor;
		List<EElement> e = aPower.TypedPowerData.GenericData.m_PowerElement;


        // Speed
        ChangeMoveSpeedEffect speedEffect = aPower.Caster.AddStatusEffect<ChangeMoveSpeedEffect>(c);
        // AddStatusEffect can return null; in that case this effect is skipped and the others
        // still apply.
        if (speedEffect != null)
        {
            ChangeMoveSpeedEffectData speedEffectData = new ChangeMoveSpeedEffectData();
            speedEffectData.SpeedMultiplier = aPower.GetEffect(aPower.TypedPowerData.m_SpeedMultiplier);
            speedEffectData.m_Duration = aPower.GetDuration();
            speedEffectData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
			speedEffectData.m_PowerColor = c;
			speedEffectData.m_PowerElement = e;

            speedEffect.Init(speedEffectData);
        }

        //  Damage 
        DamageDealtModifier damageEffect = aPower.Caster.AddStatusEffect<DamageDealtModifier>(c);
        if (damageEffect != null)
        {
            DamageDealtModifierEffectData damageEffectData = new DamageDealtModifierEffectData();
            damageEffectData.m_Duration = aPower.GetDuration();
            damageEffectData.m_PoolName = "Power";
            damageEffectData.DamageMultiplier = aPower.GetEffect(aPower.TypedPowerData.m_DamageMultiplier);
			// Besides the scaled multiplier, the damage modifier also receives the power's flat
			// base damage.
			damageEffectData.m_FlatDamage = aPower.TypedPowerData.m_FlatBaseDmg;
            damageEffectData.m_StatusClass = typeof(DamageDealtModifier);
			damageEffectData.m_PowerColor = c;
			damageEffectData.m_PowerElement = e;

            damageEffect.Init(damageEffectData);
        }

        // Defense
        ReceivedDamageModifierEffect defenseEffect = aPower.Caster.AddStatusEffect<ReceivedDamageModifierEffect>(c);
        if (defenseEffect != null)
        {
            ReceivedDamageModifierEffectData defenseEffectData = new ReceivedDamageModifierEffectData();
            // The defence multiplier is negated before GetEffect, so a configured value of 0.3 is
            // passed in as -0.3.
            defenseEffectData.DamageReduction = aPower.GetEffect(-aPower.TypedPowerData.m_DefenceMultiplier);
            defenseEffectData.m_Duration = aPower.GetDuration();
            defenseEffectData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
			defenseEffectData.m_PowerColor = c;
			defenseEffectData.m_PowerElement = e;

            defenseEffect.Init(defenseEffectData);
        }
    }
}
