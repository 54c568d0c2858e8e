/*
 * While active, drops gear or bolt junk behind the caster at a fixed interval. Each piece lands
 * after a short delay and hits every character in range with one shared HitData. Survivors that
 * are neither boss nor elite are knocked back and stunned. UnleashPower builds the HitData and
 * plays the aura, then starts TrailDelay. TrailDelay starts SpawnJunks at once and starts the loop
 * sound after m_TrailFxDelay. ManagePowerDone stops every coroutine, which includes the spawn loop
 * and pending hits, and then stops the loop sound.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class IronDragonPower : Power
{
    /// <summary>
    /// Negative multiplier on the enemy's forward vector, so the knockback pushes opposite to the
    /// way the enemy faces.
    /// </summary>
    private const float DISTANCE = -1f;
    /// <summary>
    /// Seconds between a junk piece appearing and its area hit.
    /// </summary>
    private const float HIT_GROUND_DELAY = 0.25f;

    private IronDragonData m_TypedPowerData;

    private AudioObject m_LoopSfx;

    /// <summary>
    /// Cached so the endless spawn loop does not allocate a new wait object on each iteration.
    /// </summary>
    private WaitForSeconds m_JunkFallDelay;
    /// <summary>
    /// Built once per unleash and reused for every junk hit.
    /// </summary>
    private HitData m_HitData;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as IronDragonData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_JunkFallDelay = new WaitForSeconds(m_TypedPowerData.m_FallingFrequency);

        m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_AttackPercent;
        m_HitData.HitSoundName = m_TypedPowerData.m_HitSfx;
        // Copies the colour array into a new list for the hit.
        m_HitData.HitFXColors = new System.Collections.Generic.List<FXColor>(m_TypedPowerData.m_CastingFxColor);
        m_HitData.FxPoolName = "Power";
        m_HitData.HitFX = m_TypedPowerData.m_ImpactFX;
        m_HitData.PowerColor = m_TypedPowerData.GenericData.PowerColor;

        AddAuraFx();
    }

    private void AddAuraFx()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);

        GameObject buff = PlayPowerFX(m_TypedPowerData.m_AuraFx, mCaster.VisualTransform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration()).gameObject;

        SimpleFollow following = buff.GetComponent<SimpleFollow>();
        following.m_Target = mCaster.VisualTransform;

        // Restarted by name, so a second unleash never runs two delay coroutines.
        StopCoroutine("TrailDelay");
        StartCoroutine("TrailDelay");
    }

    private IEnumerator TrailDelay()
    {
        WaitForEndOfFrame waitFPS = new WaitForEndOfFrame();

        // Junk spawning begins right away; only the loop sound waits for the delay.
        StartCoroutine("SpawnJunks");

        //WAIT UNTIL BODY IS COVERED
        float time = m_TypedPowerData.m_TrailFxDelay; //WE USE THE TRAIL DELAY, AS IT HAS THE SAME TIMING AS START OF TRAIL.

        // Counts down with frame deltas. Example: 1.3 s at 60 fps is about 78 frames.
        while (time > 0)
        {
            time -= Time.deltaTime;

            yield return waitFPS;
        }

        AddLoopSfx();
    }

    private IEnumerator SpawnJunks()
    {
        int rdm = Random.Range(0, 2);
        Vector3 spawnPos = -mCaster.transform.forward * m_TypedPowerData.m_FallingDistanceBehindKnight;

        while (true)
        {
            rdm = Random.Range(0, 2);
            // Example: facing +z with a distance of 2 centres the drop 2 units behind the caster's
            // position.
            spawnPos = (-mCaster.transform.forward * m_TypedPowerData.m_FallingDistanceBehindKnight) + mCaster.Position;
            spawnPos = CombatEnemyUtil.GetRandomPositionAroundPosition(spawnPos, m_TypedPowerData.m_SpawnRadius, 0, .7f);

            // Random.Range on ints excludes the upper bound, so rdm is 0 or 1: gear on 0, bolt on
            // 1.
            PlayPowerFX(rdm == 0 ? m_TypedPowerData.m_GearFX : m_TypedPowerData.m_BoltFX, spawnPos, Vector3.zero, m_TypedPowerData.m_JunkLifetime, m_TypedPowerData.m_JunkLifetime - 1);

            // Started by name with the position, so StopAllCoroutines also cancels hits that have
            // not landed yet.
            StartCoroutine("WaitAndHit", spawnPos);

            // The loop has no exit of its own; it ends only when ManagePowerDone calls
            // StopAllCoroutines.
            yield return m_JunkFallDelay;
        }
    }

    private IEnumerator WaitAndHit(Vector3 aPos)
    {
        yield return new WaitForSeconds(HIT_GROUND_DELAY);

        BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_HitSfx);

        var enemies = CombatEnemyUtil.GetCharactersInRange(aPos, m_TypedPowerData.m_AOERange);

        for (int i = 0; i < enemies.Count; i++)
        {
            CharacterController enemy = enemies[i];
            enemy.ReceiveHit(m_HitData);

            // Only characters left alive are knocked back and stunned.
            if (enemy.HP > 0)
            {
                EnemyController enemyCtrl = enemy as EnemyController;
                // Bosses and elites take the damage but skip the knockback and stun.
                if (enemyCtrl.IsBoss == false && enemyCtrl.IsElite == false)
                {
                    enemy.KnockBack(enemy.transform.forward * DISTANCE, m_TypedPowerData.m_KnockBackForce);

                    //Stun
                    AddStun(enemy);
                }
            }
        }
    }

    private void AddStun(CharacterController a_Enemy)
    {
        StunnedEffect l_Buff = a_Enemy.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);

        // When AddStatusEffect returns null, no stun is set up.
        if (l_Buff != null)
        {
            StunnedEffectData l_Data = new StunnedEffectData();

            l_Data.m_Icon = EFX.STUNNED_FX;
            l_Data.m_PoolName = "Power";
            // The base stun duration is scaled by the power colour through PowerUtil.
            l_Data.m_Duration = PowerUtil.GetEffect(m_TypedPowerData.m_StunDuration, mPowerData.PowerColor);
            l_Data.m_PowerColor = mPowerData.PowerColor;
            l_Data.m_PowerElement = mPowerData.m_PowerElement;
            l_Data.m_StatusClass = typeof(StunnedEffect);

            l_Buff.Init(l_Data);
        }
    }

    private void AddLoopSfx()
    {
        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSfx);

        if (m_LoopSfx != null)
        {
            m_LoopSfx.SetPlayingCompleteCallback(x =>
            {
                m_LoopSfx = null;
            });
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Also stops TrailDelay, so a power that ends before m_TrailFxDelay never starts its loop
        // sound.
        StopAllCoroutines();

        if (a_IsPowerCanceled == true)
        {
            if (m_LoopSfx != null)
            {
                // A cancel cuts the loop off at once; a normal end fades it over m_LoopSfxFadeOut.
                m_LoopSfx.Stop();
            }
        }
        else
        {
            if (m_LoopSfx != null)
            {
                m_LoopSfx.Stop(m_TypedPowerData.m_LoopSfxFadeOut);
            }
        }
    }
}
