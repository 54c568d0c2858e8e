/*
 * Runs the speed elixir power on the caster. Unleashing adds a timed move-speed effect, prepares
 * one shared burn configuration, plays sounds, and parents aura, trail and collider effects to the
 * caster. The collider is enabled only between the caster's OnMoveTo and OnDestinationReached
 * events. Each collision while moving knocks a targetable enemy back and burns it if it is not
 * already burning. ManagePowerDone removes the handlers, stops the loop sound, and ends burn
 * effects on targetable enemies as well as the caster's speed effect.
 */
using BelmeZa;
using UnityEngine;

public class SpeedElixirPower : Power
{
    const string APPEAR_SFX = "SpeedElixir_Appear";
    const string BURN_SFX = "SpeedElixir_Burn";
    const string LOOP_SFX = "SpeedElixir_Loop";

    SpeedElixirData m_PowerData;

    Collider m_Collider;
    CollisionSampler m_Sampler;
    BurnStatusData m_BurnData;
    ChangeMoveSpeedEffect m_SpeedEffect;
    
    private AudioObject m_LoopSFX = null;

    public override void Cast()
	{
        m_PowerData = mPowerData.SpecificData as SpeedElixirData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

	public override void UnleashPower()
	{
        base.UnleashPower();

        mCaster.OnMoveTo += OnMove;
        mCaster.OnDestinationReached += OnStop;

        // This single BurnStatusData is passed to every enemy that gets burned. Only m_Duration is
        // changed per hit, just before Init.
        m_BurnData = new BurnStatusData();
        m_BurnData.BurnFX = m_PowerData.m_BurnFX;
        m_BurnData.PoolName = "Power";
        m_BurnData.HitFrequency = m_PowerData.m_TickFrequency;
        m_BurnData.m_Caster = mCaster;
        m_BurnData.m_DamageColor = mPowerData.PowerColor;
        m_BurnData.m_PowerElement = mPowerData.m_PowerElement;
        m_BurnData.m_FadeDuration = m_PowerData.m_WaitingTimeFadeParticules;
        m_BurnData.m_FadeTime = m_PowerData.m_WaitingTimeFadeParticules;
        m_BurnData.m_PlaySound = true;
        m_BurnData.m_AudioName = BURN_SFX;
        m_BurnData.m_StatusClass = typeof(BurnEffect);
        m_BurnData.m_HitData = new HitData(m_PowerData.m_FlatDotDmg, mCaster, mPowerData.m_PowerElement);
        m_BurnData.m_HitData.AttackPowerPercent = m_PowerData.m_DOTAttackPower;
        m_BurnData.m_HitData.PowerColor = mPowerData.PowerColor;

        // AddStatusEffect may return null. In that case no speed change is initialised, but the
        // rest of the power still runs.
        m_SpeedEffect = mCaster.AddStatusEffect<ChangeMoveSpeedEffect>(mPowerData.PowerColor, true);
        if (m_SpeedEffect != null)
        {
            ChangeMoveSpeedEffectData speedData = new ChangeMoveSpeedEffectData();
            speedData.m_Duration = GetDuration();
            // The multiplier comes from GetEffect applied to m_SpeedModifier, and the effect lasts
            // the power's full duration.
            speedData.SpeedMultiplier = GetEffect(m_PowerData.m_SpeedModifier);
            speedData.m_Caster = mCaster;
            speedData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
            m_SpeedEffect.Init(speedData);
        }

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX);

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, mCaster.transform);
        if (m_LoopSFX != null)
        {
            // Nulling the field when the loop ends makes ManagePowerDone skip stopping a sound
            // that has already finished.
            m_LoopSFX.SetPlayingCompleteCallback(delegate (BelmeZa.IAudioObject aAudioObject) {
                m_LoopSFX = null;
            });
        }

        //FireAura FX
        PlayPowerFX(m_PowerData.m_FireAuraFX,
                                                mCaster.Position,
                                                Vector3.zero,
                                                GetDuration() + m_PowerData.m_WaitingTimeFadeParticules,
                                                GetDuration()).transform.SetParent(mCaster.transform);

        //Trail FX
        PlayPowerFX(m_PowerData.m_TrailFX,
                                                mCaster.Position,
                                                Vector3.zero,
                                                GetDuration() + m_PowerData.m_WaitingTimeFadeParticules,
                                                GetDuration()).transform.SetParent(mCaster.transform);


        //Spawn sphere collider FX
        PlayingFX sphereColliderFx = PlayPowerFX(m_PowerData.m_ColliderRef,
                                                mCaster.Position,
                                                Vector3.zero,
                                                GetDuration());

        sphereColliderFx.transform.SetParent(mCaster.transform);

        m_Collider = sphereColliderFx.GetComponent<Collider>();
        m_Sampler = sphereColliderFx.GetComponent<CollisionSampler>();
        m_Sampler.OnCollisionStart += OnCollisionStart;
        // Starts disabled, so a caster standing still hits nothing until the first OnMoveTo.
        m_Collider.enabled = false;
    }

    private void OnCollisionStart(GameObject aOther)
    {
        CharacterController c = aOther.GetComponent<CharacterController>();
        if (c != null)
        {
            //Impact FX
            PlayPowerFX(m_PowerData.m_ImpactFX,
                                                c.VisualReference.HitFXParent.position,
                                                Vector3.zero,
                                                2f,
                                                -1);

            if(c.IsTargetable())
            {
                // Flat direction from caster to enemy with a fixed upward part, then normalised.
                // For an enemy 3 units along x with the default of 1, this gives about (0.95,
                // 0.32, 0).
                Vector3 direction = c.Position - mCaster.Position;
                direction.y = m_PowerData.m_KnockBackYForce;
                direction.Normalize();

                c.KnockBack(direction, m_PowerData.m_KnockBackForce);

                // Knockback still applies to an enemy that is already burning. An existing
                // BurnEffect, from any source, is neither replaced nor refreshed.
                BurnEffect dotEffect = c.GetComponent<BurnEffect>();
                if (dotEffect != null)
                {
                    return;
                }
                dotEffect = c.AddStatusEffect<BurnEffect>(mPowerData.PowerColor);
                if (dotEffect != null)
                {
                    // The burn is limited to the power's remaining time. With 1.2 s left and the
                    // default of 3 s, it lasts 1.2 s.
                    m_BurnData.m_Duration = RemainingTime > m_PowerData.m_DOTDuration ? m_PowerData.m_DOTDuration : RemainingTime;
                    dotEffect.Init(m_BurnData);
                }
            }
        }
    }

    private void OnMove(Vector3 aPos)
    {
        m_Collider.enabled = true;
    }

    private void OnStop()
    {
        m_Collider.enabled = false;
    }

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (mCaster != null)
        {
            mCaster.OnMoveTo -= OnMove;
            mCaster.OnDestinationReached -= OnStop;
        }

        // Unity's bool conversion also skips a sampler whose object has been destroyed.
        if (m_Sampler)
            m_Sampler.OnCollisionStart -= OnCollisionStart;


        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop(a_IsPowerCanceled ? 0 : 1);
        }

        //End burn and speed effects
        System.Collections.Generic.List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
        for (int i = 0; i < enemies.Count; ++i)
        {
            CharacterController enemy = enemies[i];
            BurnEffect dotEffect = enemy.GetComponent<BurnEffect>();
            if (dotEffect != null)
            {
                dotEffect.EndEffect();
            }

        }

        if (m_SpeedEffect != null)
        {
            m_SpeedEffect.EndEffect();
        }
    }
}
