/*
 * Runs the powder keg power. After the cast animation, UnleashPower builds the hit data, spawns
 * the keg FX at the combat zone center, plays its sounds and starts a timed explosion. KegExplode
 * then shakes the camera, plays the blast, hits each targetable enemy within range of the keg, and
 * returns the keg FX to its pool. Finally, it forces the power done. Because all coroutines stop
 * when the power ends, a power that ends before the delay deals no damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class PowderKegPower : Power
{
    const float EXPLOSION_DURATION  = 1.0f;
    const float SPAWN_DURATION      = 1.5f;

	private PowderKegData m_TypedPowerData;

    // applied when explosion fx start
    private HitData m_HitData;
    private PlayingFX m_ActivateFX;
    private Vector3 m_SpawnPosition;

	public override void Cast()
	{
        m_TypedPowerData = mPowerData.SpecificData as PowderKegData;
		// Wait for the animation end to call "UnleashPower"
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();

		// Create Powerdata
        m_HitData = new HitData(/*FlatBase*/ m_TypedPowerData.m_FlatBaseDamage, /*Caster*/ mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_AP,
            PowerColor = mPowerData.PowerColor
		};

        // Falls back to the caster's position when no combat zone is active.
        m_SpawnPosition = GetScreenCenterPos();

        m_ActivateFX = PlayPowerFX(m_TypedPowerData.m_ActivateFX, m_SpawnPosition, Vector3.zero, GetDuration());

        GameAudioManager.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AppearSFX, m_ActivateFX.transform, 1.0f, 0.0f);
        GameAudioManager.Instance.Play3DSoundWithParent(m_TypedPowerData.m_FuseSFX, m_ActivateFX.transform, 1.0f, 0.0f);


        StartCoroutine(KegExplode());
	}    

    private System.Collections.IEnumerator KegExplode()
    {
        // The blast delay is the fixed spawn time plus the configured cooldown. For example, a
        // cooldown of 2 makes the keg explode 3.5 seconds after unleash.
        yield return new WaitForSeconds(SPAWN_DURATION + m_TypedPowerData.m_CooldownBeforeExplosion);

        var combatCamera = CombatManager.Instance.GetCombatCamera;
        var camShake = new CamShake(m_TypedPowerData.m_CameraShakeDuration, m_TypedPowerData.m_CameraShakeIntensity, m_TypedPowerData.m_CameraShakeDamping);

        // The shake is skipped when there is no combat camera.
        if (combatCamera != null)
        {
            combatCamera.AddCameraShake(camShake);
        }

        var explosionFX =  PlayPowerFX(m_TypedPowerData.m_ExplosionFX, m_ActivateFX.transform.position, Vector3.zero);
        GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_ExplodeSFX, explosionFX.transform.position, 0.0f, 500.0f);

        // Launch damage
        DoPowerDamage(m_ActivateFX.transform);

        // Damage is applied before the keg FX is pooled, because the blast center is read from its
        // transform.
        m_ActivateFX.AddToPool();

        // The power stays active until the camera shake has run its course.
        yield return new WaitForSeconds(m_TypedPowerData.m_CameraShakeDuration);

        PowerActivationManager.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    private void DoPowerDamage(Transform aCenter)
    {
        // Enemies are gathered on the enemy layer within m_ExplosionRange of the keg. Untargetable
        // ones get neither impact FX nor damage.
        var controllers = CombatEnemyUtil.GetEnemiesInRange(aCenter.position, m_TypedPowerData.m_ExplosionRange, null, (int)LayerMaskConstants.ENEMY);

        for (int i = 0; i < controllers.Count; i++)
        {
            if (controllers[i].IsTargetable())
            {
                PlayPowerFX(m_TypedPowerData.m_ImpactFX, controllers[i].Position, Vector3.zero);
                controllers[i].ReceiveHit(m_HitData);
            }
        }
    }

    private Vector3 GetScreenCenterPos()
    {
        if (EnemySpawnManager.Instance.GetCurrentCombatZone() == null)
        {
            return mCaster.transform.position;
        }

        return EnemySpawnManager.Instance.GetCurrentCombatZone().m_Center.transform.position;
    }

    // on power done (managed in child class)
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();										// stop fx cooldown
    }
}
