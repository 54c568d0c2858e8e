/*
 * Repeated explosions centred on whoever casts the power. Cast picks the caster and a damage
 * ratio: 1 for a knight casting through CastPower, or m_BossDmgRatio for an enemy caster. For an
 * enemy caster, PowerActivationManager is activated directly. UnleashPower builds one shared hit
 * and starts MakeEpxlosions. After one second it spawns an explosion at the caster each period
 * while more than one period remains. Each explosion starts WaitAndMakeDamage, which hits every
 * character in range on the caster's target layer two seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class AwesomeAnnihilationPower : Power
{
    private const string APPEAR_SFX = "AwesomeAnnihilation_Appear";
    private const string EXPLOSION_SFX = "AwesomeAnnihilation_Explosion";

    private const float DELAY_BEFORE_EXPLOSION = 1f;
    private const float EXPLOSION_LIFETIME = 3.0f;

    private float m_DmgRatio;

    private AwesomeAnnihilationData m_PowerData;
    private WaitForSeconds m_ExplosionCD, m_ExplosionDelay;
    private HitData m_HitData;

    private CharacterController m_PowerCaster;

    public AwesomeAnnihilationPower() { }

    #region Core

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as AwesomeAnnihilationData;

        if (IsCasterKnight)
        {
            m_PowerCaster = mCaster;
            // With ratio 1 the full attack-power percent applies; with the default boss ratio, 5 ×
            // 0.5 = 2.5 percent.
            m_DmgRatio = 1f;

            mCaster.CastPower(m_PowerData.GenericData.PowerID, UnleashPower);
		}
		else
		{
            m_PowerCaster = mEnemyCaster;
            // The non-knight path goes through PowerActivationManager with the power duration
            // instead of CastPower.
            PowerActivationManager.Instance.ActivatePower(EPower.AWESOME_ANNIHILATION, GetDuration());
            m_DmgRatio = m_PowerData.m_BossDmgRatio;
		}
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_HitData = new HitData(m_PowerData.m_FlatDamage, m_PowerCaster, mPowerData.m_PowerElement)
        {
            PowerColor = mPowerData.PowerColor,
            AttackPowerPercent = m_PowerData.m_AttackPower * m_DmgRatio
        };

        m_ExplosionCD = new WaitForSeconds(m_PowerData.m_ExplosionCD);
        // Delay between an explosion appearing and dealing damage; it is fixed at 2 seconds here.
        m_ExplosionDelay = new WaitForSeconds(2f);

        if (IsCasterKnight)
        {
            PlayAuraFX(m_PowerData.m_AuraFX, m_PowerData.m_PowerColors);
        }

        StartCoroutine("MakeEpxlosions");
    }

    private IEnumerator MakeEpxlosions()
    {
        yield return new WaitForSeconds(1);

        // Spawning stops once RemainingTime is no longer above the period. With a period of 2, no
        // explosion starts once 2 or fewer seconds remain.
        while (RemainingTime > m_PowerData.m_ExplosionCD)
        {
            PlayingFX currentExplosion = PlayPowerFX(m_PowerData.m_ExplosionFX, m_PowerCaster.Position, Vector3.zero, EXPLOSION_LIFETIME);

            GameAudioManager.Instance.Play3DSound(APPEAR_SFX, currentExplosion.transform.position, 0f, 500.0f);

            // The position is captured now, so damage lands where the explosion appeared even if
            // the caster moves.
            StartCoroutine("WaitAndMakeDamage", currentExplosion.transform.position);

            yield return m_ExplosionCD;
        }
    }

    private IEnumerator WaitAndMakeDamage(Vector3 aPos)
    {
        yield return m_ExplosionDelay;

        GameAudioManager.Instance.Play3DSound(EXPLOSION_SFX, aPos, 0f, 500.0f);

        DamageEnemies(aPos);
    }

    private void DamageEnemies(Vector3 aPos)
    {
        // The target layer comes from the caster, and the range comes from m_ExplosionRange around
        // the explosion point.
        List<CharacterController> enemiesTarget = CombatEnemyUtil.GetCharactersInRange(aPos, m_PowerData.m_ExplosionRange, PowerUtil.GetTargetLayer(m_PowerCaster));

        for (int i = 0; i < enemiesTarget.Count; i++)
        {
            CharacterController curEnemy = enemiesTarget[i];

            // Unity's null check skips destroyed characters in the list.
            if (curEnemy)
            {
                curEnemy.ReceiveHit(m_HitData);
            }
        }
    }

	#endregion

	protected override void ManagePowerDone (bool a_IsPowerCanceled)
	{
        // This also cancels pending WaitAndMakeDamage coroutines, so explosions spawned just
        // before the end deal no damage.
        StopAllCoroutines();
	}
}
