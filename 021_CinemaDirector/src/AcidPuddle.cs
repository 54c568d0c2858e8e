/*
 * Sets up a ground zone that repeatedly damages characters on the opposing side and returns its
 * effect to the pool when the current fight ends. Init builds the status and subscribes to the
 * fight-done event, and OnDisable and OnFightDone both unsubscribe.
 */
using UnityEngine;

public class AcidPuddle : EffectZone
{
	public void Init(CharacterController iThrower, float aHitFrequency, float aDamage, string aPoolGroupName, EPowerColor aPowerColor, bool isPercentDamage = false, bool isForbiddenDamage = false)
	{
		DamageOverTimeData data = new DamageOverTimeData();
		data.HitFrequency = aHitFrequency;
		data.m_StatusClass = typeof(DamageOverTimeEffect);
		data.m_DamageIsPercent = isPercentDamage;
		data.m_IsForbiddenGPI = isForbiddenDamage;
		// aDamage is the percentage used when isPercentDamage is set, and it is also truncated to
		// an int for the flat damage below.
		data.m_DamagePercent = aDamage;
		// Enemies are targeted when the thrower is an ally, and knights otherwise, including when
		// there is no thrower.
		m_CollisionSampler.m_LayerMask = ((iThrower != null) && iThrower.IsAlly()) ? (1 << LayerConstants.ENEMY) : (1 << LayerConstants.KNIGHT);
		HitData d = new HitData((int)aDamage, iThrower, null);
		d.PowerColor = aPowerColor;;
		d.HitSoundName = "SpiderGoblin_Puddle_Damage_SFX";
		data.m_HitData = d;
		AddStatus(data);
		
		BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += OnFightDone;
	}

	public override void OnDisable()
	{
		if (BelmeZa.MonoSingleton<EnemySpawnManager>.IsInstantiated)
		{
			BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
		}
		
		base.OnDisable();
	}
	
	private void OnFightDone()
	{
		BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
		
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			playingFX.AddToPool();
			playingFX = null;
		}
	}
}
