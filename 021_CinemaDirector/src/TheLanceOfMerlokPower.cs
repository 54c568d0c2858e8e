/*
 * Runs a timed combo ability. A main lance effect appears at the center of the combat zone. Four
 * waves of small damaging lances then spread out diagonally from that center, and between them up
 * to five optional sub-powers run (target blaster, quicksand, ice rain, ship wrecker, globe of
 * light), each gated by a m_AvailablePowers flag. Init captures the center and builds the lance
 * hit data, and DetermineFullPowerDuration sums the same waits that the FullPowerCast coroutine
 * later yields, so the aura, the main lance and the total Duration match the sequence. Each
 * sub-power keeps its live objects and sounds in fields, which its own end method releases and
 * ManagePowerDone releases again when the power finishes or is canceled.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Merlok Summons a great Lance, and uses it to strike in storm, rapidly linked
/// with its other powers (Quicksand, Target Blaster, Ice Rain...)
/// </summary>
public class TheLanceOfMerlokPower : MerlokPower
{
    /// <summary>
    /// Typed view of mPowerData.SpecificData, assigned only in Cast; every method below reads its
    /// tuning values from it without a null check.
    /// </summary>
    private TheLanceOfMerlokData m_TypedPowerData;
    /// <summary>
    /// Total length in seconds of the whole sequence, summed by DetermineFullPowerDuration and used
    /// as the lifetime of the aura, the aura sound and the main lance FX.
    /// </summary>
    private float Duration;
    private PlayingFX m_AuraFX;
    /// <summary>
    /// Captured once in Init; the lance waves, the target blaster range, quicksand, ice rain, the
    /// anchor spawn and the globe are all placed relative to this point.
    /// </summary>
    private Vector3 m_CenterPosition;
    private PlayingFX m_LanceFX;
    /// <summary>
    /// Built once in Init and reused for every small lance, so all four waves deal the same hit.
    /// </summary>
    private HitData m_LanceHitData;

    private AudioObject m_TargetBlasterSfx;
    private Coroutine m_TargetBlasterCoroutine;
    /// <summary>
    /// Enemies already marked during the current target blaster phase, so each is marked only once;
    /// an entry leaves early when its enemy returns to its pool, and the list is emptied when the
    /// phase ends.
    /// </summary>
    private List<CharacterController> m_TargetBlastersAffectedEnnemies = new List<CharacterController>();
    /// <summary>
    /// Effect zone found inside the quicksand FX; null whenever quicksand is not running, which
    /// lets StopQuicksand be called at any time.
    /// </summary>
    private EffectZone m_QuicksandTargetArea;
    private AudioObject m_QuicksandLoopSFX;

    private PlayingFX m_AnchorFX;
    /// <summary>
    /// Anchor component of the running ship wrecker, or null; StopShipWrecker returns it to its
    /// pool and clears the field.
    /// </summary>
    private ShipWreckerAnchor m_Anchor;

	/// <summary>
	/// Running globe, or null; EndGlobeOfLight clears it so that a second end call does nothing.
	/// </summary>
	private GlobeObject m_GlobeOfLight;
	private AudioObject m_GlobeLoopSfx;

    #region Cast
    public TheLanceOfMerlokPower() : base() { }

    public override void Cast()
    {
        // Assigned before base.Cast() because this is the only place the typed data is set and
        // every override below reads it.
        m_TypedPowerData = this.mPowerData.SpecificData as TheLanceOfMerlokData;
        base.Cast();
    }
    #endregion Cast

    #region Init
    protected override void Init()
    {
        // Read once, so if the combat zone changes mid-power the whole sequence stays at the old
        // center.
        m_CenterPosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;

        // init hit data for Lance
        m_LanceHitData = new HitData(m_TypedPowerData.m_LanceBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_LanceAPRatio,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,

            HitFX = m_TypedPowerData.m_ImpactFX,
            HitFXColors = m_TypedPowerData.m_ImpactColor,
            FxPoolName = "Power",
            HitSoundName = m_TypedPowerData.m_LanceHitSfx,
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID,

        };

        // Must come before the duration sum, which reads the m_AvailablePowers flags this fills.
        DetermineAvailablePowers(m_TypedPowerData);
        DetermineFullPowerDuration();
    }
    /// <summary>
    /// Mirrors every wait in FullPowerCast. Example: intro 2, pause 1, fade 0.5, target 3,
    /// quicksand 4, ice 3, ship 5, globe 6 gives 2 + 5 + 0.5 + 21 = 28.5 s; with the globe
    /// unavailable it is 2 + 5 + 0.5 + 15 + 1 = 23.5 s. Any wait added to or removed from the
    /// coroutine must be changed here too, or the aura and lance FX end at the wrong time.
    /// </summary>
    protected override void DetermineFullPowerDuration()
    {
        Duration = 0;

        Duration += m_TypedPowerData.m_PowerIntroDuration;

        // 5 times pause between powers, 1 in each optional, 1 in the last one if there is no globe of light
        Duration += m_TypedPowerData.m_PauseBetweenPowers * 5;
        Duration += m_TypedPowerData.m_WaitingTimeFadeParticules;

        // Flag indices map to sub-powers: 0 target blaster, 1 quicksand, 2 ice rain, 3 ship
        // wrecker, 4 globe of light; the same order is used in FullPowerCast.
        if (m_AvailablePowers[0]) Duration += m_TypedPowerData.m_TargetDuration;
        if (m_AvailablePowers[1]) Duration += m_TypedPowerData.m_QuicksandDuration;

        if (m_AvailablePowers[2]) Duration += m_TypedPowerData.m_IceRainDuration;  // no pause, directly
        if (m_AvailablePowers[3]) Duration += m_TypedPowerData.m_ShipDuration;

        if (m_AvailablePowers[4])
        {
            Duration += m_TypedPowerData.m_GlobeDuration; // no pause, directly
        }
        else
        {
            // Without the globe, FullPowerCast waits one extra pause in its place, so that pause
            // is counted here instead.
            Duration += m_TypedPowerData.m_PauseBetweenPowers;
        }

        // Written back to the shared power data so that any reader of its Duration sees the
        // computed total rather than a configured value.
        m_TypedPowerData.Duration = Duration;
    }
    #endregion Init

    #region UnleashPower
    public override void UnleashPower()
    {
        base.UnleashPower();
        StartCoroutine(FullPowerCast());
    }
    /// <summary>
    /// Steps run strictly in order: intro effects, then for each sub-power an optional cast, its
    /// duration and its end, then a fixed pause and a lance wave with a larger radius, then the
    /// optional globe and a final fade wait. The four lance waves and five pauses happen even when
    /// no sub-power is available.
    /// </summary>
    private IEnumerator FullPowerCast()
    {
        // 0 Play magic cast on Merlok + authority screen effect
        PlayPowerFX(m_TypedPowerData.m_MerlokFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_PowerIntroDuration, m_TypedPowerData.m_PowerIntroDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);

        // 0.1 Spawn aura at Merlok
        m_AuraFX = PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, Duration, Duration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        // Parented so the aura follows the caster while it moves for the whole Duration.
        m_AuraFX.transform.SetParent(mCaster.transform);
        m_AuraSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AuraSfx, mCaster.transform, 1f, Duration - m_TypedPowerData.m_WaitingTimeFadeParticules);


        // 0.2 Launch The Lance from the sky in middle of the map
        m_LanceFX = PlayPowerFX(m_TypedPowerData.m_LanceFX, m_CenterPosition, Vector3.zero, Duration);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_ActivationSfx, m_CenterPosition, 0, 500);
        // Runs as a separate coroutine so that the delayed lance sound does not hold up the intro
        // wait that follows.
        StartCoroutine(PlayDelayedLanceAppearSfx());


        // lance activation doesn't hurt, the lances are the hurting part!
        yield return new WaitForSeconds(m_TypedPowerData.m_PowerIntroDuration);
        // With the intro wait this is the first of the five pauses counted in
        // DetermineFullPowerDuration.
        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);


        // 1 Spawn little lances & Target Blaster, wait for Duration
        if (m_AvailablePowers[0])
        {
            CastTargetBlaster();
            yield return new WaitForSeconds(m_TypedPowerData.m_TargetDuration);
            // Stops the periodic scan and drops the pool subscriptions before the pause, so
            // enemies entering range afterwards are not marked.
            EndTargetBlaster();
        }
        // The pause runs whether or not the target blaster was available, matching the fixed count
        // of pauses in the duration sum.
        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);

        // 1.5 Spawn little lances
        SpawnSmallLanceWaves(1);


        // 2 Spawn little lances & Quicksand, wait for Duration
        if (m_AvailablePowers[1])
        {
            CastQuicksand();
            yield return new WaitForSeconds(m_TypedPowerData.m_QuicksandDuration);
            // Called without the interruption flag, so the loop sound fades over
            // m_WaitingTimeFadeParticules instead of cutting.
            StopQuicksand();
        }
        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);


        // 2.5 Spawn little lances
        SpawnSmallLanceWaves(2);


        // 3 Spawn little lances & Ice Rain, wait for Duration
        if (m_AvailablePowers[2])
        {
            // Ice rain's own coroutine stops spawning icicles after m_IceRainDuration, so nothing
            // needs ending here; icicles spawned near the end still deal their damage after the
            // delay of one icicle lifetime.
            CastIceRain();
            yield return new WaitForSeconds(m_TypedPowerData.m_IceRainDuration);
            // IceRain doesn't have an end
        }
        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);


        // 3.5 Spawn little lances
        SpawnSmallLanceWaves(3);

        // 4 Spawn little lances & Ship Wrecker, wait for Duration
        if (m_AvailablePowers[3])
        {
            CastShipWrecker();
            yield return new WaitForSeconds(m_TypedPowerData.m_ShipDuration);
            // Returns the anchor to its pool once the ship duration has elapsed.
            StopShipWrecker();
        }
        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);


        // 4.5 Spawn little lances
        SpawnSmallLanceWaves(4);


        // if the lance's power ends after Ship Wrecker (which it should),
        // make the lance FX "dissolve"
        DissolveMainSpear();


        // 5 Spawn little lances & Globe of Light, wait for Duration
        if (m_AvailablePowers[4])
        {
            // The globe's lifetime is its duration, and no pause follows it, as in the duration
            // sum.
            CastGlobeOfLight();
            yield return new WaitForSeconds(m_TypedPowerData.m_GlobeDuration);
            EndGlobeOfLight();
        }
        else
        {
            // Stands in for the globe so that the total still matches Duration.
            yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);
        }


        // Lets fading particles and sounds finish; this is the m_WaitingTimeFadeParticules term in
        // the duration sum.
        yield return new WaitForSeconds(m_TypedPowerData.m_WaitingTimeFadeParticules);
    }

    /// <summary>
    /// Runs every sub-power cleanup regardless of which ones were cast; each checks its own fields
    /// first, so unstarted or already ended parts do nothing. On cancel, the loop sounds stop at
    /// once instead of fading; StopShipWrecker takes no such flag.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // no force end power
		EndTargetBlasterSfx( a_IsPowerCanceled );
        m_TargetBlastersAffectedEnnemies.Clear();

		StopQuicksand( a_IsPowerCanceled );
		StopShipWrecker();

		EndGlobeOfLight( a_IsPowerCanceled );

        base.ManagePowerDone(a_IsPowerCanceled);
    }
    #endregion UnleashPower

    #region Passive
    protected override void ActivatePassiveEffect()
    {
        // Adds a percentage of the base crit to itself. Example: base 0.2 with bonus 0.5 gives 0.2
        // + 0.1 = 0.3.
        float _FinalCrit = mCaster.Stats.CriticalChance + (mCaster.Stats.CriticalChance * m_TypedPowerData.m_CritChanceBonusPercent);
        CharacterStatusValue _NewCritChance = new CharacterStatusValue(_FinalCrit, 0, 1);
        mCaster.m_CritChance = _NewCritChance;
    }
    protected override void DeactivatePassiveEffect()
    {
        // Rebuilt from the unmodified stat, so the bonus is dropped rather than subtracted.
        mCaster.m_CritChance = new CharacterStatusValue(mCaster.Stats.CriticalChance, 0, 1);
    }
    #endregion Passive

    #region LightningLance
    /// <summary>
    /// Called once per small lance, so an enemy covered by the radius of two lances in the same
    /// wave is hit twice.
    /// </summary>
    private void PerformLanceDamageInArea(Vector3 aPosition)
    {
        List<CharacterController> _Enemies = CombatEnemyUtil.GetEnemiesInRange(aPosition, m_TypedPowerData.m_LanceDamageRadius);
        foreach (CharacterController _Enemy in _Enemies)
        {
            _Enemy.ReceiveHit(m_LanceHitData);
        }
    }
    #endregion LightningLance

    #region LanceWaves
    /// <summary>
    /// Places four lances on the diagonals around the center at wave number times
    /// m_DistanceBetweenLances on each axis, so each wave forms a wider square than the last and
    /// damages at once on appearance.
    /// </summary>
    private void SpawnSmallLanceWaves(int aCurrentWaveNumber)
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_LanceAppearSfx, m_CenterPosition, 0, 500);
        List<Vector3> positions = new List<Vector3>(4);
        // Vector3.left + Vector3.forward is (-1,0,1), so subtracting it moves +x and -z. Example:
        // wave 2 with distance 3 puts the lances at center plus (±6, 0, ±6).
        positions.Add(m_CenterPosition - (Vector3.left + Vector3.forward) * aCurrentWaveNumber * m_TypedPowerData.m_DistanceBetweenLances);
        positions.Add(m_CenterPosition - (Vector3.right + Vector3.forward) * aCurrentWaveNumber * m_TypedPowerData.m_DistanceBetweenLances);
        positions.Add(m_CenterPosition - (Vector3.left + Vector3.back) * aCurrentWaveNumber * m_TypedPowerData.m_DistanceBetweenLances);
        positions.Add(m_CenterPosition - (Vector3.right + Vector3.back) * aCurrentWaveNumber * m_TypedPowerData.m_DistanceBetweenLances);

        List<PlayingFX> _FXes = new List<PlayingFX>(4);
        foreach (Vector3 pos in positions)
        {
            // The FX lives the lance duration plus the fade time, leaving room for the exit
            // animation that DelayedDespawnLanceWave triggers after m_LanceDuration.
            _FXes.Add(PlayPowerFX(m_TypedPowerData.m_SmallLanceFX, pos, Vector3.zero, m_TypedPowerData.m_LanceDuration + m_TypedPowerData.m_WaitingTimeFadeParticules));

            // lance damage is applied to nearby enemies
            PerformLanceDamageInArea(pos);
        }

        // Each wave gets its own despawn coroutine, so several waves can be exiting independently.
        StartCoroutine(DelayedDespawnLanceWave(_FXes));
    }
    private IEnumerator PlayDelayedLanceAppearSfx()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_LanceDelayBeforeAppearSfx);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_LanceAppearSfx, m_CenterPosition, 0, 500);
    }
    /// <summary>
    /// Only triggers the exit animation; the FX objects themselves end through the lifetime given
    /// when they were played.
    /// </summary>
    private IEnumerator DelayedDespawnLanceWave(List<PlayingFX> aFxes)
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_LanceDuration);

        foreach (PlayingFX _FX in aFxes)
        {
            Animator _Animator = _FX.GetComponentInChildren<Animator>();
            if (_Animator != null)
            {
                // The trigger name must match a parameter in the small lance animator, or the
                // lances stay until their lifetime ends.
                _Animator.SetTrigger("TinyLanceExit");
            }
        }
    }
    #endregion LanceWaves

    #region Dissolver
    private void DissolveMainSpear()
    {
        // Main lance FX lives the whole Duration, so the dissolve trigger is what makes it visibly
        // leave before the globe phase.
        Animator anim = m_LanceFX.GetComponentInChildren<Animator>();
        if (anim != null)
        {
            anim.SetTrigger("Dissolve");
        }
    }
    #endregion Dissolver

    #region TargetBlaster
    private void CastTargetBlaster()
    {
        // Stops any earlier scan so that only one periodic scan marks enemies at a time.
        if (m_TargetBlasterCoroutine != null)
        {
            StopCoroutine(m_TargetBlasterCoroutine);
            m_TargetBlasterCoroutine = null;
        }

        // prepare target blaster effect, doesn't recalculate it constantly for perf 
        ReceivedDamageModifierEffectData targetEffectData = new ReceivedDamageModifierEffectData
        {
            DamageReduction = GetEffect(m_TypedPowerData.m_TargetDamageMultiplierPercent),
            m_Duration = m_TypedPowerData.m_TargetDuration,
            mFlatDamage = m_TypedPowerData.m_TargetBaseDamage,
            m_StatusClass = typeof(ReceivedDamageModifierEffect),

            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
        };

        // for the first seconds, because the target blaster moves and thus when it enters the zone,
        // we need to check a bit during its duration to add it to new enemies when they pass in range
        m_TargetBlasterCoroutine = StartCoroutine(PeriodicallyApplyTargetBlaster(targetEffectData));
    }

    /// <summary>
    /// Rescans every 0.5 s so enemies that walk into range during the phase are also marked. Before
    /// each scan the shared data's m_Duration is overwritten with the loop's remaining countdown,
    /// and effects added later receive that value. EndTargetBlaster also stops this loop.
    /// </summary>
    private IEnumerator PeriodicallyApplyTargetBlaster(ReceivedDamageModifierEffectData aData)
    {
        float duration = m_TypedPowerData.m_TargetDuration;
        while (duration > 0)
        {
            aData.m_Duration = duration;
            AddTargetBlasterEffectToEnnemies(aData);
            duration -= Time.deltaTime;
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void AddTargetBlasterEffectToEnnemies(ReceivedDamageModifierEffectData aData)
    {
       
        bool _IsSfxNecessary = false;

        // Range is measured from the zone center, not from the caster.
        List<CharacterController> _Enemies = CombatEnemyUtil.FindEnemiesInRange(m_CenterPosition, m_TypedPowerData.m_TargetRange);
        foreach (CharacterController _Enemy in _Enemies)
        {
            // An enemy already in the list is skipped, so re-scanning never stacks the effect or
            // the FX on it.
            if (_Enemy.IsTargetable() && !m_TargetBlastersAffectedEnnemies.Contains(_Enemy))
            {
                _IsSfxNecessary = true;
                PlayTargetBlaster(_Enemy, aData);

                m_TargetBlastersAffectedEnnemies.Add(_Enemy);
                // Lets a pooled enemy be forgotten when it is recycled, so the same object reused
                // later can be marked again.
                _Enemy.OnAddedToPool += OnTargetBlasterEnemyRemoved;
            }
        }

        if (_IsSfxNecessary)
        {
            // Plays at most once per scan and only when a new enemy was marked; the field keeps
            // the latest handle, which EndTargetBlasterSfx stops.
            m_TargetBlasterSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_TargetSfx, 1f, 0);
        }
    }

    private void PlayTargetBlaster(CharacterController aEnemy, ReceivedDamageModifierEffectData aEffectData)
    {
        // The glow starts fading m_TargetUIFadeTime before its end and is parented so it follows
        // the enemy.
        PlayingFX _FX = PlayPowerFX(m_TypedPowerData.m_TargetBlasterGlowFx, aEnemy.transform.position, Vector3.zero, m_TypedPowerData.m_TargetDuration, m_TypedPowerData.m_TargetDuration - m_TypedPowerData.m_TargetUIFadeTime);
        _FX.SetParent(aEnemy.transform);

        PlayingFX _UIPowerFX = PlayPowerFX(m_TypedPowerData.m_TargetBlasterUIFx, aEnemy.transform.position, Vector3.back, m_TypedPowerData.m_TargetDuration, m_TypedPowerData.m_TargetDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        TargetBlaster _TargetBlaster = _UIPowerFX.GetComponentInChildren<TargetBlaster>();
        // The marker is tied to the enemy and to the first screen camera of the combat HUD.
        _TargetBlaster.Init(aEnemy, MonoSingleton<CombatManager>.Instance.CombatHUD.m_ScreenCameras[0]);

        // apply effect
        ReceivedDamageModifierEffect _StatusReceivedDamageModifierEffect = aEnemy.AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor) as ReceivedDamageModifierEffect;
        if (_StatusReceivedDamageModifierEffect != null)
        {
            _StatusReceivedDamageModifierEffect.Init(aEffectData);
        }
    }
    private void OnTargetBlasterEnemyRemoved(CharacterController aEnemy)
    {
        // Unsubscribes first so that each subscription fires the handler at most once.
        aEnemy.OnAddedToPool -= OnTargetBlasterEnemyRemoved;

        if (m_TargetBlastersAffectedEnnemies.Contains(aEnemy))
        {
            m_TargetBlastersAffectedEnnemies.Remove(aEnemy);
        }
    }

    private void EndTargetBlaster()
    {

        EndTargetBlasterSfx();
        // Assumes CastTargetBlaster started the scan coroutine; this is only reached right after
        // it in FullPowerCast.
        StopCoroutine(m_TargetBlasterCoroutine);
        m_TargetBlasterCoroutine = null;

        // Unsubscribes each remaining enemy before the list is cleared, so recycled enemies no
        // longer call back into this power.
        foreach (CharacterController _Enemy in m_TargetBlastersAffectedEnnemies)
        {
            _Enemy.OnAddedToPool -= OnTargetBlasterEnemyRemoved;
        }
        m_TargetBlastersAffectedEnnemies.Clear();
    }

	/// <summary>
	/// An interruption stops the sound with zero fade; a normal end fades it over
	/// m_WaitingTimeFadeParticules.
	/// </summary>
	private void EndTargetBlasterSfx(bool aIsInterruption = false) {
        if (m_TargetBlasterSfx != null)
        {
			m_TargetBlasterSfx.Stop( aIsInterruption ? 0 : m_TypedPowerData.m_WaitingTimeFadeParticules );
            m_TargetBlasterSfx = null;
        }
    }
    #endregion TargetBlaster

    #region Quicksand
    /// <summary>
    /// The zone comes from the quicksand FX; if that FX has no EffectZone child, quicksand only
    /// plays visuals and sound.
    /// </summary>
    private void CastQuicksand()
    {
        PlayingFX _PowerFX = PlayPowerFX(m_TypedPowerData.m_Quicksand_ActivateFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_QuicksandDuration, m_TypedPowerData.m_QuicksandDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        m_QuicksandTargetArea = _PowerFX.GetComponentInChildren<EffectZone>();

        if (m_QuicksandTargetArea != null)
        {
            // check if each monster condition to enter (not boss, not invincible,...)
            ApplySlowToZone(m_QuicksandTargetArea);
            ApplyPullToZone(m_QuicksandTargetArea);
        }

        // Plays at this object's own position, not at the zone center.
        m_QuicksandLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_QuicksandLoopSfx, transform.position, 0, 500);
        if (m_QuicksandLoopSFX != null)
        {
            // Clears the field when the sound ends on its own, so StopQuicksandSfx does not stop a
            // finished sound.
            m_QuicksandLoopSFX.SetPlayingCompleteCallback((aAudioObject) => { m_QuicksandLoopSFX = null; });
        }
    }

    private void ApplySlowToZone(EffectZone aZone)
    {
        // initialize the change speed effect
        ChangeGlobalSpeedEffectData normalSpeedEffectData = new ChangeGlobalSpeedEffectData
        {
            // dividing speed multiplier is necessary to not have the Global Speed Effect also check if the "refreshed status" is actually "stacked"
            m_SpeedMultiplier = -PowerUtil.GetEffect(m_TypedPowerData.m_QuicksandSlow, m_TypedPowerData.GenericData.PowerColor),
            m_PowerColor = m_TypedPowerData.GenericData.PowerColor,
            m_Duration = -1,
            m_StatusClass = typeof(ChangeGlobalSpeedEffect),

            m_Caster = mCaster,
        };

        // add effect to the zone
        aZone.AddStatus(normalSpeedEffectData);
    }

    /// <summary>
    /// Pull is toward the zone's own position, which is where the quicksand FX was spawned at the
    /// center.
    /// </summary>
    private void ApplyPullToZone(EffectZone aZone)
    {
        // initialize the pull effect
        PullEffectData pullEffectData = new PullEffectData
        {
            m_PullOrigin = aZone.transform.position,
            m_PullAcc = m_TypedPowerData.m_QuicksandPullAcceleration,
            m_SoundToPlayOnInit = m_TypedPowerData.m_QuicksandImpactSfx,
            m_FXToPlayOnHit = m_TypedPowerData.m_QuicksandSlowFX,
            m_FXToPlayOnHit_Pool = "Power",
            m_PowerColor = m_TypedPowerData.GenericData.PowerColor,
            m_Duration = -1,
            m_StatusClass = typeof(PullEffect),

            m_Caster = mCaster,
        };

        // add effect to the zone
        aZone.AddStatus(pullEffectData);
    }

	/// <summary>
	/// Clearing the zone's statuses removes the slow and pull from enemies inside; with the field
	/// nulled afterwards, repeated calls only reach the sound stop, which is also guarded.
	/// </summary>
	private void StopQuicksand(bool aIsInterruption = false) {
        if (m_QuicksandTargetArea != null)
        {
            m_QuicksandTargetArea.ClearAllStatuses();
            m_QuicksandTargetArea = null;
        }

		StopQuicksandSfx(aIsInterruption);
    }

	private void StopQuicksandSfx(bool aIsInterruption = false) {
        if (m_QuicksandLoopSFX != null)
        {
			m_QuicksandLoopSFX.Stop( aIsInterruption ? 0 : m_TypedPowerData.m_WaitingTimeFadeParticules );
            m_QuicksandLoopSFX = null;
        }
    }
    #endregion Quicksand

    #region IceRain
    /// <summary>
    /// Hit and freeze data are built once per cast and shared by every icicle in this rain.
    /// </summary>
    private void CastIceRain()
    {
        // prepare datas
        HitData _IceHit = new HitData(m_TypedPowerData.m_IceRainBaseDamage, this.mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_IceRainAPRatio,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID,
        };
        ParalyzedEffectData _FreezeEff = new ParalyzedEffectData
        {
            m_Color = Color.white,
            m_Duration = GetEffect(m_TypedPowerData.m_IceRainFreezeDuration),
            m_StatusEffectFX = FXToRDataMapper.GetValue(EFX.GENERIC_ICE),
            m_PoolName = "Power",
            m_FadeTime = m_TypedPowerData.m_WaitingTimeFadeParticules,
            m_StatusClass = typeof(ParalyzedEffect),

            m_PowerColor = m_TypedPowerData.GenericData.PowerColor,
            m_PowerElement = m_TypedPowerData.GenericData.m_PowerElement,

        };

        StartCoroutine(StartIceRainFall(_IceHit, _FreezeEff));
    }

    private IEnumerator StartIceRainFall(HitData aHit, ParalyzedEffectData aStatusEffect)
    {
        // Both timers count down per frame. Example: 3 s of rain with 0.5 s between icicles gives
        // roughly six icicles, the first after about 0.5 s.
        float _CountDown = m_TypedPowerData.m_IceRainDuration;
        float _CoolDown = m_TypedPowerData.m_IceRainDelayBetweenIcicles;

        while (_CountDown > 0)
        {
            // cooldown before generating next icicle (Delay Between Icicles)
            _CoolDown -= Time.deltaTime;
            _CountDown -= Time.deltaTime;

            // time to generate icicle
            if (_CoolDown < 0)
            {
                _CoolDown = m_TypedPowerData.m_IceRainDelayBetweenIcicles;
                SpawnIcicle(aHit, aStatusEffect);
            }
            // Yielding a plain value resumes the loop on the next frame, so each iteration
            // subtracts one frame's deltaTime.
            yield return false;
        }
    }

    private void SpawnIcicle(HitData aHit, ParalyzedEffectData aStatusEffect)
    {
        // Targets a random character in the rain radius when there is one, otherwise a random
        // point in that radius, so icicles still fall on an empty zone.
        CharacterController _RandomMob = CombatEnemyUtil.GetRandomCharacterInRange(m_CenterPosition, m_TypedPowerData.m_IceRainRadius);
        Vector3 _TargetPos = _RandomMob != null ? _RandomMob.transform.position : CombatEnemyUtil.GetRandomPositionAroundPosition(m_CenterPosition, m_TypedPowerData.m_IceRainRadius);

        // The falling FX lasts one icicle lifetime, the same delay DelayedIcicleDamage waits, so
        // the explosion lines up with the landing.
        PlayPowerFX(m_TypedPowerData.m_IceRainIcicleFX, _TargetPos + Vector3.up * m_TypedPowerData.m_IceRainIcicleSpawnHeight, Vector3.zero, m_TypedPowerData.m_IceRainIcicleLifetime);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_IceRainFallingSfx, _TargetPos, 0, 500);

        // next, wait time + display icicle boom explosion
        StartCoroutine(DelayedIcicleDamage(_TargetPos, aHit, aStatusEffect));
    }


    private IEnumerator DelayedIcicleDamage(Vector3 aPosition, HitData aHit, ParalyzedEffectData aStatusEffect)
    {
        // The impact point is fixed when the icicle spawns, so an enemy that moves away before the
        // delay ends is not hit.
        yield return new WaitForSeconds(m_TypedPowerData.m_IceRainIcicleLifetime);
        PlayPowerFX(m_TypedPowerData.m_IceRainIcicleExplosionFX, aPosition, Vector3.zero, m_TypedPowerData.m_IceRainIcicleLifetime);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_IceRainHitSfx, aPosition, 0, 500);

        // apply to enemies
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(aPosition, m_TypedPowerData.m_IceRainExplosionRadius);
        for (int i = 0; i < enemies.Count; i++)
        {

            enemies[i].ReceiveHit(aHit);
            // Only enemies that survive the hit are frozen.
            if (!enemies[i].IsDead())
            {
                // apply effect
                ParalyzedEffect _StatusParalyzedEffect = enemies[i].AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor) as ParalyzedEffect;
                if (_StatusParalyzedEffect != null)
                {
                    _StatusParalyzedEffect.Init(aStatusEffect);
                }
            }
        }
    }
    #endregion IceRain

    #region ShipWrecker
    /// <summary>
    /// The anchor spawns at half the travel distance along +x from the center and moves in the -x
    /// direction, so its path crosses the center.
    /// </summary>
    private void CastShipWrecker()
    {
        Vector3 anchorCastDirection = Vector3.left;
        Vector3 anchorSpawnPosition = GetAnchorSpawnPosition();

        m_AnchorFX = PlayPowerFX(m_TypedPowerData.m_ShipAnchorFX, anchorSpawnPosition, anchorCastDirection, m_TypedPowerData.m_ShipDuration);
        m_Anchor = m_AnchorFX.GetComponentInChildren<ShipWreckerAnchor>();

        if (m_Anchor != null)
        {
            ShipWreckerAnchorData anchorData = new ShipWreckerAnchorData
            {
                GenericData = m_TypedPowerData.GenericData,

                Duration = m_TypedPowerData.m_ShipDuration,

                // damage
                m_FlatBaseDmg = m_TypedPowerData.m_ShipBaseDamage,
                m_AttackPowerPercent = m_TypedPowerData.m_ShipAPRatio,
                m_Caster = mCaster,

                // visual
                m_AnchorTravelDistance = m_TypedPowerData.m_ShipAnchorTravelDistance,
                m_ImpactDelay = m_TypedPowerData.m_ShipImpactDelay,
                m_AnchorSpeed = m_TypedPowerData.m_ShipAnchorSpeed,
                m_DelayBeforeEnemyDies = m_TypedPowerData.m_ShipDelayBeforeEnemyDies,
                m_AllowsForceEndPower = false,
            };

            // Receives the same direction and start point that were used for its FX.
            m_Anchor.Init(anchorData, anchorCastDirection, anchorSpawnPosition);
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_ShipSpawnSfx, anchorSpawnPosition, 0, 500);

        // wait for boat to lower
        StartCoroutine(SpawnDelayedAnchorsFXes(anchorSpawnPosition));
    }

    /// <summary>
    /// Waits for the anchor impact, then plays the impact sound on the anchor and the crack FX for
    /// whatever remains of the ship duration.
    /// </summary>
    private IEnumerator SpawnDelayedAnchorsFXes(Vector3 aPos)
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_ShipImpactDelay);

        // Example: ship duration 5 and impact delay 1.5 leave 3.5 s for the impact sound and the
        // crack FX.
        float remainingDuration = m_TypedPowerData.m_ShipDuration - m_TypedPowerData.m_ShipImpactDelay;

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_ShipImpactSfx, m_Anchor.transform, 1f, remainingDuration);
        PlayPowerFX(m_TypedPowerData.m_ShipFallImpactFX, aPos, Vector3.zero, m_TypedPowerData.m_ShipImpactLifetime);
        PlayPowerFX(m_TypedPowerData.m_ShipCrackFX, aPos, Vector3.left, remainingDuration);
    }

    /// <summary>
    /// Subtracting Vector3.left adds +x. Example: travel distance 10 with a zero offset places the
    /// anchor at center plus (5, 0, 0).
    /// </summary>
    private Vector3 GetAnchorSpawnPosition()
    {
        Vector3 _Pos = m_CenterPosition;
        _Pos -= Vector3.left * (m_TypedPowerData.m_ShipAnchorTravelDistance / 2);
        _Pos += m_TypedPowerData.m_ShipSpawnOffset;
        return _Pos;
    }

    /// <summary>
    /// Returns the anchor to its pool early; the anchor FX was played with the ship duration as its
    /// own lifetime.
    /// </summary>
    private void StopShipWrecker()
    {
        if (m_Anchor != null)
        {
            m_Anchor.OnEnterPool();
            m_Anchor = null;
        }
    }

    #endregion ShipWrecker

    #region GlobecOfLight
    /// <summary>
    /// The loop sound starts before the globe FX; if that FX has no GlobeObject, only the sound and
    /// visuals play.
    /// </summary>
    private void CastGlobeOfLight()
    {
		m_GlobeLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_GlobeLoopSfx, m_CenterPosition, 0, 500);

		PlayingFX _PowerFX = PlayPowerFX(m_TypedPowerData.m_GlobeActivateFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_GlobeDuration, m_TypedPowerData.m_GlobeDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        m_GlobeOfLight = _PowerFX.GetComponentInChildren<GlobeObject>();
        if (m_GlobeOfLight != null)
        {
            GlobeOfLightAttackData _GlobeOfLightSetupData = new GlobeOfLightAttackData
            {
                GenericData = m_TypedPowerData.GenericData,

                Duration = m_TypedPowerData.m_GlobeDuration,

                m_BaseDamage = m_TypedPowerData.m_GlobeDamage,
                m_AttackFrequence = m_TypedPowerData.m_GlobeAttackFrequence,
                m_AttackPercentDamage = m_TypedPowerData.m_GlobeAPRatio,

                m_HealPercentage = m_TypedPowerData.m_GlobeHealPercentage,
                m_HealFrequence = m_TypedPowerData.m_GlobeHealFrequence,

                m_BeamWideFX = m_TypedPowerData.m_GlobeBeamWideFX,
                m_BeamThinFX = m_TypedPowerData.m_GlobeBeamThinFX,
                m_EnemyBeamSFX = m_TypedPowerData.m_GlobeIncinerateSfx,
                m_HealFX = m_TypedPowerData.m_GlobeHealFX,
                m_HealSfx = m_TypedPowerData.m_GlobeHealSfx,
            };
            // The globe receives the caster, who is passed along with the damage and heal
            // settings.
            m_GlobeOfLight.Init(_GlobeOfLightSetupData, mCaster);
        }
    }

    /// <summary>
    /// Called at the normal end of the globe phase and again from ManagePowerDone; the null checks
    /// make the second call do nothing, and a cancel stops the loop sound with zero fade.
    /// </summary>
    private void EndGlobeOfLight(bool aIsCancelled = false)
    {
        if (m_GlobeOfLight != null)
        {
            m_GlobeOfLight.ClearAll();
            m_GlobeOfLight = null;
        }

		if (m_GlobeLoopSfx != null)
        {
			m_GlobeLoopSfx.Stop(aIsCancelled ? 0 : m_TypedPowerData.m_WaitingTimeFadeParticules);
            m_GlobeLoopSfx = null;
        }
    }
    #endregion GlobecOfLight
}
