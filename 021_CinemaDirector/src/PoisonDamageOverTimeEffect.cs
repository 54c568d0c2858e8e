/*
 * Extends damage over time with a per-hit chance to attach a separate poison status, set up from
 * the extra fields in PoisonDamageOverTimeData. Each hit first rolls the chance, may add and
 * initialize the poison, and then deals the regular damage.
 */
using UnityEngine;

public class PoisonDamageOverTimeData : DamageOverTimeData
{
	public float m_ChanceToApplyPoison;
	public float m_PoisonDamage;
	public float m_PoisonHitFequency;
	public float m_PoisonDuration;
}

public class PoisonDamageOverTimeEffect : DamageOverTimeEffect
{
	private float mChanceToApplyPoison;
	private float m_PoisonHitFrequency;
	private float m_PoisonDuration;

	private PoisonDamageOverTimeData m_TypedData;
	public override void Init(StatusEffectData aStatusData)
	{
		base.Init(aStatusData);
		m_TypedData = aStatusData as PoisonDamageOverTimeData;
		mChanceToApplyPoison = m_TypedData.m_ChanceToApplyPoison;
		m_PoisonHitFrequency = m_TypedData.m_PoisonHitFequency;
		m_PoisonDuration = m_TypedData.m_PoisonDuration;
		
	}
	
	protected override void GiveHit(HitData aHitData)
	{
		// Example: with a chance of 0.25, about one hit in four tries to poison; a chance of 0
		// never does.
		if (Random.Range(0f, 1f) < mChanceToApplyPoison)
		{
			PoisonEffect effect = m_Controller.gameObject.GetComponent(typeof(PoisonEffect)) as PoisonEffect;
			// A target that already has a poison component is not poisoned again, so the poison
			// neither stacks nor refreshes.
			if (effect == null)
			{
				PoisonEffect poisonEffect = m_Controller.AddStatusEffect<PoisonEffect>(m_TypedData.m_PowerColor);
				if (poisonEffect != null)
				{
					PoisonStatusData poisonData = new PoisonStatusData 
					{
						HitFrequency = m_PoisonHitFrequency,
						m_HitData = m_TypedData.m_HitData,
						m_Duration = m_PoisonDuration,
						m_StatusClass = typeof(PoisonEffect),
						m_Caster = m_Caster,
						m_PowerColor = m_TypedData.m_PowerColor,
						m_PowerElement = m_StatusElement
					};
					poisonEffect.Init(poisonData);
				}
			}
		}
		base.GiveHit(aHitData);
	}
}
