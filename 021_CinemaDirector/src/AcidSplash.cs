/*
 * Spawns a short-lived acid zone that applies damage over time to characters entering it. A
 * countdown in Update returns the effect to the pool when the duration runs out. The fight-done
 * event can return it earlier, and OnDisable drops that subscription.
 */
using UnityEngine;

public class AcidSplash : EffectZone
{
	private float mDuration;

	public void Init(CharacterController iThrower, SpiderGuardData aData, int aDamage, float aDuration, string aPoolGroupName, EPowerColor aPowerColor)
	{
		mDuration = aDuration;
        DamageOverTimeData data = new DamageOverTimeData();
        data.HitFrequency = aData.AcidPuddleHitFrequency;
        data.m_StatusClass = typeof(DamageOverTimeEffect);
		HitData d = new HitData(aDamage, iThrower, null);
		d.PowerColor = aPowerColor;
		d.HitSoundName = "SpiderGoblin_Puddle_Damage_SFX";
		data.m_HitData = d;
        AddStatus(data);
        

        BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.OnFightDone += OnFightDone;
	}

	private void Update()
	{
		DestroySplash();
	}

	/// <summary>
	/// Example: with a 2-second duration, each frame's delta time is subtracted until the value
	/// drops below zero, and the check on the next frame pools the effect.
	/// </summary>
	private void DestroySplash()
	{
		if (mDuration < 0)
		{
			GetComponent<PlayingFX>().AddToPool();
		}
		else
		{
			mDuration -= Time.deltaTime;
		}
	}

	protected override void OnEnterCollider(CharacterController aCharacter)
	{
		for (int i = 0; i < mStatusEffectList.Count; i++)
		{
			// Characters that already carry a damage-over-time component are skipped, so
			// overlapping splashes do not stack. Each added effect is recorded per character in
			// the zone's shared map.
			if (aCharacter.gameObject.GetComponent<DamageOverTimeEffect>() == null)
			{
				var effect = aCharacter.gameObject.AddComponent(mStatusEffectList[i].m_StatusClass) as StatusEffect;
				effect.Init(mStatusEffectList[i]);

				if (!mStatusByGameCharacter.ContainsKey(aCharacter))
				{
					mStatusByGameCharacter[aCharacter] = new System.Collections.Generic.List<StatusEffect>();
				}
				mStatusByGameCharacter[aCharacter].Add(effect);
			}
		}
	}

	public override void OnDisable()
	{
		BelmeZa.MonoSingleton<EnemySpawnManager>.Instance.OnFightDone -= OnFightDone;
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
