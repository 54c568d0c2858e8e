/*
 * Spawns a hologram near the battlefield centre that keeps flashing at enemies, damaging and
 * blinding every enemy inside each flash radius. UnleashPower picks the spawn point, builds one
 * hit and blind data set shared by all flashes, plays the casting, hologram and halo effects and
 * the sounds, then starts two coroutines. FlashEnemies loops with no end, and Fadeout stops it
 * after the effective duration. ManagePowerDone stops both and fades the loop sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class StandingOvationPower: Power 
{
    private StandingOvationData m_TypedPowerData;

	private Vector3             m_SpawnPoint;
    private Animator            m_HologramAnimator;

    private HitData             m_HitData;
    private BlindEffectData     m_BlindData;

    private AudioObject         m_LoopSFX;

    public override void Cast()
    {                     
        m_TypedPowerData    = mPowerData.SpecificData as StandingOvationData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        // The point is flattened to ground height, y 0, before any effect uses it.
        m_SpawnPoint        = FunctionUtil.uSetY(GetRandomPositionAroundCenter(1), 0);

        // Hit and blind data are built once and reused for every enemy in every flash.
        m_HitData           = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            PowerColor          = mPowerData.PowerColor,
            AttackPowerPercent  = m_TypedPowerData.m_AttackPower
        };

        m_BlindData         = new BlindEffectData()
        {
            m_Duration          = m_TypedPowerData.m_BlindDuration,
            m_Caster            = mCaster,
            m_PowerColor        = mPowerData.PowerColor,
            m_PowerElement      = mPowerData.m_PowerElement,
            m_StatusClass       = typeof(BlindEffect)
        };

        // FX 
        PlayingFX castingFX         = PlayPowerFX(m_TypedPowerData.m_CastingFX, 
                                                mCaster.Position, 
                                                Vector3.zero, 
                                                m_TypedPowerData.m_CastingDuration + m_TypedPowerData.m_CastingFadeoutDuration, 
                                                m_TypedPowerData.m_CastingDuration);

        castingFX.SetFxColor(m_TypedPowerData.m_CastingFXColors);
        // Parented so the casting effect follows the caster.
        castingFX.SetParent(mCaster.transform);

        PlayingFX hologramFX        = PlayPowerFX(  m_TypedPowerData.m_HologramFX, 
                                                    m_SpawnPoint, 
                                                    Vector3.zero, 
                                                    GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, 
                                                    GetDuration());
                                                    
        // Taken from the hologram's first specific child; Fadeout later triggers the hologram's
        // exit through it.
        m_HologramAnimator          = hologramFX.GetComponent<FXReference>().GetSpecificChild(0).GetComponent<Animator>();
        
        PlayPowerFX(m_TypedPowerData.m_HalosFX, 
                                                    m_SpawnPoint, 
                                                    Vector3.zero, 
                                                    m_TypedPowerData.m_HoloDuration + m_TypedPowerData.m_HoloFadeoutDuration, 
                                                    m_TypedPowerData.m_HoloDuration);

        // SFX 
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_Appear_SFX);        
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_Loop_SFX);

        StartCoroutine("Fadeout");
        StartCoroutine("FlashEnemies");
    }

    private IEnumerator FlashEnemies()
    {
        // Starts at 0, so the first flash fires on the first frame the coroutine runs.
        float nextFlashTime = 0;

        while(true)
        {
            // Checked every frame; each pass yields at its end whether or not a flash fired.
            if(Time.time > nextFlashTime) 
            {
                nextFlashTime = Time.time + m_TypedPowerData.m_DelayBetweenFlash.uGetRandom();

                List<CharacterController> enemies   = CombatEnemyUtil.GetTargetableEnemyList();

                // Only enemies that are not already blind can be aimed at, so the flashes move on
                // to new targets.
                CharacterController character       = enemies.FindAll(a => a.GetComponent<BlindEffect>() == null).uGetOne();
                Vector3 flashPosition               = new Vector3();

                if(character != null)
                {
                    flashPosition   = character.Position;
                }
                else
                {
                    // When no unblinded targetable enemy exists, the flash lands at a random spot
                    // within 10 units of the spawn point on x and z, 1 unit above it.
                    flashPosition   = m_SpawnPoint + new Vector3(Random.Range(-10f, 10f),
                                                                 1,
                                                                 Random.Range(-10f, 10f));
                }

                PlayPowerFX(m_TypedPowerData.m_FlashFX, flashPosition, Vector3.zero, 2f);

                MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_Blind_SFX);

                // Every listed enemy inside the flash radius is hit and blinded, including enemies
                // that are already blind.
                CombatEnemyUtil
                    .FindEnemiesInRange(flashPosition, m_TypedPowerData.m_FlashRadius, enemies)
                    .uForEach(aCharacter => 
                    {
                        aCharacter.ReceiveHit(m_HitData);
                        BlindEffect blindEffect = aCharacter.AddStatusEffect<BlindEffect>(mPowerData.PowerColor);

                        if(blindEffect != null)
                        {
                            blindEffect.Init(m_BlindData);
                        }
                    });
              }

            yield return null;
        }
    }
    
    private IEnumerator Fadeout()
    {
        // With the default 10 seconds this waits 9, replays the halos, then waits the last second.
        yield return new WaitForSeconds(m_TypedPowerData.m_EffectiveDuration - 1);
        PlayPowerFX(m_TypedPowerData.m_HalosFX, 
                                                m_SpawnPoint, 
                                                Vector3.zero, 
                                                m_TypedPowerData.m_HoloDuration + m_TypedPowerData.m_HoloFadeoutDuration, 
                                                m_TypedPowerData.m_HoloDuration);
        yield return new WaitForSeconds(1);

        // Ends FlashEnemies, so no flash fires after the effective duration.
        StopAllCoroutines();

        if(m_HologramAnimator != null)
        {
            m_HologramAnimator.SetTrigger("to_out");
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        if(m_LoopSFX != null)
        {
            // The loop sound fades over the same time used for particle fades.
            m_LoopSFX.Stop(m_TypedPowerData.m_WaitingTimeFadeParticules);
        }
    }  
}
