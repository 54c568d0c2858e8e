/*
 * A lingering puddle that ticks effects on characters standing in it. Init builds the slow and
 * damage-over-time data, sizes the collider, hooks the sampler's enter and exit events, and starts
 * the tick coroutine and an optional lifetime timer. On each tick, knights are healed when the
 * caster is a knight. Every other character in the list gets the damage-over-time and slow
 * effects, each added only if the character has none of that type. Leaving the puddle ends a
 * character's effects. Kill unhooks events, ends the effects of everyone inside, and returns the
 * effect to the pool.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;
using System.Collections;


public class RavagingRotApplePuddle : UnityBehaviour
{
    public CollisionSampler m_Sampler;
    public SphereCollider m_Collider;

    //attributes
    private bool m_IsKnightCaster = false;

    private RavagingRotData m_Data;

    private List<CharacterController> m_AffectedCharacterList;
    private DamageOverTimeData m_DOT;
    private PlayingFX m_PuddleFX;
    private bool m_IsActive;
    private ChangeGlobalSpeedEffectData m_SlowData;

    private WaitForSeconds m_EffectInterval;

    private const float MAX_SLOW = 0.75f;

    public void Init(RavagingRotData aData, CharacterController aCaster, float aPuddleRange, float aLifetime)
    {
        m_IsActive = true;
        m_IsKnightCaster = aCaster.IsKnight();
        m_PuddleFX = GetComponent<PlayingFX>();
        m_AffectedCharacterList = new List<CharacterController>();

        m_Data = aData;

        m_Sampler.m_LayerMask = 1 << LayerConstants.GROUND;
  
        // A knight's puddle samples enemies and knights, so it can heal allies and hurt foes.
        // Otherwise it samples only knights, who are then hurt.
        if (m_IsKnightCaster)
        {
            m_Sampler.m_LayerMask = (1 << LayerConstants.ENEMY) | (1 << LayerConstants.KNIGHT);
        }
        else
        {
            m_Sampler.m_LayerMask = 1 << LayerConstants.KNIGHT;
        }

        // One WaitForSeconds is created here and reused on every tick.
        m_EffectInterval = new WaitForSeconds(m_Data.m_HitFrequency);
        m_SlowData = new ChangeGlobalSpeedEffectData
        {
            m_Caster = aCaster,
            m_Icon = EFX.SLOW_ICON,
            m_PoolName = "Power",
            m_Duration = m_Data.m_DotDuration, // hook to the DOT duration
            m_PowerColor = m_Data.GenericData.PowerColor,
            m_PowerElement = m_Data.GenericData.m_PowerElement,
            m_StatusClass = typeof (ChangeGlobalSpeedEffect),
            m_SpeedMultiplier = Mathf.Min(PowerUtil.GetEffect(m_Data.m_SlowPercent, m_Data.GenericData.PowerColor), MAX_SLOW)
        };

        HitData hitData = new HitData(aData.m_FlatDamage, aCaster, aData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_APPercent * (m_IsKnightCaster ? 1.0f : m_Data.m_BossDmgRatio),
            PowerColor = m_Data.GenericData.PowerColor
        };
        m_DOT = new DamageOverTimeData{
            HitFrequency = aData.m_HitFrequency, // Make sure it lines up with the healing time ticks.  
            m_Caster = aCaster,
            m_Color = Color.green,
            m_Duration = aData.m_DotDuration,
            m_DamageIsPercent = false,
            m_HitData = hitData,
            m_PowerElement = aData.GenericData.m_PowerElement,
            m_PowerColor = aData.GenericData.PowerColor,
            m_StatusClass = typeof (DamageOverTimeEffect),
            m_KnightEffectFX = aData.m_PoisonFX,
            m_EffectFXPoolName = "Power"
        };

        m_Collider.radius = aPuddleRange;
        StartCoroutine("DoEffectsAtInterval");
        m_Sampler.OnCollisionStart += OnCharacterEnter;
        m_Sampler.OnCollisionEnd += OnCharacterExit;

        // With a lifetime of zero or less, the puddle stays until Kill is called from outside.
        if (aLifetime > 0.0f)
        {
            StartCoroutine("KillAfterDelay", aLifetime);
        }
    }

    IEnumerator DoEffectsAtInterval()
    {

        while (true)
        {

            // Kill nulls the list, so this guards any tick that runs after it.
            if (m_AffectedCharacterList != null)
            {
                CharacterController character = null;
                for (int i = 0; i < m_AffectedCharacterList.Count; i++)
                {
                    character = m_AffectedCharacterList[i];

                    // is this Knights puddle?
                    if(m_IsKnightCaster && character.IsKnight())
                    {
                        // heal the knights
                        ApplyHealEffect(character);
                    }

                    // anyone else in the puddle
                    else
                    {
                        // poison enemies!
                        ApplyNegativeEffects(character);
                    }
                }
            }
            yield return m_EffectInterval;
        }
    }

    /// <summary>
    /// There is no layer check on entry. Any object carrying a CharacterController is added to the
    /// list.
    /// </summary>
    void OnCharacterEnter(GameObject aEnteringObj){
        CharacterController chara = null;
        chara = aEnteringObj.GetComponent<CharacterController>();
        
        if (chara)
        {
            m_AffectedCharacterList.Add(chara);
        }
    }

    IEnumerator KillAfterDelay(float lifetime)
    {
        yield return new WaitForSeconds(lifetime);
        Kill(false);
    }
    
    void ApplyHealEffect(CharacterController aKnight)
    {
        aKnight.DirectHeal(m_Data.m_HealAmount);
    }

    void ApplyNegativeEffects(CharacterController aChara)
    {
        DamageOverTimeEffect dotEffect = aChara.GetComponent<DamageOverTimeEffect>();

        // An existing damage-over-time effect of this type, from any source, blocks a new one, so
        // puddle ticks do not stack it.
        if (!dotEffect)
        {
            dotEffect = aChara.AddStatusEffect<DamageOverTimeEffect>(m_DOT.m_PowerColor);
            if(dotEffect)
            {
               dotEffect.Init(m_DOT); 
            }
        }

        // The slow is skipped for characters the damage has already killed.
        if (!aChara.IsDead())
        {
            ChangeGlobalSpeedEffect slowEffect = aChara.GetComponent<ChangeGlobalSpeedEffect>();
            if (!slowEffect)
            {
                slowEffect = aChara.AddStatusEffect<ChangeGlobalSpeedEffect>(m_SlowData.m_PowerColor);
                if(slowEffect)
                {
                    slowEffect.Init(m_SlowData);
                }
            }
        }
    }

    void OnCharacterExit(GameObject aExitingingObj)
    {
        // Layer of Enemy or Knights
        if(aExitingingObj.layer == LayerConstants.ENEMY || aExitingingObj.layer == LayerConstants.KNIGHT)
        {
            CharacterController chara = aExitingingObj.GetComponent<CharacterController>();
            // if they are in one of our lists, remove them from it.
            if (chara)
            {
                RemoveAllEffects(chara);
            }
            m_AffectedCharacterList.Remove(chara);
        }
    }

    void RemoveAllEffects(CharacterController aCharContoller)
    {
        ChangeGlobalSpeedEffect slowEffect = aCharContoller.GetComponent<ChangeGlobalSpeedEffect>();
        if (slowEffect)
        {
            slowEffect.EndEffect();
        }

        DamageOverTimeEffect dotEffect = aCharContoller.GetComponent<DamageOverTimeEffect>();
        if (dotEffect)
        {
            dotEffect.EndEffect();
        }
    }

    /// <summary>
    /// The m_IsActive guard makes repeat calls do nothing, so the lifetime timer and an outside
    /// caller can both call Kill.
    /// </summary>
    public void Kill(bool isCancelled)
    {
        if(m_IsActive)
        {
            StopAllCoroutines();
            m_IsActive = false;
            m_Sampler.OnCollisionStart -= OnCharacterEnter;
            m_Sampler.OnCollisionEnd -= OnCharacterExit;
            
            if (m_AffectedCharacterList != null)
            {
                for (int i = 0; i < m_AffectedCharacterList.Count; i++)
                {
                    RemoveAllEffects(m_AffectedCharacterList[i]);                   
                }

                m_AffectedCharacterList.Clear();
                m_AffectedCharacterList = null;
            }

            
            if (m_PuddleFX)
            {
                // A cancel returns the effect to the pool at once. A normal end fades it first.
                if(isCancelled)
                {
                    m_PuddleFX.AddToPool();
                }
                else
                {
                    m_PuddleFX.FadeAndAddToPool();
                }
                m_PuddleFX = null;
            }
        }
    }
}
