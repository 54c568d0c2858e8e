/*
 * Freezes every targetable enemy with a frost nova and makes each frozen enemy burst when it dies.
 * UnleashPower prepares the shared hit and paralysis data, plays the nova and a tinted weapon
 * glow, then starts WaitAndFreezeEnemies, which hits, freezes and subscribes OnEnemyKilled on each
 * enemy. m_Enemies records those subscriptions, and ManagePowerDone removes them, ends the freezes
 * on cancel and fades the glow.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class CoolMovesPower : Power
{
	private const float DELAY_BEFORE_FREEZE = 0.5f;

	private const float EXPLOSION_LIFETIME = 2f;

	private const float NOVA_LIFETIME = 3f;

	private const string ACTIVATION_SFX = "CoolMoves_Activation_SFX";

	private const string EXPLOSION_SFX = "CoolMoves_Explosion_SFX";

	private CoolMovesData m_PowerData;

	private HitData m_NovaHitData;

	private HitData m_ExplosionHitData;

	private ParalyzedEffectData m_EffectData;

	private PlayingFX m_WeaponFXGO;

	private ParticleSystem[] m_ParticleSystems;

	private List<CharacterController> m_Enemies;

	public override void Cast()
	{
		m_PowerData = base.mPowerData.SpecificData as CoolMovesData;
		base.mCaster.CastPower(base.mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_NovaHitData = new HitData(m_PowerData.m_NovaFlatBaseDmg, base.mCaster, base.mPowerData.m_PowerElement);
		m_NovaHitData.PowerColor = base.mPowerData.PowerColor;
		m_NovaHitData.AttackPowerPercent = m_PowerData.m_NovaAttackPrecent;
		m_ExplosionHitData = new HitData(m_PowerData.m_ExplosionFolatBaseDmg, base.mCaster, base.mPowerData.m_PowerElement);
		m_ExplosionHitData.PowerColor = base.mPowerData.PowerColor;
		m_ExplosionHitData.AttackPowerPercent = m_PowerData.m_ExplosionAttackPercent;
		m_EffectData = new ParalyzedEffectData();
		m_EffectData.m_Color = Color.blue;
		m_EffectData.m_StatusEffectFX = FXToRDataMapper.GetValue(EFX.GENERIC_ICE);
		m_EffectData.m_PoolName = "Power";
		m_EffectData.m_Duration = m_PowerData.m_FreezeDuration;
		m_EffectData.m_FadeTime = m_PowerData.m_WaitingTimeFadeParticules;
		m_EffectData.m_StatusClass = typeof(ParalyzedEffect);
		m_EffectData.m_PowerColor = base.mPowerData.PowerColor;
		m_EffectData.m_PowerElement = base.mPowerData.m_PowerElement;
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SFX, base.mCaster.transform);
		PlayPowerFX(m_PowerData.m_FrostNovaFX, base.mCaster.transform.position, Vector3.zero, NOVA_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules, NOVA_LIFETIME);
		SetWeaponFX();
		SetWeaponFXColor();
		// This coroutine is started by name. If the power ends within the first half second,
		// StopAllCoroutines in ManagePowerDone halts it before any freeze lands.
		StartCoroutine("WaitAndFreezeEnemies");
	}

	private void ApplyFreeze(CharacterController aEnemy)
	{
		ParalyzedEffect paralyzedEffect = aEnemy.AddStatusEffect<ParalyzedEffect>(base.mPowerData.PowerColor);
		// AddStatusEffect can return null, and in that case the enemy takes the nova hit but is
		// not frozen.
		if (paralyzedEffect != null)
		{
			paralyzedEffect.Init(m_EffectData);
		}
	}

	private IEnumerator WaitAndFreezeEnemies()
	{
		yield return new WaitForSeconds(DELAY_BEFORE_FREEZE);
		m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();
		// An empty list ends the power at once through the activation manager. A null list only
		// ends the coroutine, without forcing the power done.
		if (m_Enemies != null && m_Enemies.Count <= 0)
		{
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(base.mPowerData.PowerID);
		}
		else
		{
			if (m_Enemies == null)
			{
				yield break;
			}
			for (int i = 0; i < m_Enemies.Count; i++)
			{
				CharacterController enemy = m_Enemies[i];
				// The death handler is attached before the nova hit, so if that hit raises
				// DeathReached the enemy already explodes.
				enemy.DeathReached += OnEnemyKilled;
				enemy.ReceiveHit(m_NovaHitData);
				ApplyFreeze(enemy);
			}
		}
	}

	private void OnEnemyKilled(CharacterController aEnemy)
	{
		// Unsubscribing first means each enemy triggers at most one explosion.
		aEnemy.DeathReached -= OnEnemyKilled;
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(EXPLOSION_SFX, aEnemy.transform);
		PlayPowerFX(m_PowerData.m_ExplosionFX, aEnemy.transform.position, Vector3.zero, EXPLOSION_LIFETIME + m_PowerData.m_WaitingTimeFadeParticules, EXPLOSION_LIFETIME);
		// The blast is centred on the caster's position, not the dead enemy's, and hits only
		// targetable enemies. A kill here can raise another subscribed enemy's handler, which
		// chains explosions.
		List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange(base.mCaster.transform.position, m_PowerData.m_ExplosionRadius);
		for (int i = 0; i < enemiesInRange.Count; i++)
		{
			if (enemiesInRange[i] != null && enemiesInRange[i].IsTargetable())
			{
				enemiesInRange[i].ReceiveHit(m_ExplosionHitData);
			}
		}
	}

	private void SetWeaponFX()
	{
		Vector3 position = base.mCaster.GetWeaponBone().position;
		m_WeaponFXGO = MonoSingleton<FXManager>.Instance.PlayFX(GetWeaponFx(), position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, "Power", GetDuration());
		// Parenting to the weapon bone with zero local position and rotation keeps the glow on the
		// weapon as it moves.
		m_WeaponFXGO.transform.parent = base.mCaster.GetWeaponBone().transform;
		m_WeaponFXGO.transform.localPosition = Vector3.zero;
		m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;
		// The Aaron glow never has its MeleeWeaponTrail enabled, and SetWeaponFXColor also skips
		// the trail for Aaron.
		if (base.mCaster.GetKnightType() != EKnightType.Aaron)
		{
			m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
		}
	}

	private EFX GetWeaponFx()
	{
		return base.mCaster.GetKnightType() switch
		{
			EKnightType.Macy => EFX.MACY_YELLOW_WEAPON_GLOW, 
			EKnightType.Aaron => EFX.AARON_YELLOW_WEAPON_GLOW, 
			EKnightType.Lance => EFX.LANCE_YELLOW_WEAPON_GLOW, 
			EKnightType.Axl => EFX.AXL_YELLOW_WEAPON_GLOW, 
			_ => EFX.CLAY_YELLOW_WEAPON_GLOW, 
		};
	}

	private void SetWeaponFXColor()
	{
		GameObject weaponFX = m_WeaponFXGO.gameObject;
		m_ParticleSystems = weaponFX.GetComponentsInChildren<ParticleSystem>();
		if (base.mCaster.GetKnightType() != EKnightType.Aaron)
		{
			MeleeWeaponTrail weaponTrail = weaponFX.GetComponent<MeleeWeaponTrail>();
			// The trail colors are read out, each is overwritten with m_WeaponFXColor, and the
			// whole array is assigned back.
			Color[] colors = weaponTrail._colors;
			for (int i = 0; i < colors.Length; i++)
			{
				colors[i] = m_PowerData.m_WeaponFXColor;
			}
			weaponTrail._colors = colors;
		}
		for (int j = 0; j < m_ParticleSystems.Length; j++)
		{
			// MainModule is a handle to the particle system, so setting startColor on this local
			// copy changes the live system.
			ParticleSystem.MainModule main = m_ParticleSystems[j].main;
			main.startColor = m_PowerData.m_WeaponFXColor;
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines();
		if (m_WeaponFXGO != null)
		{
			m_WeaponFXGO.FadeAndAddToPool(m_PowerData.m_WaitingTimeFadeParticules);
		}
		// Only a cancelled power ends the freezes early. On a normal finish, each paralysis runs
		// its own duration.
		if (a_IsPowerCanceled && m_Enemies != null)
		{
			for (int i = 0; i < m_Enemies.Count; i++)
			{
				CharacterController enemy = m_Enemies[i];
				if (enemy != null)
				{
					ParalyzedEffect paralyzedEffect = enemy.GetComponent<ParalyzedEffect>();
					if (paralyzedEffect != null)
					{
						paralyzedEffect.EndEffect();
					}
				}
			}
		}
		if (m_Enemies == null)
		{
			return;
		}
		// Removing the handlers stops enemies that die later from exploding after the power is
		// over. The list is then dropped, so a repeat call returns early.
		for (int j = 0; j < m_Enemies.Count; j++)
		{
			CharacterController enemy = m_Enemies[j];
			if (enemy != null)
			{
				enemy.DeathReached -= OnEnemyKilled;
			}
		}
		m_Enemies.Clear();
		m_Enemies = null;
	}
}
