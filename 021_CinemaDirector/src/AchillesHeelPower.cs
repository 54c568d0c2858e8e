/*
 * Drops a foot effect on the enemy closest to the caster, or ahead of the caster when there is
 * none. After a falling delay it shakes the camera, damages every enemy in range and gives each
 * targetable one a squished status. Cast hands UnleashPower to the caster as a callback, and
 * UnleashPower sets the spawn point and starts the ApplyEffects coroutine that runs the timed
 * steps. Squished enemies are tracked through DeathReached, and the power is forced done once that
 * list is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

/// <summary>
// AchillesHeel is an ability enabling the knight to stun enemies around him,
// It activates always on the closest enemy that the knight can see (or if none are found then places itself near to the knight).
/// </summary>
public class AchillesHeelPower : Power 
{
    // Variables
    private AchillesHeelData m_TypedPowerData = null;
    private PlayingFX m_LegoFoot;
    private Vector3 m_CenterPos;
    private HitData m_HitData = null;
    private List<CharacterController> m_StunedEnemies;
    private CombatCamera m_Cam;
    private CamShake m_CamShake;
    private Coroutine m_ApplyEffectsRoutine;

    // Methods
    #region Methods
    public override void Cast()
    {
        // SpecificData must hold an AchillesHeelData, because every later step reads this field
        // without a null check.
        m_TypedPowerData = this.mPowerData.SpecificData as AchillesHeelData;

        mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        SetSpawnPosition();

        m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
        m_CamShake = new CamShake(m_TypedPowerData.m_CameraShakeDuration, m_TypedPowerData.m_CameraShakeIntensity, m_TypedPowerData.m_CameraShakeDamping);

        // A fresh list is made on each unleash, and it must exist before ApplyEffects starts,
        // since ApplySquichedEffect adds to it.
        m_StunedEnemies = new List<CharacterController>();
        // Relies on m_CenterPos being set by SetSpawnPosition above. The foot FX lasts for the
        // power's duration and is the parent for all three sounds.
        m_LegoFoot = PlayPowerFX(m_TypedPowerData.m_LegoFoot, m_CenterPos, Vector3.zero, GetDuration(), -1, false);
        m_ApplyEffectsRoutine = StartCoroutine(ApplyEffects());

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AppearSFX, m_LegoFoot.transform, 1f, 0f);
    }

    IEnumerator ApplyEffects()
    {
        // Timeline example: with a falling duration of 0.5 s, a hit duration of 1 s and an end
        // delay of 0.5 s, the impact lands at 0.5 s and the done check runs 2 s after unleash.
        yield return new WaitForSeconds(m_TypedPowerData.m_FallingDuration);

        if (m_Cam != null)
        {
            m_Cam.AddCameraShake(m_CamShake);
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_HitSFX, m_LegoFoot.transform, 1f, 0f);

        // SQUASH exisiting enemies around the spawnPoint
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(m_LegoFoot.transform.position, m_TypedPowerData.m_Radius);
        if (enemies != null)
        {
            m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, this.mPowerData.m_PowerElement);
            m_HitData.PowerColor = m_TypedPowerData.GenericData.PowerColor;
            m_HitData.AttackPowerPercent = m_TypedPowerData.m_AP;

            // Walking backwards keeps the unvisited indices valid if the current entry leaves this
            // list during the hit.
            for (int i = enemies.Count - 1; i >= 0; i--)
            {
                //Damage
                enemies[i].ReceiveHit(m_HitData);

                //Stun
                ApplySquichedEffect(enemies[i]);
            }
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_HitDuration);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_DisapperaSFX, m_LegoFoot.transform, 1f, 0f);

        // Delay the power kill (for exemple to let the ending sound clip to ends)
        yield return new WaitForSeconds(m_TypedPowerData.m_EndPowerDelay);

        CheckForcePowerDone();
    }

    /// <summary>
    /// While squished enemies remain, the power stays alive, and OnDeathReached repeats this check
    /// as each of them dies.
    /// </summary>
    private void CheckForcePowerDone()
    {
        // Kill power if no stuned enemy remaining
        if (m_StunedEnemies.Count == 0)
        {
             MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_TypedPowerData.GenericData.PowerID);
        }
    }

    private void OnDeathReached(CharacterController aEnemy)
    {
        // Each tracked enemy is detached once, either here or in ManagePowerDone, so the handler
        // cannot fire for an enemy that is no longer in the list.
        aEnemy.DeathReached -= OnDeathReached;
        m_StunedEnemies.Remove(aEnemy);

        CheckForcePowerDone();
    }

    private void ApplySquichedEffect(CharacterController aEnemy)
    {
        // An enemy is tracked only if it is targetable and AddStatusEffect returns an effect. The
        // stun length is m_StunDuration scaled by PowerUtil.GetEffect with the power color.
        if (aEnemy != null && aEnemy.IsTargetable())
        {
            SquishedEffect effect = aEnemy.AddStatusEffect<SquishedEffect>(mPowerData.PowerColor);
            if (effect != null)
            {
                StatusEffectData effectData = new StatusEffectData();
                effectData.m_StatusClass = typeof(SquishedEffect);
                effectData.m_Duration = PowerUtil.GetEffect(m_TypedPowerData.m_StunDuration, mPowerData.PowerColor);
                effectData.m_PowerColor = mPowerData.PowerColor;
                effectData.m_PowerElement = mPowerData.m_PowerElement;
                effect.Init(effectData);

                m_StunedEnemies.Add(aEnemy);
                aEnemy.DeathReached += OnDeathReached;
            }
        }
        else
        {
            m_StunedEnemies.Remove(aEnemy);
        }
    }

    private void SetSpawnPosition()
    {
        // Spawn on the nearest enemy if there is one, otherwise in front of the caster
        CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position);
        if (closestEnemy != null)
        {
            m_CenterPos = closestEnemy.transform.position;
        }
        else
        {
            // Example: with no enemy, a caster at (0,0,0) facing +z with a spawn distance of 3
            // gives a spawn point of (0,0,3).
            m_CenterPos = mCaster.transform.position + mCaster.transform.forward * m_TypedPowerData.m_SpawnDistance;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopping the coroutine first means a cancel in mid-sequence cannot deal hits, play
        // sounds or force done afterwards.
        if (m_ApplyEffectsRoutine != null)
        {
            StopCoroutine(m_ApplyEffectsRoutine);
            m_ApplyEffectsRoutine = null;
        }

        // Only a cancel stops the shake and pools the foot early. On a normal end the FX runs out
        // its own duration.
        if (a_IsPowerCanceled == true)
        {
            if (m_Cam != null)
            {
                m_Cam.StopCamShake();
            }

            if (m_LegoFoot != null)
            {
                m_LegoFoot.AddToPool();
            }
        }

        // Detaching from every remaining enemy means their deaths no longer reach this power once
        // it is done.
        if (m_StunedEnemies != null)
        {
            for (int i = 0; i < m_StunedEnemies.Count; i++)
            {
                m_StunedEnemies[i].DeathReached -= OnDeathReached;
            }

            m_StunedEnemies.Clear();
        }
    }
    #endregion
}
