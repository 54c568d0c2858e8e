/*
 * Plays the appear and loop sounds, builds the stun data with a duration scaled by power colour,
 * and starts CrackDelay. After the healing delay, CrackDelay heals the caster; after the wave
 * delay, it spawns the crack and area effects and stuns enemies in range. The loop sound fades
 * when the area effect returns to the pool, or stops at once on cancel. m_StunnedEffectList
 * records each stun applied, so ManagePowerDone can end them all.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class BattleCryPower : Power
{
    /// <summary>
    /// Limits the enemy search to layer 16.
    /// </summary>
    private const int ENEMY_LAYER_MASK = 1 << 16;
    private const string POWER_POOL = FXManager.POWER_POOL_GROUP_NAME;
    BattleCryData m_TypedPowerData;
    List<StunnedEffect> m_StunnedEffectList;
    StunnedEffectData m_StunnedEffectData;
    AudioObject m_LoopSfx;

    float m_StunDuration;


    #region Power Override

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as BattleCryData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();


        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);


        // Kept so it can fade when the area FX is pooled, or be cut on cancel.
        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LoopSfx);

        if (m_LoopSfx != null)
        {
            m_LoopSfx.SetPlayingCompleteCallback((a_LoopSfx) =>
            {
                m_LoopSfx = null; //nullify the value to not to call the AudioObject.Stop in ManagePowerDone
            });
        }


        m_StunnedEffectList = new List<StunnedEffect>();


        // Must come before CreateStunEffect, which copies this value into the stun data.
        m_StunDuration = PowerUtil.GetEffect(m_TypedPowerData.m_StunDuration, mPowerData.PowerColor);


        CreateStunEffect();

        // Stopping by name first keeps a repeated unleash from running two sequences.
        StopCoroutine("CrackDelay");
        StartCoroutine("CrackDelay");



    }

    #endregion

    #region Logic



    IEnumerator CrackDelay()
    {
        WaitForEndOfFrame waitFps = new WaitForEndOfFrame();

        // Counts the delay down by frame time, so the heal comes at the first end of frame after
        // 0.5 s, about 30 frames at 60 fps.
        float time = m_TypedPowerData.m_HealingDelay;
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return waitFps;
        }

        AddHealingEffect();


        yield return new WaitForSeconds(m_TypedPowerData.m_StartWaveDelay);

        // The crack, the area effect and the stun all happen at the same moment.
        AddCrackFx();
        AddAOEFx();
        StunEnemies();



    }

    
    void StunEnemies()
    {
        CharacterController[] enemies = CombatEnemyUtil.GetEnemiesInRange(mCaster.VisualTransform.position, m_TypedPowerData.m_StunRange, null, ENEMY_LAYER_MASK).ToArray();
        if(enemies.Length>0)
        {
            for(int i=0; i<enemies.Length;i++)
            {
                StunnedEffect effect = enemies[i].GetComponent<StunnedEffect>();
                // Skips enemies whose StunnedEffect component is already one from this power, so
                // the list holds no duplicates.
                if(effect!=null && m_StunnedEffectList.Contains(effect))
                {
                    continue;
                }
                else
                {
                    effect = enemies[i].AddStatusEffect<StunnedEffect>(mPowerData.PowerColor, false);
                    
                    // Null results are not tracked.
                    if (effect != null)
                    {
                        effect.Init(m_StunnedEffectData);
                        m_StunnedEffectList.Add(effect);
                    }
                    
                }
            }
        }
    }






     void AddHealingEffect()
    {
        HealEffect healEffect = mCaster.AddStatusEffect<HealEffect>(mPowerData.PowerColor, true);

        if (healEffect != null )
        {
            // The heal ratio, 0.25 by default, is scaled by power colour before it goes into the
            // effect data.
            float normalizedHealValue = PowerUtil.GetEffect(m_TypedPowerData.m_HealingRatio, mPowerData.PowerColor);
            HealEffectData data = new HealEffectData(normalizedHealValue);
            data.m_Caster = mCaster;
            data.m_WantFX = true;
            data.m_WantSFX = true;
            data.m_SFX = m_TypedPowerData.m_HealSfx;
            data.m_StatusEffectFX = m_TypedPowerData.m_HealFx;
            data.m_PoolName = POWER_POOL;
            data.m_FxParent = mCaster.VisualTransform;
            data.m_StatusClass = typeof(HealEffect);
            healEffect.Init(data);
        }
    }


    void AddAOEFx()
    {
        // Lasts RemainingTime plus the fade wait and follows the caster's visual; when it returns
        // to the pool, the loop sound fades.
        PlayingFX fx = PlayPowerFX(m_TypedPowerData.m_AOEFx, mCaster.VisualTransform.position, Vector3.zero, RemainingTime+ m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
        fx.OnAddedToPool += OnCrackFxAddedToPool;
        fx.gameObject.GetComponent<SimpleFollow>().m_Target = mCaster.VisualTransform;
    }

     void AddCrackFx()
    {
        PlayPowerFX(m_TypedPowerData.m_CrackFx, mCaster.VisualTransform.position, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
    }

    void OnCrackFxAddedToPool(PlayingFX a_Fx)
    {
        // Unsubscribes so this FX, when reused from the pool, does not call back into this power.
        a_Fx.OnAddedToPool -= OnCrackFxAddedToPool;

       
        if (m_LoopSfx != null)
        {
            m_LoopSfx.Stop(m_TypedPowerData.m_LoopSfxFadeOut);
        }
    }


    void CreateStunEffect()
    {
        m_StunnedEffectData = new StunnedEffectData
        {
            m_Icon = EFX.STUNNED_FX,
            m_PoolName = POWER_POOL,
            m_StatusClass = typeof(StunnedEffect),
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_Duration = m_StunDuration
        };
    }


    #endregion

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        // Only a cancel cuts the loop at once; a normal end leaves it to the fade in
        // OnCrackFxAddedToPool.
        if(a_IsPowerCanceled && m_LoopSfx!=null)
        {
            m_LoopSfx.Stop();
            m_LoopSfx = null;
        }


        if (m_StunnedEffectList != null)
        {
            // Ends every tracked stun; destroyed entries are removed without a call.
            while (m_StunnedEffectList.Count > 0)
            {
                if (m_StunnedEffectList[0] != null)
                {
                    m_StunnedEffectList[0].EndEffect();
                }
                m_StunnedEffectList.RemoveAt(0);
            }

            m_StunnedEffectList.Clear();
            // Setting the list to null lets a later call skip this block.
            m_StunnedEffectList = null;
        }
    }
}
