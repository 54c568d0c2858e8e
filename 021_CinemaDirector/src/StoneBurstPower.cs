/*
 * Spawns a ring of timed ground explosions around the caster that damage and stun enemies, then
 * sinks the explosion effects into the ground. Cast stores the typed data and hands UnleashPower
 * to the caster as a callback. UnleashPower plays the activation effect, builds one HitData and
 * calls SpawnAllBursts. SpawnAllBursts fills m_ExplosionsGOArray, which ApplyDamage and Melt both
 * read after waiting the same m_ExplosionCooldown. ManagePowerDone stops those coroutines and
 * reports completion to PowerActivationManager.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

//=========================================================================================
public class StoneBurstPower : Power
{
    //=========================================================================================
    const string ACTIVATION_SOUND = "StoneBurst_SFX";
    const string EXPLOSION_SOUND = "StoneBurst_Explosion_SFX";
    const float EXPLOSION_DELAY = 1f;
    private const float MELTING_SPEED = 4f;

    //=========================================================================================

    private StoneBurstData m_TypedPowerData;
    private HitData m_HitData;
    private PlayingFX[] m_ExplosionsGOArray = new PlayingFX[5];

    //=========================================================================================
    public StoneBurstPower()
    {

    }

    //=========================================================================================
    public override void Cast()
    {
        // The typed data must be stored before CastPower, because the callback UnleashPower reads
        // it; when the callback runs is decided by the caster.
        m_TypedPowerData = (StoneBurstData)mPowerData.SpecificData;

        mCaster.CastPower(mPowerData.PowerID, () =>
        {
            UnleashPower();
        });
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, 0f, -1f, false);

        // A single HitData is shared by every burst and every enemy. An enemy inside the range of
        // two bursts is found by both queries, so it takes two hits and two stuns.
        m_HitData = new HitData(m_TypedPowerData.m_FlatDamageExplosion, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_ExplosionAttackPercent;

        SpawnAllBursts();
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops Melt and ApplyDamage; if the power ends before m_ExplosionCooldown has passed, no
        // damage is dealt.
        StopAllCoroutines();

        if (mPowerData != null)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
    }

    //=========================================================================================
    private void SpawnAllBursts()
    {
        // Each burst sits on a circle around the caster at equal angular steps; with 5 pulses
        // delta is 2π/5, about 72 degrees. The burst array is sized to m_NbOfPulses on each cast.
        m_ExplosionsGOArray = new PlayingFX[m_TypedPowerData.m_NbOfPulses];
        float delta = (Mathf.PI * 2f) / m_TypedPowerData.m_NbOfPulses;
        // Rotates the whole ring by a random amount on each cast; the spacing between bursts stays
        // delta.
        float offsetGlobal = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
        for (int i = 0; i < m_TypedPowerData.m_NbOfPulses; i++)
        {
            // x = cos and z = sin with y = 0 give a point on the unit circle in the ground plane,
            // which is then scaled by m_CircleRadius and moved to the caster. Example: radius 3 at
            // angle 0 gives the caster position plus (3, 0, 0).
            Vector3 pos = new Vector3(
                Mathf.Cos(delta * i + offsetGlobal),
                0,
                Mathf.Sin(delta * i + offsetGlobal)
            );
            pos *= m_TypedPowerData.m_CircleRadius;
            pos += mCaster.transform.position;

            // The ground pulse receives m_ExplosionCooldown, the same delay both coroutines wait
            // before acting.
            this.PlayPowerFX(m_TypedPowerData.m_GroundPulseFX,
                             pos,
                             Vector3.zero,
                             m_TypedPowerData.m_ExplosionCooldown,
                             -1f,
                             false
            );

            // Explosion effects are kept for the coroutines; their length is the power duration
            // plus the fade time that Melt also uses.
            m_ExplosionsGOArray[i] = this.PlayPowerFX(m_TypedPowerData.m_ExplosionFX,
                                                      pos,
                                                      Vector3.zero,
                                                      this.GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
                                                      -1f,
                                                      false
            );

            SlowAnimation(m_ExplosionsGOArray[i].gameObject);
        }

        StartCoroutine(Melt());
        StartCoroutine(ApplyDamage());
    }

    private IEnumerator ApplyDamage()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_ExplosionCooldown);

        // Every slot of the array is read here; each holds a burst, since the array is sized to
        // m_NbOfPulses.
        foreach (PlayingFX fx in m_ExplosionsGOArray)
        {
            // Each burst queries around its own centre, passing m_ExplosionDiameter as the range
            // and only the enemy layer.
            var enemies = CombatEnemyUtil.GetEnemiesInRange(fx.transform.position, m_TypedPowerData.m_ExplosionDiameter, null, (int)LayerMaskConstants.ENEMY);

            for (int i = 0; i < enemies.Count; i++)
            {
                CharacterController enemy = enemies[i];
                enemy.ReceiveHit(m_HitData);
                // The stun follows the hit, so an enemy gets a fresh stun for every burst that
                // reaches it.
                ApplyStun(enemy);
            }
        }
    }

    private IEnumerator Melt()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_ExplosionCooldown);

        float meltingTimer = m_TypedPowerData.m_WaitingTimeFadeParticules;
        // The timer runs from +W down to -W, where W is m_WaitingTimeFadeParticules, so sinking
        // lasts about 2W seconds. With W = 1 that is 2 s, and at 1/MELTING_SPEED = 0.25 units per
        // second the effects drop about 0.5 units. With W at 0 or below, the loop never runs.
        while (meltingTimer > -m_TypedPowerData.m_WaitingTimeFadeParticules)
        {
            meltingTimer -= Time.deltaTime;

            foreach (PlayingFX fx in m_ExplosionsGOArray)
            {
                // Emitters are stopped again every frame, so no new particles appear while the
                // effects sink.
                MonoSingleton<FXManager>.Instance.StopParticleEmitters(fx.gameObject);
                Vector3 pos = fx.transform.position;
                pos.y -= Time.deltaTime / MELTING_SPEED;
                fx.transform.position = pos;
            }

            yield return null;
        }
    }

    private void ApplyStun(CharacterController aEnemy)
    {
        var status = aEnemy.AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);

        StatusEffectData data = new StatusEffectData();
        // The stun length is passed through GetEffect before use.
        data.m_Duration = GetEffect(m_TypedPowerData.m_StunDuration);

        data.m_StatusClass = typeof(StunnedEffect);
        data.m_PowerColor = mPowerData.PowerColor;
        data.m_PowerElement = mPowerData.m_PowerElement;

        // AddStatusEffect can return null; the data is still built but only applied to a returned
        // effect.
        if (status != null)
            status.Init(data);
    }

    private void SlowAnimation(GameObject aObj)
    {
        // Applies m_PopAnimSpeedMultiplier to every state of the first Animation found on the
        // object or its children.
        foreach (AnimationState anim in aObj.GetComponentInChildren<Animation>())
        {
            anim.speed = m_TypedPowerData.m_PopAnimSpeedMultiplier;
        }
    }
}
