/*
 * Plays the crossbow power as one timed sequence. Cast stores the typed settings and Init records
 * the caster's speed, the combat zone center, the available phases and the total duration.
 * UnleashPower then starts FullPowerCast, which spawns the crossbow, alternates spin windows with
 * the five optional phases, dissolves the crossbow and ends with the cleansing rain. Update and
 * FireCrossbowArrows share m_IsRotating and m_RotatingSpeedFactor: Update eases the spin, the
 * arrow emission and the spin sound, while the arrow coroutine deals damage only at full speed.
 * ManagePowerDone stops the looping sounds and restores the crossbow's rotation.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class TheCrossbowOfMerlokPower : MerlokPower
{
    #region Variable Declaration
    /// <summary>
    /// Delay between spawning the eagle effect and applying its hit. The phase's second half
    /// subtracts it, so half the eagle duration should be at least 0.8 s or that final wait gets a
    /// negative time.
    /// </summary>
    private const float SOARING_EAGLE_ANIM_TIMING = 0.8f;
    protected TheCrossbowOfMerlokData m_TypedPowerData;
    /// <summary>
    /// Total run time computed by DetermineFullPowerDuration. It sets the lifetime of the
    /// activation effect and the aura sound.
    /// </summary>
    private float m_Duration;

    private PlayingFX m_CrossbowFX;

    /// <summary>
    /// Emission of the crossbow's arrow particles. It is enabled only while the spin factor is
    /// above 0.5.
    /// </summary>
    private ParticleSystem.EmissionModule m_CrossbowArrows;
    private GameObject m_RotatingPart;
    /// <summary>
    /// Ease factor from 0 to 1 that scales m_RotatingPartMaxSpeed. Increase and decrease steps keep
    /// it clamped.
    /// </summary>
    private float m_RotatingSpeedFactor = 0f;
    private bool m_IsRotating = false;
    /// <summary>
    /// +1 or -1, chosen by RotateCrossbow. It is left unchanged when spinning stops, so the
    /// slowdown keeps the last direction.
    /// </summary>
    private float m_RotationOrientation = 1;
    private Vector3 m_CenterPosition;
    private Quaternion m_InitialRotation;
    private Shaker m_Shaker;
    private float m_OriginalMovementSpeed;

    private HitData m_CrossbowHitData;
    private HealEffectData mHealEffectData;
    private StunnedEffectData m_StunnedEffectData;

    /// <summary>
    /// Set by the cleansing dome's enter and exit events. While true, rain ticks skip hitting the
    /// caster.
    /// </summary>
    private bool m_knightIsImmuneToCleansingRain = false;

    private AudioObject m_RotateLoopingSfx;
    private AudioObject m_CleansingRainLoopSfx;
    private AudioObject m_GammaRayLoopSfx;
    #endregion

    public override void Cast()
    {
        // The typed data is stored before base.Cast, so any code reached from that call can
        // already read it.
        m_TypedPowerData = mPowerData.SpecificData as TheCrossbowOfMerlokData;
        base.Cast();
    }

    protected override void Init()
    {
        // Base speed captured before any passive bonus, so activating and deactivating the passive
        // both work from the same value.
        m_OriginalMovementSpeed = mCaster.GetMoveSpeed();
        // The crossbow, most phase sounds and the boomerang are anchored at this center for the
        // whole run.
        m_CenterPosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
        DetermineAvailablePowers(m_TypedPowerData);
        // Must follow DetermineAvailablePowers, because the duration sum reads m_AvailablePowers.
        DetermineFullPowerDuration();
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        StartCoroutine(FullPowerCast());
    }

    private IEnumerator FullPowerCast()
    {
        // FX - Gateway appears
        PlayingFX step1Fx = PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, m_Duration, m_Duration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        step1Fx.transform.SetParent(mCaster.transform);
        m_AuraSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AuraSfx, mCaster.transform, 1f, m_Duration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        m_CrossbowFX = PlayPowerFX(m_TypedPowerData.m_CrossbowFX, m_CenterPosition, Vector3.zero, m_Duration, -1f);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_ActivationSfx, m_CenterPosition);
        m_Shaker = m_CrossbowFX.GetComponentInChildren<Shaker>();

        PlayPowerFX(m_TypedPowerData.m_MerlokFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_PowerIntroDuration, m_TypedPowerData.m_PowerIntroDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        StartCoroutine(PlayDelayedCrossbowAppearSound());
        // Index 0 of the crossbow effect's reference array must be the arrow particle system and
        // index 1 the rotating part. The effect asset has to keep that order.
        m_CrossbowArrows = m_CrossbowFX.GetComponentInChildren<FXReferenceChild>().m_GameObjectByIdArray[0].m_GameObject.GetComponent<ParticleSystem>().emission;
        m_RotatingPart = m_CrossbowFX.GetComponentInChildren<FXReferenceChild>().m_GameObjectByIdArray[1].m_GameObject;
        // Saved so ManagePowerDone can put the rotating part back after the spins.
        m_InitialRotation = m_RotatingPart.transform.rotation;
        // Arrows stay off during the intro. Update toggles emission from then on.
        m_CrossbowArrows.enabled = false;
        yield return new WaitForSeconds(m_TypedPowerData.m_PowerIntroDuration);
        
        // Step 1 - Projectiles
        RotateCrossbow(true, ESide.NORMAL);
        m_Shaker.StartShakeAnimation(m_Shaker.startMagnitudeOnStart, m_Shaker.endMagnitudeOnStart, m_TypedPowerData.m_PauseBetweenPowers);
        // Started once here and never stopped by this sequence. It deals damage only during later
        // spin windows that reach full speed.
        StartCoroutine(FireCrossbowArrows());
        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);
        RotateCrossbow(false, ESide.NONE);

        // Step 2 - Gamma rays
        if (m_AvailablePowers[0])
        {
            yield return StartCoroutine(CastGammaRays());
        }
        // Each later spin window lasts m_PauseBetweenPowers minus m_RotatingPause and follows this
        // wait, so a skipped phase still costs one full pause. For example, with a pause of 3 and
        // a rotating pause of 1, the wait is 1 s and the spin is 2 s.
        yield return new WaitForSeconds(m_TypedPowerData.m_RotatingPause);

        // Step 3 - Soaring eagle
        RotateCrossbow(true, ESide.REVERSE);
        m_Shaker.StartShakeAnimation(m_Shaker.startMagnitudeOnStart, m_Shaker.endMagnitudeOnStart, m_TypedPowerData.m_PauseBetweenPowers - m_TypedPowerData.m_RotatingPause);
        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers - m_TypedPowerData.m_RotatingPause);
        RotateCrossbow(false, ESide.NONE);

        if (m_AvailablePowers[1])
        {
            yield return StartCoroutine(CastSoaringEagle());
        }
        yield return new WaitForSeconds(m_TypedPowerData.m_RotatingPause);

        // Step 4 - Commanding Shout
        RotateCrossbow(true, ESide.NORMAL);
        m_Shaker.StartShakeAnimation(m_Shaker.startMagnitudeOnStart, m_Shaker.endMagnitudeOnStart, m_TypedPowerData.m_PauseBetweenPowers - m_TypedPowerData.m_RotatingPause);
        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers - m_TypedPowerData.m_RotatingPause);
        RotateCrossbow(false, ESide.NONE);

        if (m_AvailablePowers[2])
        {
            yield return StartCoroutine(CastCommandingShout());
        }
        yield return new WaitForSeconds(m_TypedPowerData.m_RotatingPause);

        // Step 5 - Boomerang
        RotateCrossbow(true, ESide.REVERSE);
        m_Shaker.StartShakeAnimation(m_Shaker.startMagnitudeOnStart, m_Shaker.endMagnitudeOnStart, m_TypedPowerData.m_PauseBetweenPowers - m_TypedPowerData.m_RotatingPause);
        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers - m_TypedPowerData.m_RotatingPause);
        RotateCrossbow(false, ESide.NONE);

        if (m_AvailablePowers[3])
        {
            yield return StartCoroutine(CastBoomerang());
        }
        yield return new WaitForSeconds(m_TypedPowerData.m_RotatingPause);

        // Step 6 - Cleansing Rain
        RotateCrossbow(true, ESide.NORMAL);
        m_Shaker.StartShakeAnimation(m_Shaker.startMagnitudeOnStart, m_Shaker.endMagnitudeOnStart, m_TypedPowerData.m_PauseBetweenPowers - m_TypedPowerData.m_WaitingTimeFadeParticules);
        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers - m_TypedPowerData.m_RotatingPause);
        RotateCrossbow(false, ESide.NONE);
        // Stops the spin and plays the dissolve before the rain, so the rain phase runs without
        // the crossbow.
        yield return DissolveCrossbow();

        if (m_AvailablePowers[4])
        {
            yield return StartCoroutine(CastCleansingRain());
        }
    }

    #region Update
    void Update()
    {
        UpdateCrossbow();
    }

    private void UpdateCrossbow()
    {
        if (m_TypedPowerData == null || m_RotatingPart == null)
        {
            return;
        }

        // Arrow emission and the spin sound need the factor above 0.5. Damage needs the factor at
        // 1, in FireCrossbowArrows.
        bool isRotating = m_IsRotating && m_RotatingSpeedFactor > 0.5f;

        if (isRotating)
        {
            // The spin sound is replayed whenever the previous instance has finished, which keeps
            // it looping while the crossbow spins.
            if (m_RotateLoopingSfx == null || !m_RotateLoopingSfx.IsPlaying())
            {
                m_RotateLoopingSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_CrossbowSpinSfx, m_CenterPosition);
            }
        }
        else if (m_RotateLoopingSfx != null && m_RotateLoopingSfx.IsPlaying())
        {
            StopCrossbowSfx();
        }

        m_CrossbowArrows.enabled = isRotating;

        if (m_IsRotating)
        {
            IncreaseSpeedFactor();
        }
        else
        {
            DecreaseSpeedFactor();
        }
        // Rotates around the part's local forward axis. With a max speed of 360, a factor of 0.5
        // and orientation -1, this gives -180 degrees per second.
        m_RotatingPart.transform.Rotate(Vector3.forward, m_TypedPowerData.m_RotatingPartMaxSpeed * m_RotatingSpeedFactor * m_RotationOrientation * Time.deltaTime);
    }

    private void IncreaseSpeedFactor()
    {
        if (m_RotatingSpeedFactor < 1f)
        {
            // With an ease time of 0.5 at 60 fps, each frame adds about 0.033, so full speed is
            // reached after about 30 frames. The value is then clamped to 1.
            float increase = Time.deltaTime / m_TypedPowerData.m_RotationEaseTime;
            m_RotatingSpeedFactor += increase;
            if (m_RotatingSpeedFactor >= 1f)
            {
                m_RotatingSpeedFactor = 1f;
            }
        }
    }

    private void DecreaseSpeedFactor()
    {
        if (m_RotatingSpeedFactor > 0f)
        {
            // Mirror of IncreaseSpeedFactor. It eases down to 0 over the same ease time and clamps
            // there.
            float decrease = -Time.deltaTime / m_TypedPowerData.m_RotationEaseTime;
            m_RotatingSpeedFactor += decrease;
            if (m_RotatingSpeedFactor < 0f)
            {
                m_RotatingSpeedFactor = 0f;
            }
        }
    }
    #endregion

    #region Crossbow
    private IEnumerator PlayDelayedCrossbowAppearSound()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_CrossbowAppearDelay);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_CrossbowAppearSfx, m_CenterPosition);
    }

    private void RotateCrossbow(bool _isRotating, ESide _side)
    {
        m_IsRotating = _isRotating;
        if (_isRotating)
        {
            // Only read when a spin starts. NONE is passed only when stopping, and stopping does
            // not change the orientation.
            m_RotationOrientation = _side == ESide.NORMAL ? 1f : -1f;
        }
    }

    private IEnumerator DissolveCrossbow()
    {
        RotateCrossbow(false,ESide.NONE);
        // Fires the Dissolve trigger on the first Animator found in the crossbow effect, then
        // waits so the animation can play.
        m_CrossbowFX.GetComponentInChildren<Animator>().SetTrigger("Dissolve");
        yield return new WaitForSeconds(m_TypedPowerData.m_CrossbowDisappearDelay);
    }

    private void StopCrossbowSfx()
    {
        if (m_RotateLoopingSfx != null)
        {
            // Fades out over 0.5 s. The reference is cleared so Update starts a fresh instance on
            // the next spin.
            m_RotateLoopingSfx.Stop(0.5f);
            m_RotateLoopingSfx = null;
        }
    }

    private IEnumerator FireCrossbowArrows()
    {
        // Built once and reused for every volley, using the crossbow's own flat damage and attack
        // power percent.
        m_CrossbowHitData = new HitData(m_TypedPowerData.m_CrossbowFlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_CrossbowAP,
            PowerColor = mPowerData.PowerColor,
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };

        float timer = 0f;
        while (true)
        {
            // The timer is not reset when spinning stops, so leftover time carries into the next
            // full-speed window. With a frequency of 0.5, every alive enemy is hit about twice per
            // second at full spin.
            if (m_IsRotating && m_RotatingSpeedFactor >= 1)
            {
                timer += Time.deltaTime;
                if (timer >= m_TypedPowerData.m_CrossbowHitFrequency)
                {
                    var allEnemies = CombatEnemyUtil.GetAliveEnemyList();
                    for (int i = 0; i < allEnemies.Count; i++)
                    {
                        if (allEnemies[i] != null)
                        {
                            allEnemies[i].ReceiveHit(m_CrossbowHitData);
                        }
                    }
                    timer = 0f;
                }
            }
            yield return null;
        }
    }
    #endregion

    #region GammaRays
    private IEnumerator CastGammaRays()
    {
        m_GammaRayLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_GammaRaysLoopSfx, m_CenterPosition);
        BlindEffectData blindData = new BlindEffectData
        {
            m_Caster = mCaster,
            m_StatusClass = typeof(BlindEffect),
            m_Duration = m_TypedPowerData.m_GammaRaysDuration,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_PoolName = "Power"
        };
        HitData gammaRaysHitData = new HitData(m_TypedPowerData.m_GammaRaysFlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_GammaAP,
            PowerColor = mPowerData.PowerColor,
            HitFX = m_TypedPowerData.m_ImpactFX,
            HitFXColors = m_TypedPowerData.m_ImpactColor,
            FxPoolName = "Power",
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };
        // The gamma effect sits m_GammaRaysHeight above the crossbow.
        Vector3 gammaRaysPosition = new Vector3(m_CrossbowFX.transform.position.x, m_CrossbowFX.transform.position.y + m_TypedPowerData.m_GammaRaysHeight , m_CrossbowFX.transform.position.z);
        PlayingFX gammaRays = PlayPowerFX(m_TypedPowerData.m_GammaRaysFX, gammaRaysPosition, Vector3.zero, m_TypedPowerData.m_GammaRaysDuration, m_TypedPowerData.m_GammaRaysDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        gammaRays.GetComponentInChildren<FXReferenceChild>().m_GameObjectByIdArray[0].m_GameObject.SetActive(false);
        // The beam loop runs until the phase duration ends and is then stopped explicitly.
        Coroutine beams = StartCoroutine(UpdateGammaRayBeam(gammaRaysHitData, blindData, gammaRays));

        yield return new WaitForSeconds(m_TypedPowerData.m_GammaRaysDuration);
        StopCoroutine(beams);
        StopGammaRaySfx();
    }

    private IEnumerator UpdateGammaRayBeam(HitData agammaRaysHitData, BlindEffectData aBlindEffectData, PlayingFX aGammaRays)
    {
        float timer = 0f;
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_GammaRaysAppearSfx, m_CenterPosition);
        while (true)
        {
            // Retargets every frame to the enemy closest to the crossbow and aims the beam effect
            // at it.
            CharacterController enemy = CombatEnemyUtil.GetClosestEnemy(m_CrossbowFX.transform.position);
            if(enemy != null)
				aGammaRays.transform.LookAt(enemy.transform.position);
            timer += Time.deltaTime;
            // The timer resets only when a hit lands. If no enemy exists, time keeps building, and
            // the next enemy to appear is hit on the first frame it is found.
            if (timer >= m_TypedPowerData.m_GammaHitFrequency && enemy != null)
            {
                // Blind is added only when the enemy has no BlindEffect component. An existing
                // blind is neither refreshed nor re-initialised.
                BlindEffect blinded = enemy.GetComponent<BlindEffect>();
                if (blinded == null && enemy != null)
                {
                    blinded = enemy.AddStatusEffect<BlindEffect>(mPowerData.PowerColor);
                    if (blinded != null)
                    {
                        blinded.Init(aBlindEffectData);                       
                    }
                }
                enemy.ReceiveHit(agammaRaysHitData);
                timer = 0f;
            }
            yield return null;
        }
    }

    private void StopGammaRaySfx()
    {
        if (m_GammaRayLoopSfx != null)
        {
            m_GammaRayLoopSfx.Stop(0.5f);
            m_GammaRayLoopSfx = null;
        }
    }
    #endregion

    #region SoaringEagle
    private IEnumerator CastSoaringEagle()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_SoaringEagleAppearSfx, m_CenterPosition);
        HitData soaringEagleHitData = new HitData(m_TypedPowerData.m_SoaringEagleFlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            PowerColor = mPowerData.PowerColor,
            AttackPowerPercent = m_TypedPowerData.m_SoaringEagleAP,
            HitSoundName = m_TypedPowerData.m_SoaringEagleHitSfx,
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };
        // With no enemy alive the phase only waits its configured duration.
        CharacterController targetEnemy = CombatEnemyUtil.GetRandomEnemy();
        if (targetEnemy == null)
        {
            yield return new WaitForSeconds(m_TypedPowerData.m_SoaringEagleDuration);
            yield break;
        }
        Transform fxParent = targetEnemy.GetComponent<CharacterVisualReference>().HitFXParent;
        // Parented to the target so the marker follows it during the wind-up.
        PlayingFX targetFX = PlayPowerFX(m_TypedPowerData.m_SoaringEagleTargetFX, targetEnemy.transform.position, Vector3.zero, m_TypedPowerData.m_SoaringEagleDuration);
        targetFX.transform.parent = targetEnemy.transform;
        // Timing: half the duration, then 0.8 s to the hit, then the remainder, so the phase
        // totals its duration. For a duration of 4, that is 2 + 0.8 + 1.2 = 4.
        yield return new WaitForSeconds(m_TypedPowerData.m_SoaringEagleDuration/2f);
        Vector3 eaglePos = targetEnemy.transform.position;
        // The eagle effect spawns 1.5 below and 1 to the left of the target, facing left.
        eaglePos.y -= 1.5f;
        eaglePos.x--;
        PlayPowerFX(m_TypedPowerData.m_SoaringEagleFX, eaglePos, Vector3.left, 2f, 1.5f);
        yield return new WaitForSeconds(SOARING_EAGLE_ANIM_TIMING);
        targetEnemy.ReceiveHit(soaringEagleHitData);
        yield return new WaitForSeconds(m_TypedPowerData.m_SoaringEagleDuration/2f - SOARING_EAGLE_ANIM_TIMING);
    }
    #endregion

    #region CommandingShout
    private IEnumerator CastCommandingShout()
    {
        // Stored in a field and handed to the effect zone. The stun time passes through
        // PowerUtil.GetDuration together with the power color.
        m_StunnedEffectData = new StunnedEffectData
        {
            m_Duration = PowerUtil.GetDuration(m_TypedPowerData.m_CommandingShoutStunDuration, mPowerData.PowerColor),
            m_StatusClass = typeof(StunnedEffect),
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_Icon = EFX.STUNNED_FX,
            m_PoolName = "CombatGeneric"
        };
        // Kept in a field because OnCharacterAddedToCommandingShout reads it when the zone reports
        // an arrival.
        mHealEffectData = new HealEffectData(m_TypedPowerData.m_CommandingShoutHealPercentage);
        // Reuses the gamma ray height offset to place the shout above the crossbow.
        Vector3 CSPosition = new Vector3(m_CrossbowFX.transform.position.x, m_CrossbowFX.transform.position.y + m_TypedPowerData.m_GammaRaysHeight, m_CrossbowFX.transform.position.z);
        PlayingFX commandingShout = PlayPowerFX(m_TypedPowerData.m_CommandingShoutFX, CSPosition, Vector3.zero, m_TypedPowerData.m_CommandingShoutDuration, m_TypedPowerData.m_CommandingShoutDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_CommandingShoutAppearSfx, CSPosition);
        commandingShout.GetComponentInChildren<FXReferenceChild>().m_GameObjectByIdArray[0].m_GameObject.SetActive(true);
        EffectZone commandingShoutEffectZone = commandingShout.GetComponentInChildren<FXReferenceChild>().m_GameObjectByIdArray[0].m_GameObject.GetComponent<EffectZone>();
        // Subscribed only for the phase duration. It is removed after the wait, so later arrivals
        // in the zone no longer heal.
        commandingShoutEffectZone.OnCharacterAdded += OnCharacterAddedToCommandingShout;
        commandingShoutEffectZone.AddStatus(m_StunnedEffectData);
        Coroutine rotate = StartCoroutine(CommandingShoutRotate(commandingShout));
        yield return new WaitForSeconds(m_TypedPowerData.m_CommandingShoutDuration);
        StopCoroutine(rotate);
        commandingShoutEffectZone.OnCharacterAdded -= OnCharacterAddedToCommandingShout;
    }

    private IEnumerator CommandingShoutRotate(PlayingFX aCommandingShout)
    {
        while (true)
        {
            aCommandingShout.transform.Rotate(Vector3.up, m_TypedPowerData.m_CommandingShoutRotSpeed * Time.deltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Only knights that enter the zone are healed. Every arrival triggers this call, but others
    /// get only whatever status the zone applies.
    /// </summary>
    private void OnCharacterAddedToCommandingShout(CharacterController aCharacter)
    {
        if (aCharacter.IsKnight())
        {
            aCharacter.Heal(mHealEffectData);
        }
    }
    #endregion

    #region BooMerang
    private IEnumerator CastBoomerang()
    {
        PlayingFX boomerang = PlayPowerFX(m_TypedPowerData.m_BoomerangProjectileFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_BoomerangDuration, m_TypedPowerData.m_BoomerangDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        // The boomerang component receives the whole data object, the direction to the target
        // closest to the spawned effect, and the combat center.
        boomerang.GetComponentInChildren<TheCrossbowOfMerlokBoomerang>().Init(m_TypedPowerData, CombatEnemyUtil.GetClosestTargetDirection(boomerang.transform),m_CenterPosition);
        yield return new WaitForSeconds(m_TypedPowerData.m_BoomerangDuration);
    }
    #endregion

    #region Cleansing Rain

    private IEnumerator CastCleansingRain()
    {
        HitData cleansingRainHitData = new HitData(m_TypedPowerData.m_CleansingRainFlatDamage, mCaster, mPowerData.m_PowerElement) {
            AttackPowerPercent = m_TypedPowerData.m_CleansingRainAP,
            PowerColor = mPowerData.PowerColor,
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };
        m_CleansingRainLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_CleansingRainLoopSfx, m_CenterPosition);
        PlayPowerFX( m_TypedPowerData.m_CleansingRainRainFX, MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position, Vector3.zero, m_TypedPowerData.m_CleansingRainDuration, m_TypedPowerData.m_CleansingRainDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        // The shield begins its fade a fixed 2.5 s before the rain ends, independent of
        // m_WaitingTimeFadeParticules.
        PlayingFX shield = PlayPowerFX(m_TypedPowerData.m_CleansingRainShieldFX, MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position, Vector3.zero, m_TypedPowerData.m_CleansingRainDuration, m_TypedPowerData.m_CleansingRainDuration - 2.5f);
        // Reset at phase start so immunity from an earlier cast does not carry over.
        m_knightIsImmuneToCleansingRain = false;
        EffectZone cleansingRainEffectZone = shield.GetComponentInChildren<EffectZone>();
        // Entering and leaving the shield dome toggles whether the rain also hits the caster.
        cleansingRainEffectZone.OnCharacterAdded += onCharacterAddedToCleansingDome;
        cleansingRainEffectZone.OnCharacterRemoved += onCharacterRemovedFromCleansingDome;

        Coroutine rain = StartCoroutine(CleansingRainFall(cleansingRainHitData));

        yield return new WaitForSeconds(m_TypedPowerData.m_CleansingRainDuration);
        StopCleansingRainSfx();
        // The loop sound is stopped before the rain coroutine, and both stop when the duration
        // expires.
        StopCoroutine(rain);      
    }

    private void StopCleansingRainSfx()
    {
        if (m_CleansingRainLoopSfx != null)
        {
            m_CleansingRainLoopSfx.Stop(0.5f);
            m_CleansingRainLoopSfx = null;
        }
    }

    private IEnumerator CleansingRainFall(HitData aData)
    {
        float timer = 0f;
        while (true)
        {
            timer += Time.deltaTime;
            // Each tick hits every alive enemy. It also hits the caster unless a knight is
            // currently flagged as inside the dome.
            if (timer >= m_TypedPowerData.m_CleansingRainHitFrequency)
            {
                timer = 0f;
                var enemyList = CombatEnemyUtil.GetAliveEnemyList();
                for (int i = 0; i < enemyList.Count; i++)
                {
                    if (enemyList[i] != null)
                    {
                        enemyList[i].ReceiveHit(aData);
                    }
                }
                if (!m_knightIsImmuneToCleansingRain)
                {
                    mCaster.ReceiveHit(aData);
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// A single flag, so with several knights the most recent enter or leave event decides
    /// immunity.
    /// </summary>
    private void onCharacterAddedToCleansingDome(CharacterController aCharacter)
    {
        if (aCharacter.IsKnight())
        {
            m_knightIsImmuneToCleansingRain = true;
        }
    }

    private void onCharacterRemovedFromCleansingDome(CharacterController aCharacter)
    {
        if (aCharacter.IsKnight())
        {
            m_knightIsImmuneToCleansingRain = false;
        }
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Stops all three looping sounds whether the power finished or was cancelled, then restores
    /// the rotating part to the rotation saved at spawn.
    /// </summary>
    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        StopCrossbowSfx();
        StopCleansingRainSfx();
        StopGammaRaySfx();

        if (m_RotatingPart)
        {
            m_RotatingPart.transform.rotation = m_InitialRotation;
        }
        base.ManagePowerDone(aIsPowerCanceled);
    }

    protected override void ActivatePassiveEffect()
    {
        // Base speed plus base times the percent. For example, 4 with 0.25 gives 5.
        mCaster.SetGlobalSpeed(m_OriginalMovementSpeed + m_OriginalMovementSpeed * m_TypedPowerData.m_MovementSpeedIncreasePercent);
    }

    protected override void DeactivatePassiveEffect()
    {
        mCaster.SetGlobalSpeed(m_OriginalMovementSpeed);
    }

    /// <summary>
    /// Sums the intro, five pauses and each available phase, plus one extra pause when cleansing
    /// rain is unavailable. For example, an intro of 3, a pause of 2 and gamma rays only (4) give 3
    /// + 10 + 4 + 2 = 19.
    /// </summary>
    protected override void DetermineFullPowerDuration()
    {
        m_Duration = 0;
        m_Duration += m_TypedPowerData.m_PowerIntroDuration;
        m_Duration += m_TypedPowerData.m_PauseBetweenPowers * 5;

        if (m_AvailablePowers[0])
        {
            m_Duration += m_TypedPowerData.m_GammaRaysDuration;
        }
        if (m_AvailablePowers[1])
        {
            m_Duration += m_TypedPowerData.m_SoaringEagleDuration;
        }
        if (m_AvailablePowers[2])
        {
            m_Duration += m_TypedPowerData.m_CommandingShoutDuration;
        }
        if (m_AvailablePowers[3])
        {
            m_Duration += m_TypedPowerData.m_BoomerangDuration;
        }
        if (m_AvailablePowers[4])
        {
            m_Duration += m_TypedPowerData.m_CleansingRainDuration;
        }
        else
        {
            m_Duration += m_TypedPowerData.m_PauseBetweenPowers;
        }
        // Written back to the shared data so other readers of Duration see this cast's total.
        m_TypedPowerData.Duration = m_Duration;
    }
    #endregion
} // class TheCrossbowOfMerlokPower
