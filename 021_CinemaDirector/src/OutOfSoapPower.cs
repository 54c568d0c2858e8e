/*
 * Runs a smoke aura around the caster that fears and damages nearby enemies. Cast hands
 * UnleashPower to the caster as its callback. UnleashPower plays the casting FX, builds the hit
 * data and starts WaitAndSpawnAura. After two delays that coroutine plays the puff, the loop sound
 * and an aura that follows the caster, and only then creates the target helper. From that point
 * Update refreshes the helper every frame: enemies entering range get a damage-over-time effect
 * and, if alive, a flee behaviour, and enemies leaving lose the death hook. ManagePowerDone stops
 * the coroutine, tears down the helper and stops the loop sound.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class OutOfSoapPower : Power
{
    const string FEAR_ID = "OutOfSoapFear";
    const string APPEAR_SFX = "OutOfSoap_Appear";
    const string HIT_SFX = "OutOfSoap_Hit";
    const string LOOP_SFX = "OutOfSoap_Loop";
    const float PUFF_FX_LIFETIME = 5f;
    OutOfSoapData m_PowerData;
    /// <summary>
    /// Cleared by its own completion callback, so ManagePowerDone skips a sound that has already
    /// finished.
    /// </summary>
    AudioObject m_LoopSFX;
    TargetHelper m_TargetHelper;
    /// <summary>
    /// Built in UnleashPower before the coroutine starts, so it already exists when the target
    /// helper first adds a damage-over-time effect.
    /// </summary>
    HitData m_Hitdata;

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as OutOfSoapData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // The FX lifetime is the power duration plus the fade wait, with the plain duration passed
        // separately; parenting it afterwards makes it move with the caster.
        PlayingFX castingFX = PlayPowerFX(m_PowerData.m_CastingFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
        castingFX.transform.SetParent(mCaster.transform);
        castingFX.SetFxColor(m_PowerData.m_CastingFXColors);
        m_Hitdata = new HitData(m_PowerData.m_FlatBaseDmg, mCaster, m_PowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_PowerData.m_AttackPower,
            PowerColor = m_PowerData.GenericData.PowerColor
        };

        // A power that ends during the delays is stopped by StopAllCoroutines and never creates
        // the target helper.
        StartCoroutine("WaitAndSpawnAura");
    }

    void Update()
    {
        // Null before the aura appears and after ManagePowerDone, so targets are tracked only in
        // that window.
        if (m_TargetHelper != null)
        {
            m_TargetHelper.UpdateTargets();
        }
    }

    public void CreateTargetHelper()
    {
        m_TargetHelper = new TargetHelper()
        {
            OnCharacterAdded = OnCharacterAdded,
            RefreshTargetRule = RefreshTargetRule
        };
        // The removal handler is added with += while the other two callbacks are assigned, so
        // DeleteTargetHelper undoes them in both ways.
        m_TargetHelper.OnCharacterRemoved += OnEnemyRemoved;
    }

    void DeleteTargetHelper()
    {
        // Callbacks are detached before ClearTargets, and the field is nulled so Update stops
        // refreshing.
        if (m_TargetHelper != null)
        {
            m_TargetHelper.OnCharacterRemoved -= OnEnemyRemoved;
            m_TargetHelper.OnCharacterAdded = null;
            m_TargetHelper.RefreshTargetRule = null;
            m_TargetHelper.ClearTargets();
            m_TargetHelper = null;            
        }
    }

    void OnCharacterAdded(CharacterController aCharacter)
    {
        // The death hook comes off again in OnEnemyRemoved or in OnEnemyDeath itself, whichever
        // runs first.
        aCharacter.DeathReached += OnEnemyDeath;
        AddDoTEffect(aCharacter);
        // The damage-over-time effect is applied even to a dead character; only the flee behaviour
        // needs it alive.
        if (!aCharacter.IsDead())
        {
            AddFleeBehavior(aCharacter);
        }
    }

    void OnEnemyRemoved(CharacterController aCharacter)
    {
        aCharacter.DeathReached -= OnEnemyDeath;
    }

    void OnEnemyDeath(CharacterController aCharacter)
    {
        aCharacter.DeathReached -= OnEnemyDeath;
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT_SFX, aCharacter.Position);
    }

    List<CharacterController> RefreshTargetRule()
    {
        // Targets enemies within m_FearRange of the caster's visual transform; the flee distance
        // uses the separate m_FearRadius.
        return CombatEnemyUtil.FindEnemiesInRange(mCaster.VisualTransform.position, m_PowerData.m_FearRange);
    }

    void AddDoTEffect(CharacterController a_Character)
    {
        DamageOverTimeEffect effect = a_Character.GetComponent<DamageOverTimeEffect>();
        // A DoT already on the character from this caster is restarted instead of stacked and
        // keeps its old data; one from another caster does not match, and a new effect is
        // requested.
        if (effect != null && effect.Caster == mCaster)
        {
            effect.Reset();
            return;
        }

        EPowerColor powerColor = m_PowerData.GenericData.PowerColor;
        effect = a_Character.AddStatusEffect<DamageOverTimeEffect>(powerColor, false);

        // AddStatusEffect may return null, and then the character gets no DoT.
        if (effect != null)
        {
            // The DoT lasts as long as the fear, ticks every m_TickFrequency and deals the shared
            // m_Hitdata.
            var data = new DamageOverTimeData()
            {
                m_Caster = mCaster,
                m_Duration = m_PowerData.m_FearDuration,
                HitFrequency = m_PowerData.m_TickFrequency,
                m_KnightEffectFX = m_PowerData.m_SmokeTrailFX,
                m_EffectFXPoolName = FXManager.POWER_POOL_GROUP_NAME,
                m_PowerColor = powerColor,
                m_PowerElement = m_PowerData.GenericData.m_PowerElement,
                m_FadeTime = m_PowerData.m_WaitingTimeFadeParticules,
                m_StatusClass = typeof(DamageOverTimeEffect),
                m_HitData = m_Hitdata,
            };
            
            effect.Init(data);
        }
    }

    void AddFleeBehavior(CharacterController a_Character)
    {
        // Any earlier fear with this ID is released first, so re-entering range restarts the flee
        // rather than layering a second one.
        a_Character.ReleaseCrowdControl(FEAR_ID);

        var data = new FleeParams
        {
            m_Duration = m_PowerData.m_FearDuration,
            m_Icon = EFX.FEAR_ICON,
            m_PoolName = FXManager.POWER_POOL_GROUP_NAME,
            m_CasterGO = mCaster.gameObject,
            m_FleeRange = m_PowerData.m_FearRadius,
            m_TrailFX = null,
            m_SFX = HIT_SFX
        };

        CrowdControlledInfo info = new CrowdControlledInfo(FEAR_ID, typeof(FleeBehaviour), ECrowdControlPriority.FEARED, m_PowerData.GenericData.PowerColor, new object[] { data });
        a_Character.GetCrowdControlled(info);
    }

    System.Collections.IEnumerator WaitAndSpawnAura()
    {
        // The waits run one after the other: with a puff delay of 0.5 and an aura delay of 1, the
        // puff appears at 0.5 seconds and the aura at 1.5.
        yield return new WaitForSeconds(m_PowerData.m_SmokePuffDelay);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(APPEAR_SFX, mCaster.Position);
        PlayPowerFX(m_PowerData.m_SmokePuffFX, mCaster.transform.position, Vector3.zero, PUFF_FX_LIFETIME);

        yield return new WaitForSeconds(m_PowerData.m_SmokeAuraDelay);

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(LOOP_SFX, mCaster.Position);
        if (m_LoopSFX != null)
        {
            m_LoopSFX.SetPlayingCompleteCallback((aAudioObject) => m_LoopSFX = null);
        }

        PlayingFX aura = PlayPowerFX(m_PowerData.m_SmokeAuraFX, mCaster.transform.position, Vector3.zero, GetDuration(), -1f);
        aura.SetFxColor(m_PowerData.m_SmokeAuraFXColors);

        // The aura spawns at the caster's position and is then told to follow the caster's
        // transform.
        aura.GetComponent<SimpleFollow>().m_Target = mCaster.transform;

        CreateTargetHelper();
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
        DeleteTargetHelper();

        if (m_LoopSFX != null)
        {
            // A cancelled power passes 0 to Stop and a normal end passes 1.
            m_LoopSFX.Stop(a_IsPowerCanceled ? 0f : 1f);
        }
    }
}
