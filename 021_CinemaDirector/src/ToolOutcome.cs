/*
 * Runs an outcome phase that keeps firing piercing projectiles from the caster toward the farthest
 * enemy. InitialisePhase builds one HitData shared by every projectile, and ActivateEffects starts
 * the loop sound and the first shot. Each AddProjectile restarts the Cooldown coroutine, which
 * fires the next shot. Shots therefore repeat every m_ProjectileFxCooldown seconds until
 * ManagePhaseDone stops the chain. Projectiles leave m_ProjectileList when they exit the arena,
 * and any left at phase end are destroyed in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class ToolOutcome : ComboPowerOutcome
{
	private ToolOutcomeData m_TypedData;

	private AudioObject m_LoopSfx;

	private Coroutine m_Cooldown;

	private HitData m_HitData;

	private List<ToolOutcomeProjectile> m_ProjectileList;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		this.m_TypedData = (aPhaseData as ToolOutcomeData);
		this.m_ProjectileList = new List<ToolOutcomeProjectile>();
		this.m_HitData = new HitData(this.m_TypedData.m_FlatDamage, this.m_Caster, this.m_PowerData.m_PowerElement)
		{
			AttackPowerPercent = this.m_TypedData.m_AttackPowerPercent,
			PowerColor = this.m_PowerData.PowerColor,
			HitFX = this.m_TypedData.m_ImpactFx,
			HitFXColors = this.m_TypedData.m_ImpactFxColorList,
			FxPoolName = "Power",
			HitSoundName = this.m_TypedData.m_HitSfx,
			IsCrit = true
		};
	}

	public override void ActivateEffects()
	{
		this.AddLoopSfx();
		this.AddProjectile();
	}

	private void AddLoopSfx()
	{
		this.m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(this.m_TypedData.m_LoopSfx, 1f, 0f);
		if (this.m_LoopSfx != null)
		{
			// Clearing the field when playback completes keeps ManagePhaseDone from stopping a
			// sound that has already ended.
			this.m_LoopSfx.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject)
			{
				this.m_LoopSfx = null;
			});
		}
	}

	private IEnumerator Cooldown()
	{
		float time = 0f;
		while (time < this.m_TypedData.m_ProjectileFxCooldown)
		{
			time += Time.deltaTime;
			yield return null;
		}
		// The list is nulled at phase end, so a shot that comes due afterwards is skipped.
		if (this.m_ProjectileList != null)
		{
			this.AddProjectile();
		}
		yield break;
	}

	private void AddProjectile()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(this.m_TypedData.m_ProjectileSfx, 1f, 0f);
		PlayingFX playingFX = this.PlayComboFX(this.m_TypedData.m_ProjectileFx, this.m_Caster.VisualTransform.position, Vector3.zero, this.m_RemainingTime, -1f);
		CharacterController farthestEnemy = CombatEnemyUtil.GetFarthestEnemy(this.m_Caster.Position, null, true);
		Vector3 direction = this.m_Caster.Position;
		ToolOutcomeProjectile projectile = playingFX.gameObject.GetComponent<ToolOutcomeProjectile>();
		// With no enemy, x and z come from two separate random angles and the result is then
		// normalized.
		if (farthestEnemy != null)
		{
			direction = farthestEnemy.Position - this.m_Caster.Position;
		}
		else
		{
			Vector3 position = this.m_Caster.Position;
			position.x += Mathf.Cos(Random.value * 360f * Mathf.Deg2Rad);
			position.z += Mathf.Sin(Random.value * 360f * Mathf.Deg2Rad);
			direction = position - this.m_Caster.Position;
		}
		direction.Normalize();
		projectile.OnMovingEnd += this.OnProjectileMovingEnd;
		projectile.Init(this.m_TypedData.m_ProjectileFxSpeed, this.m_TypedData.m_ProjectileFxRadius, playingFX, direction, this.m_HitData);
		projectile.CreateTargetHelper();
		this.m_ProjectileList.Add(projectile);
		if (this.m_Cooldown != null)
		{
			base.StopCoroutine(this.m_Cooldown);
			this.m_Cooldown = null;
		}
		this.m_Cooldown = base.StartCoroutine("Cooldown");
	}

	private void OnProjectileMovingEnd(ToolOutcomeProjectile a_Projectile)
	{
		a_Projectile.OnMovingEnd -= this.OnProjectileMovingEnd;
		// Reached only when a projectile leaves the arena, since hits do not end these
		// projectiles.
		this.PlayComboFX(this.m_TypedData.m_DestroyFx, a_Projectile.transform.position, Vector3.zero, this.m_TypedData.m_DestroyFxDuration, -1f);
		this.m_ProjectileList.Remove(a_Projectile);
		a_Projectile.Fx.AddToPool();
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		// The cooldown is stopped first, so no new shot starts while the remaining projectiles are
		// destroyed.
		if (this.m_Cooldown != null)
		{
			base.StopCoroutine(this.m_Cooldown);
			this.m_Cooldown = null;
		}
		if (this.m_ProjectileList != null)
		{
			int count = this.m_ProjectileList.Count;
			int i = 0;
			while (i < count)
			{
				this.m_ProjectileList[i].OnMovingEnd -= this.OnProjectileMovingEnd;
				this.m_ProjectileList[i].DeleteTargetHelper();
				this.PlayComboFX(this.m_TypedData.m_DestroyFx, this.m_ProjectileList[i].transform.position, Vector3.zero, this.m_TypedData.m_DestroyFxDuration, -1f);
				i++;
			}
			this.m_ProjectileList.Clear();
			this.m_ProjectileList = null;
		}
		if (this.m_LoopSfx != null)
		{
			// A canceled phase stops the loop at once; otherwise the loop fades over
			// m_LoopSfxFadeOut, 0.5 seconds by default.
			this.m_LoopSfx.Stop(aIsPhaseCanceled ? 0f : this.m_TypedData.m_LoopSfxFadeOut);
		}
	}
}
