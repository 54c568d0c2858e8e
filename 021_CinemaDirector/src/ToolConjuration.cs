/*
 * Conjures a healer effect beside the caster and gives the caster a heal-over-time effect.
 * InitialisePhase plays the appear sound and calls AddHealer, which places the healer and then
 * adds or resets the heal. When the conjuration completes, this object moves to the current combat
 * zone's center, or to the caster if there is no zone, before reporting done.
 */
using UnityEngine;
using BelmeZa;

public class ToolConjuration : ComboPowerConjuration
{
	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		this.m_TypedData = (aPhaseData as ToolConjurationData);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(this.m_TypedData.m_AppearSfx, 1f, 0f);
		this.AddHealer();
	}

	private void AddHealer()
	{
		// The healer starts m_HealerDistance along +X from the caster and is rotated by
		// m_HealerAngleIncrementation until it sits inside the arena. With 10 degrees that allows
		// 36 tries, after which it stays at the last angle tried.
		float angle = 0f;
		float distance = this.m_TypedData.m_HealerDistance;
		Vector3 position = this.m_Caster.Position;
		position.x += Mathf.Cos(angle * Mathf.Deg2Rad) * distance;
		position.z += Mathf.Sin(angle * Mathf.Deg2Rad) * distance;
		PlayingFX playingFX = this.PlayComboFX(this.m_TypedData.m_Healer, position, Vector3.zero, this.m_RemainingTime + 3f, this.m_RemainingTime);
		int maxTries = Mathf.RoundToInt(360f / this.m_TypedData.m_HealerAngleIncrementation);
		int tries = 0;
		while (!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(playingFX.transform.position))
		{
			angle += this.m_TypedData.m_HealerAngleIncrementation;
			position = this.m_Caster.Position;
			position.x += Mathf.Cos(angle * Mathf.Deg2Rad) * distance;
			position.z += Mathf.Sin(angle * Mathf.Deg2Rad) * distance;
			playingFX.transform.position = position;
			if (++tries >= maxTries)
			{
				break;
			}
		}
		this.AddHealEffect();
	}

	private void AddHealEffect()
	{
		HealEffect healEffect = this.m_Caster.GetComponent<HealEffect>();
		// A caster that already has a heal effect gets that effect reset instead of a second one.
		if (healEffect != null)
		{
			healEffect.Reset();
			return;
		}
		healEffect = this.m_Caster.AddStatusEffect<HealEffect>(this.m_PowerData.PowerColor, true);
		if (healEffect != null)
		{
			// The heal percent is adjusted by power color, and the effect lasts for the phase's
			// remaining time.
			HealEffectData healEffectData = new HealEffectData(PowerUtil.GetEffect(this.m_TypedData.m_HealPercent, this.m_PowerData.PowerColor), this.m_TypedData.m_HealTick, 0f);
			healEffectData.m_Caster = this.m_Caster;
			healEffectData.m_Duration = this.m_RemainingTime;
			healEffectData.m_StatusClass = typeof(HealEffect);
			healEffectData.m_PowerColor = this.m_PowerData.PowerColor;
			healEffectData.m_PowerElement = this.m_PowerData.m_PowerElement;
			healEffectData.m_StatusEffectFX = this.m_TypedData.m_HealFx;
			healEffectData.m_PoolName = "Power";
			healEffect.Init(healEffectData);
		}
	}

	protected override void CallConjurationDoneEvent()
	{
		CombatZone currentCombatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		base.transform.position = ((currentCombatZone != null) ? currentCombatZone.m_Center.position : this.m_Caster.Position);
		base.ConjurationDone(base.transform, this);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
	}

	private ToolConjurationData m_TypedData;
}
