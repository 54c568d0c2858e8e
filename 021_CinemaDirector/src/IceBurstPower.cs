/*
 * Runs the ice burst power. UnleashPower builds the explosion hit and the freeze data, then starts
 * PlayAppear. PlayAppear waits m_WaitAppearSfx, plays the activation effect, and places the bursts
 * evenly on a circle around the caster at a random rotation. ApplyDamage waits the explosion
 * delay, then hits and freezes targetable enemies near each burst. Melt then sinks the explosion
 * effects during the fade time, waits out the rest of the duration and forces the power to finish.
 * All of these coroutines share m_ExplosionsGOArray, and ManagePowerDone stops every one of them.
 */
using UnityEngine;
using System.Collections;

using BelmeZa;


public class IceBurstPower : Power
{

    private IceBurstData m_TypedPowerData;

    private const string ACTIVATION_SOUND = "Power_IceBurst";
    private const string EXPLOSION_SOUND = "IceBurst_Explosion";

    private const float EXPLOSION_DELAY = 1;
    /// <summary>
    /// Used as a divisor in Melt, so the effects sink 1/4 unit per second.
    /// </summary>
    private const float MELTING_SPEED = 4;

    private HitData m_HitData;
    private ParalyzedEffectData m_EffectData;
    /// <summary>
    /// Replaced in SpawnAllBursts with an array sized to m_NbOfPulses.
    /// </summary>
    private PlayingFX[] m_ExplosionsGOArray = new PlayingFX[5];

    public override void Cast()
    {

        m_TypedPowerData = mPowerData.SpecificData as IceBurstData;

        mCaster.CastPower(mPowerData.PowerID,UnleashPower);
    }
    public override void UnleashPower()
    {
        base.UnleashPower();

        m_HitData = new HitData(m_TypedPowerData.m_FlatDamageExplosion, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_ExplosionAttackPercent;
        
        m_EffectData = new ParalyzedEffectData();
        m_EffectData.m_Color = Color.white;
        m_EffectData.m_StatusEffectFX = FXToRDataMapper.GetValue(EFX.GENERIC_ICE);
        m_EffectData.m_PoolName = "Power";
        m_EffectData.m_FadeTime = m_TypedPowerData.m_WaitingTimeFadeParticules;
        // The freeze lasts whatever is left after the explosion delay. For example, a duration of
        // 8 and a delay of 3 give 5 seconds.
        m_EffectData.m_Duration = GetDuration() - m_TypedPowerData.m_ExplosionDelay;
        m_EffectData.m_StatusClass = typeof(ParalyzedEffect);
        m_EffectData.m_PowerColor = mPowerData.PowerColor;
        m_EffectData.m_PowerElement = mPowerData.m_PowerElement;

        StopCoroutine(PlayAppear());
        StartCoroutine(PlayAppear());
    }


    private IEnumerator PlayAppear()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(ACTIVATION_SOUND, 1, 0);

        float time = 0;
        // Waits frame by frame until the appear delay has passed.
        while (time < m_TypedPowerData.m_WaitAppearSfx)
        {
            time+= Time.deltaTime;
            yield return null;
        }

        PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());

        SpawnAllBursts();
    }

	private IEnumerator PlayExplosionSfx()
	{
        float time = 0;
        while (time < m_TypedPowerData.m_WaitExplosionSfx)
        {
            time += Time.deltaTime;
            yield return null;
        }

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(EXPLOSION_SOUND, 1, 0);
	}
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
    }

    private void SpawnAllBursts()
    {
        // Spaces the bursts evenly around a full circle. With 5 pulses the step is 2π/5, about
        // 1.257 rad (72°).
        float angleBetweenBurst = 2 * Mathf.PI / m_TypedPowerData.m_NbOfPulses;
        // A single random offset rotates the whole ring, so every burst keeps the same spacing.
        float totalDismatch = Random.Range(0, 2*Mathf.PI);
        // Max(0, …) keeps the array length from going negative.
        m_ExplosionsGOArray = new PlayingFX[Mathf.Max(0, m_TypedPowerData.m_NbOfPulses)];
        for (int i = 0; i < m_TypedPowerData.m_NbOfPulses; i++)
        {
            //calculating position
            Vector3 pulsePosition = new Vector3(Mathf.Cos(angleBetweenBurst * i + totalDismatch), 0, Mathf.Sin(angleBetweenBurst * i + totalDismatch)) ;
            pulsePosition *= m_TypedPowerData.m_CircleRadius;
            pulsePosition += mCaster.transform.position;


            // The ground pulse lasts exactly the explosion delay, marking each spot until
            // ApplyDamage strikes it.
            PlayPowerFX(m_TypedPowerData.m_GroundPulseFX, pulsePosition, Vector3.zero, m_TypedPowerData.m_ExplosionDelay);
            // The explosion effect lives 2 seconds plus the fade time. Melt later moves these same
            // objects.
            m_ExplosionsGOArray[i] = PlayPowerFX(m_TypedPowerData.m_ExplosionFX, pulsePosition, Vector3.zero, 2 + m_TypedPowerData.m_WaitingTimeFadeParticules, 2);
            SlowAnimation(m_ExplosionsGOArray[i].gameObject);
        }
        StartCoroutine(ApplyDamage());

        StopCoroutine(PlayExplosionSfx());
        StartCoroutine(PlayExplosionSfx());
    }

    private IEnumerator ApplyDamage()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_ExplosionDelay);

        for (int i = 0; i < m_ExplosionsGOArray.Length; i++)
        {


            // m_ExplosionDiameter is passed as the range around each burst centre.
            var enemiesToHit = CombatEnemyUtil.GetEnemiesInRange(m_ExplosionsGOArray[i].transform.position, m_TypedPowerData.m_ExplosionDiameter);
            for (int j = 0; j < enemiesToHit.Count; j++)
            {
                CharacterController enemy = enemiesToHit[j];
                // An enemy within range of two bursts is hit and frozen once for each burst.
                if (enemy.IsTargetable())
                {
                    enemy.ReceiveHit(m_HitData);

                    ApplyFreeze(enemy);
                }
            }
        }
        // Melting starts only after every burst has dealt its damage.
        StartCoroutine(Melt());
    }

    private IEnumerator Melt()
    {
        float meltingTimer = m_TypedPowerData.m_WaitingTimeFadeParticules;
        while (meltingTimer > 0)
        {
            meltingTimer -= Time.deltaTime;
            for (int i = 0; i < m_ExplosionsGOArray.Length; i++)
            {

                MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_ExplosionsGOArray[i].gameObject, false);

                Vector3 pos = m_ExplosionsGOArray[i].transform.position;
                // At 60 frames per second, each frame lowers an effect by about 0.0042. A 2-second
                // fade drops it about 0.5 units in all.
                pos.y -= Time.deltaTime / MELTING_SPEED;
                m_ExplosionsGOArray[i].transform.position = pos;
            }

            yield return null;
                
        }
        // Waits out the remaining duration. For example, a duration of 8, a delay of 3 and a fade
        // of 2 give another 3 seconds.
        yield return new WaitForSeconds(GetDuration() - m_TypedPowerData.m_ExplosionDelay- m_TypedPowerData.m_WaitingTimeFadeParticules);

        // The power is ended here through the activation manager, which leads to ManagePowerDone.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(EPower.ICE_BURST);
     
    }

    private void ApplyFreeze(CharacterController aEnemy)
    {
        // If AddStatusEffect returns null, the enemy takes the damage but is not frozen.
        ParalyzedEffect effect = aEnemy.AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor);
        if (effect != null)
        {
            effect.Init(m_EffectData);
        }
    }


    private void SlowAnimation(GameObject aObj)
    {
        // Enumerating an Animation yields its AnimationStates. Only the first Animation found in
        // the children is slowed.
        foreach (AnimationState item in aObj.GetComponentInChildren<Animation>())
        {
            item.speed = m_TypedPowerData.m_PopAnimSpeedMultiplier;
        }
    }
}
