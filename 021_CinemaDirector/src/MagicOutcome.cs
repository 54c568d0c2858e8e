/*
 * Fires magic projectiles that arc from above the caster to a random enemy, or to a random point
 * around the caster when no enemy is found. Each one explodes on arrival and damages every
 * targetable character in range. ActivateEffects builds the shared HitData, fires the first shot
 * and starts a looping sound. Each Shoot restarts the Cooldown coroutine, which fires again after
 * m_CooldownDuration while enough of m_RemainingTime is left. Projectiles report back through
 * OnMoveEnded, and ManagePhaseDone unhooks those still in flight and stops or fades the loop.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagicOutcome : ComboPowerOutcome
{
	private const float REVOLUTION = 360f;

	private MagicOutcomeData m_TypedData;
	private List<MagicOutcomeProjectile> m_ProjectileList;
	private Coroutine m_Cooldown;

	private HitData m_HitData;

	// This function must exist to do basic logic. Otherwise, the base will try to use base.m_TypedData which will be null.
	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as MagicOutcomeData;
	}

	private AudioObject m_LoopSfx;

	public override void ActivateEffects()
	{
		m_ProjectileList = new List<MagicOutcomeProjectile>();

		// Customize this to set the outcome damage
		m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, Color.yellow, m_PowerData.PowerColor);

		// Shoot has to come after the list and HitData are created above, since it adds to
		// m_ProjectileList and every explosion uses m_HitData.
		Shoot();
		AddLoopSfx();
	}

	
	private void AddLoopSfx()
	{
		m_LoopSfx = GameAudioManager.Instance.Play2DSound(m_TypedData.m_LoopSfx);
		
		if (m_LoopSfx != null)
		{
			// Clearing the field when playback completes keeps ManagePhaseDone from stopping or
			// fading an audio object that has already finished.
			m_LoopSfx.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
			{
				m_LoopSfx = null;
			});
		}
	}

	private IEnumerator Cooldown()
	{
		float l_Time = 0;

		while (l_Time < m_TypedData.m_CooldownDuration)
		{
			l_Time += Time.deltaTime;
			yield return null;
		}

		// With the default data this needs more than 0.6 + 2.0 = 2.6 seconds left, so the chain of
		// shots ends once a flight and its explosion no longer fit.
		if (m_RemainingTime > m_TypedData.m_ProjectileFxDuration + m_TypedData.m_ExplosionFxDuration)
		{
			Shoot();
		}
	}
	
	private void Shoot()
	{
		// Create FX
		PlayingFX l_Fx = PlayComboFX(m_TypedData.m_ProjectileFx, m_Caster.VisualReference.OverheadTransform.position, Vector3.zero, m_TypedData.m_ProjectileFxDuration);
		MagicOutcomeProjectile l_Projectile = l_Fx.GetComponent<MagicOutcomeProjectile>();
		
		// Play SFX
		GameAudioManager.Instance.Play3DSound(m_TypedData.m_ProjectileSfx, l_Projectile.transform.position);

		// Setup callback
		l_Projectile.OnMoveEnded += OnProjectileMoveEnded;

		// Init Projectile
		l_Projectile.Init(m_TypedData.m_ProjectileFxTrajectoryDuration, m_TypedData.m_VerticalAnimationCurve, m_TypedData.m_HorizontalAnimationCurve, l_Fx);

		// Get a random enemy
		CharacterController l_Enemy = CombatEnemyUtil.GetRandomEnemy(null);
		Vector3 l_MidPoint;

		if(l_Enemy != null)
		{
			l_MidPoint = l_Enemy.Position;
			l_Projectile.MoveTo(l_Enemy.VisualReference.OverheadTransform);
		}
		else
		{
			// This is a random direction in radians. The x and z offsets below each draw their own
			// distance from the min/max range.
			float l_Angle = UnityEngine.Random.value * REVOLUTION * Mathf.Deg2Rad;

			l_MidPoint = m_Caster.Position;
			l_MidPoint.x += Mathf.Cos(l_Angle) * UnityEngine.Random.Range(m_TypedData.m_ProjectileMinDistance, m_TypedData.m_ProjectileMaxDistance);
			l_MidPoint.z += Mathf.Sin(l_Angle) * UnityEngine.Random.Range(m_TypedData.m_ProjectileMinDistance, m_TypedData.m_ProjectileMaxDistance);

			// Temporarily move this to position for the animation curve to work
			transform.position = l_MidPoint;

			// The projectile reads its target's position every frame, so this outcome's own
			// transform serves as the target point.
			l_Projectile.MoveTo(transform);
		}

		m_ProjectileList.Add(l_Projectile);

		StopCooldown();
		m_Cooldown = base.StartCoroutine(Cooldown());
	}

	private void StopCooldown()
	{
		if (m_Cooldown != null)
		{
			StopCoroutine(m_Cooldown);
			m_Cooldown = null;
		}
	}
	
	private void OnProjectileMoveEnded(MagicOutcomeProjectile a_Projectile)
	{
		// Unsubscribing and removing here leaves ManagePhaseDone to unhook only the projectiles
		// still in flight.
		a_Projectile.OnMoveEnded -= OnProjectileMoveEnded;
		m_ProjectileList.Remove(a_Projectile);

		AddExplosion(a_Projectile.transform.position);
	}
	
	private void AddExplosion(Vector3 a_Pos)
	{
		// This rounds a value in [0, Length - 1]. For example, with three entries indices 0 and 2
		// each come up for a quarter of draws and index 1 for half. The array needs at least one
		// entry.
		int l_ColorIndex = Mathf.RoundToInt(UnityEngine.Random.value * (m_TypedData.m_ExplosionColorArray.Length - 1));

		PlayingFX l_Fx = PlayComboFX(m_TypedData.m_ExplosionFx, a_Pos, Vector3.zero, m_TypedData.m_ExplosionFxDuration);

		FXReference l_FxReference = l_Fx.GetComponent<FXReference>();

		FXStartColor l_Color = l_FxReference.ChildFx.GetComponent<FXStartColor>();
		l_Color.SetColor(m_TypedData.m_ExplosionColorArray[l_ColorIndex].m_ColorArray);

		CharacterController[] l_EnemyArray = CombatEnemyUtil.GetCharactersInRange(a_Pos, m_TypedData.m_ExplosionFxRange).ToArray();

		for (int i = 0; i < l_EnemyArray.Length; ++i)
		{
			if (l_EnemyArray[i] != null && l_EnemyArray[i].IsTargetable())
			{
				l_EnemyArray[i].ReceiveHit(m_HitData);
			}
		}
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		StopCooldown();

		if (m_ProjectileList != null)
		{
			for (int i = 0, l_Length = m_ProjectileList.Count; i < l_Length; ++i)
			{
				m_ProjectileList[i].OnMoveEnded -= OnProjectileMoveEnded;
			}

			m_ProjectileList.Clear();
			m_ProjectileList = null;
		}

		if (aIsPhaseCanceled)
		{
			if (m_LoopSfx != null)
			{
				m_LoopSfx.Stop();
				m_LoopSfx = null;
			}
		}
		else
		{
			if (m_LoopSfx != null)
			{
				m_LoopSfx.FadeOut(m_TypedData.m_LoopSfxFadeOut);
				m_LoopSfx = null;
			}
		}
	}
}
