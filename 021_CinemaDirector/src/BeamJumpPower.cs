/*
 * Casts a chained strike that hides and paralyzes the knight, then, after a charge delay, slows
 * global time to 0.3 and sends one trail effect hopping from enemy to enemy, hitting each when the
 * trail comes within 3 units of it. UnleashPower builds the hit data, starts the loop sound, hooks
 * pause events, applies the paralysis and starts ChargeExplosion. Once that coroutine sets
 * m_HaveChargePower, Update advances a timer on unscaled time, calls ChainLigthningAttack at each
 * m_PowerSpeed interval and moves the trail. When no untouched enemy is left, m_StopThePower is
 * set and Update restores visibility, physics and time scale once. ManagePowerDone resets time,
 * unhooks events and runs StopAllEffect only if Update has not already done so.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;

public class BeamJumpPower : Power
{
    /// <summary>
    /// Time.timeScale while the beam travels; it is also copied into m_TimeScale so that a resume
    /// brings the slow motion back.
    /// </summary>
    private const float SLOW_TIME = 0.3f;
    private const float NORMAL_TIME = 1f;

    private BeamJumpData m_TypedPowerData = null;
    /// <summary>
    /// The last enemy the trail exploded on, which is the origin for finding and facing the next
    /// chain target.
    /// </summary>
    private CharacterController m_PreviousEnemyTargeting = null;
    private CharacterController m_CurrentEnemyTargeting = null;
    /// <summary>
    /// The time scale to restore on resume, written next to each Time.timeScale change in
    /// ChargeExplosion and StopAllEffect; Time.timeScale itself can't be used because pausing sets
    /// it to 0.
    /// </summary>
    private float m_TimeScale = 1f;
    /// <summary>
    /// Distance in world units under which the trail counts as arrived and explodes on its current
    /// target.
    /// </summary>
    private const float MAX_PROXIMITY = 3f;
    /// <summary>
    /// Stops Explode from firing every frame while the trail sits near the same target;
    /// OrientChainLight clears it when a new target is aimed.
    /// </summary>
    private bool m_AlreadyExplode = false;
    /// <summary>
    /// Accumulates unscaled seconds, so the hop cadence is not stretched by the 0.3 slow motion.
    /// </summary>
    private float m_BeamSpeedInternalTimer = 0f;
    private bool m_HaveChargePower = false;
    private bool m_StopThePower = false;
    private HitData m_HitData = null;
    private PlayingFX m_Trail = null;
    private ParalyzedEffect m_effect = null;
    /// <summary>
    /// Enemies already chosen as chain targets, which the closest-enemy search excludes; while the
    /// list is empty, the next hop is the first one.
    /// </summary>
    private List<CharacterController> m_EnemiesAlreadyTouched = null;
    private AudioObject m_LoopSFX = null;

    #region MonoBehaviour functions
    public override void Cast()
    {
        // The typed data must be read here, because UnleashPower, the coroutine and Update all
        // dereference it; the caster calls UnleashPower back.
        m_TypedPowerData = mPowerData.SpecificData as BeamJumpData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }
    
    public override void UnleashPower()
    {
        base.UnleashPower();

        // A pause sets the time scale to 0 and a resume restores m_TimeScale, so the slow motion
        // survives a pause; both handlers are removed in ManagePowerDone.
        MonoSingleton <CombatManager>.Instance.GamePaused += OnGamePaused;
        MonoSingleton<CombatManager>.Instance.GameResumed += OnGameResumed;

        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound("BeamJump_Loop_SFX", 1, 0);

        // One HitData is shared by every hop; each Explode passes this same object to ReceiveHit.
        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement)
        {
            PowerColor = mPowerData.PowerColor,
            AttackPowerPercent = m_TypedPowerData.m_AttackPowerPercent,
            HitFX = m_TypedPowerData.m_FXExplode,
            FxPoolName = "Power",
            HitStrength = EHitStrength.WEAK
        };
        m_EnemiesAlreadyTouched = new List<CharacterController>();

        // The activation effect lasts the power duration plus the particle fade time.
        PlayPowerFX(m_TypedPowerData.m_FXActivate, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
                            
        // True disables the caster's physics through DisablePhysics; StopAllEffect passes false to
        // re-enable it.
        ChangeKnightTargetingVisibility(true);
        ParalizeKnightDuringCast();
        
        // Nothing moves until this coroutine marks the power as charged.
        StartCoroutine(ChargeExplosion());
    }
    
    private void ChangeKnightTargetingVisibility(bool aIsInvisible)
    {
        if(aIsInvisible == true)
        {
            mCaster.DisablePhysics(true, true, true);
        }
        else
        {
            mCaster.EnablePhysics();
        }

    }

    private void ParalizeKnightDuringCast()
    {
        //On paralyse le knight pendant le cast du pouvoir
        m_effect = mCaster.AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor, false);
        if(m_effect != null)
        {
            ParalyzedEffectData data = new ParalyzedEffectData();
            data.m_Duration = m_TypedPowerData.Duration;
            data.m_StatusClass = typeof(ParalyzedEffect);
            data.m_PowerColor = this.mPowerData.PowerColor;
            data.m_PowerElement = this.mPowerData.m_PowerElement;
            m_effect.Init(data);
        }
    }


    /// <summary>
    /// Per-frame driver. Nothing moves until ChargeExplosion sets m_HaveChargePower. After
    /// m_StopThePower is set, StopAllEffect runs once, on the next frame.
    /// </summary>
    private void Update()
    {
        if(m_StopThePower == false)
        {
            if (m_HaveChargePower)
            {
                UpdateBeamSpeedManager();
                UpdateTrailFX();
            }
        }
        else if (m_HaveChargePower)
        {
            //Comme le knight est potentiellement déjà mort ou en en fade, il fallait éviter de faire crasher le jeu ici
            StopAllEffect();
            // Clearing the flag makes this branch run once, and it also tells ManagePowerDone that
            // StopAllEffect has already run.
            m_HaveChargePower = false;
        }
    }

    private void UpdateBeamSpeedManager()
    {
        // Example: with m_PowerSpeed 0.5, a hop fires on the first frame on which the accumulated
        // real time exceeds 0.5 s, whatever the slow motion; the timer restarts at 0 and drops the
        // remainder.
        m_BeamSpeedInternalTimer += Time.unscaledDeltaTime;
        if (m_BeamSpeedInternalTimer> m_TypedPowerData.m_PowerSpeed)
        {
            m_BeamSpeedInternalTimer = 0;
            ChainLigthningAttack();
        }

    }

    private void UpdateTrailFX()
    {
        if (m_CurrentEnemyTargeting != null)
        {
            // The trail moves a fixed m_TrailSpeed units per frame, not scaled by delta time,
            // toward a point one unit above the target's origin.
            m_Trail.transform.position = Vector3.MoveTowards(m_Trail.transform.position, m_CurrentEnemyTargeting.transform.position + Vector3.up, m_TypedPowerData.m_TrailSpeed);
            // The distance is measured to the target's origin, so a trail that has stopped one
            // unit above it is always within the 3 unit threshold.
            if (Vector3.Distance(m_Trail.transform.position, m_CurrentEnemyTargeting.transform.position) < MAX_PROXIMITY && !m_AlreadyExplode)
            {
                Explode();
                m_AlreadyExplode = true;
            }
        }
    }

    private void StopAllEffect()
    {
        // Undoes the setup: the knight is shown again, time returns to 1, physics comes back, the
        // travel sound stops and the paralysis ends.
        ChangeKnightGeoVisibility(false);
        Time.timeScale = NORMAL_TIME;
        m_TimeScale = Time.timeScale;
        ChangeKnightTargetingVisibility(false);
        MonoSingleton<AudioManager>.Instance.StopSound("MovingToEnemy");

        if (m_effect != null)
        {
            m_effect.EndEffect();
        }
    }

    private void OnGamePaused()
    {
        Time.timeScale = 0;
    }

    private void OnGameResumed()
    {
        Time.timeScale = m_TimeScale;
    }

    #endregion MonoBehaviour functions

    private IEnumerator ChargeExplosion()
    {
        // WaitForSeconds counts scaled time, so a pause, which sets the time scale to 0, holds
        // back the charge as well.
        yield return new WaitForSeconds(m_TypedPowerData.m_WaitingTimeBeforePowerIsCharged);
        PlayPowerFX(m_TypedPowerData.m_FXTakeOff, mCaster.transform.position, Vector3.zero, 5);
        m_HaveChargePower = true;
        ChangeKnightGeoVisibility(true);
        Time.timeScale = SLOW_TIME;
        m_TimeScale = Time.timeScale;

    }

    private void ChangeKnightGeoVisibility(bool aIsInvisible)
    {
        KnightController charController = mCaster.GetComponent<KnightController>();
        // Passing true hides the knight's geometry, because SetVisible receives the negation; the
        // caster needs a KnightController component.
        charController.SetVisible(!aIsInvisible, true);
    }

    private void ChainLigthningAttack()
    {
        // The chain advances only while at least one enemy is within m_PowerRange of the caster;
        // with an empty range, the tick leaves all state unchanged.
        List<CharacterController> charControllers = CombatEnemyUtil.GetEnemiesInRange(mCaster.transform.position, m_TypedPowerData.m_PowerRange);
        if(charControllers.Count > 0)
        {
            //Premier coup qui est un hit aléatoire à la ronde
            if (m_EnemiesAlreadyTouched.Count == 0)
            {
                // First hop: a random enemy in range, with the trail aimed from the caster.
                m_CurrentEnemyTargeting = CombatEnemyUtil.GetRandomEnemyInRange(mCaster.transform.position, m_TypedPowerData.m_PowerRange);
                OrientChainLight(mCaster, m_CurrentEnemyTargeting);
            }
            else
            {
                // The current target must be hit before a new one is chosen, so Explode has
                // already set m_PreviousEnemyTargeting here.
                if (m_CurrentEnemyTargeting != null && !m_AlreadyExplode)
                {
                    // This waits for the trail to reach and explode on the current target before
                    // the next target is chosen.
                    return;
                }
                // Later hops search from the last enemy hit and skip every enemy already touched.
                m_CurrentEnemyTargeting = CombatEnemyUtil.GetClosestEnemyInChainStrike(m_PreviousEnemyTargeting.transform.position, m_EnemiesAlreadyTouched);
                if(m_CurrentEnemyTargeting != null)
                {
                    OrientChainLight(m_PreviousEnemyTargeting, m_CurrentEnemyTargeting);
                }
                else//On attendr l'explose final !
                {
                    if (!MonoSingleton<CombatManager>.Instance.IsGamePaused())//Ceci est pour éviter de stopper le pouvoir quand le jeu est en pause. Il faut attendre que le jeu se remette pour delete les truc. De quoi planter le knight au pire
                    {
                        m_StopThePower = true;
                    }
                }
            }
            // The chosen target is recorded so that later searches exclude it.
            m_EnemiesAlreadyTouched.Add(m_CurrentEnemyTargeting);
        }
    }

    private void OrientChainLight(CharacterController aBasePosition, CharacterController aTarget)
    {
        // The trail and its parented travel sound are created on the first hop only, at the start
        // character; later hops reuse the same trail from wherever it is and only turn it.
        if (m_Trail == null)
        {
            m_Trail = PlayPowerFX(m_TypedPowerData.m_FXTrail, aBasePosition.transform.position, Vector3.zero, 3, 1);
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("MovingToEnemy", m_Trail.transform);
        }

        // This only sets the facing; the actual path comes from MoveTowards in UpdateTrailFX.
        Quaternion rotationDirection = Quaternion.LookRotation(aTarget.transform.position - aBasePosition.transform.position);
        m_Trail.transform.rotation = rotationDirection;


        // Re-arms Explode for the newly aimed target.
        m_AlreadyExplode = false;
    }

    private void Explode()
    {
        //L'explosion a lieux !!
        if(m_CurrentEnemyTargeting != null)
        {
            // The enemy just reached becomes the origin for the next search in
            // ChainLigthningAttack.
            m_PreviousEnemyTargeting = m_CurrentEnemyTargeting;
        }
        
        MonoSingleton<GameAudioManager>.Instance.Play3DSound("Explode", m_PreviousEnemyTargeting.transform.position);
        m_PreviousEnemyTargeting.ReceiveHit(m_HitData);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        //STOP TIME IF STILL IN MEMORIE.
        Time.timeScale = NORMAL_TIME;
        // These unsubscribe the handlers added in UnleashPower, so a later pause cannot change the
        // time scale for a finished power.
        MonoSingleton<CombatManager>.Instance.GamePaused -= OnGamePaused;
        MonoSingleton<CombatManager>.Instance.GameResumed -= OnGameResumed;
        if (m_LoopSFX != null)
        {
            m_LoopSFX.Stop(2);
        }
        // Once Update has run StopAllEffect (m_StopThePower set, m_HaveChargePower cleared), it is
        // not called again here.
        if (m_StopThePower == false || m_HaveChargePower)
        {
            // This runs when the power ends before the chain has finished, or after m_StopThePower
            // was set but before Update handled it.
            StopAllEffect();
        }
    }
}
