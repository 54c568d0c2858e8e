/*
 * Runs a timed combat power that summons five axes one after another around the centre of the
 * current combat zone. Each axe deals damage where it lands, then dissolves and, if its slot in
 * m_AvailablePowers is set, casts one effect: a dragon pulse, chain lightning, stone spikes, a
 * prism beam or a whirlwind. Cast captures the zone centre and the typed data, Init fills in the
 * derived settings, and UnleashPower starts the FullPowerCast coroutine that drives the sequence
 * and finally forces the power done. While the passive effect is active, the caster's MinDamage is
 * raised, and the old value is restored when it ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;

public class TheAxeOfMerlokPower : MerlokPower
{
    /// <summary>
    /// Layer bit mask passed to every enemy query in this class, so only colliders on that one
    /// layer are found.
    /// </summary>
    private const int CHARACTER_LAYER = 65536;

    private TheAxeOfMerlokData m_TypedPowerData;
    private float FullPowerDuration;
    /// <summary>
    /// Height added above a chain link's base position for the static electricity effect in
    /// CreateTargetingLightning.
    /// </summary>
    private Vector3 Lightning_Height = Vector3.up * 20.0f;
    /// <summary>
    /// Passed as the orientation argument when the bolt effect is spawned on a struck enemy.
    /// </summary>
    private Vector3 Caster_Height = Vector3.forward + Vector3.up;
    private List<TargetingLightning> m_TargetingsLightning = new List<TargetingLightning>();
    /// <summary>
    /// Axes in the order they were summoned; FullPowerCast and DissolveAxe reach them by index 0 to
    /// 4, so the indexes only line up if each SummonAxe result is appended in sequence.
    /// </summary>
    private List<PlayingFX> m_AxesFX = new List<PlayingFX>();
    private Vector3 m_CenterPosition; //used for attack radius center
    /// <summary>
    /// Enemies already struck by the current lightning chain; it is rebuilt on every cast and also
    /// counts hits against m_LightningMaxNumberOfHits.
    /// </summary>
    private List<CharacterController> m_LightningEnemiesAlreadyTouched;
    /// <summary>
    /// Last enemy struck, which becomes the starting point of the next chain hop.
    /// </summary>
    private CharacterController m_LightningPreviousEnemyTargeting;

    //Whirlwind
    private AudioObject m_WhirlwindLoopingSfx;
    private WhirlwindSphere m_WhirlwindSphere;

    //Sharing Is Caring
    private int m_OldAttackPower;

    public override void Cast()
    {
        // The centre is read once per cast, so every axe, the Merlok effect and the cast sound use
        // that same zone even if the zone changes later.
        m_CenterPosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
        // m_TypedPowerData is assigned here, ahead of base.Cast, because Init and every later step
        // read it.
        m_TypedPowerData = mPowerData.SpecificData as TheAxeOfMerlokData;
        base.Cast();        
    }

    protected override void Init()
    {
        // Available powers must be set first, since DetermineFullPowerDuration adds a duration
        // only for each available power.
        DetermineAvailablePowers(m_TypedPowerData);
        DetermineFullPowerDuration ();
        // Copies the whirlwind duration, generic data, hit sound and owner into m_WhirlwindData,
        // which ManageWhirlwind later hands to WhirlwindSphere.Init.
        m_TypedPowerData.m_WhirlwindData.Duration = m_TypedPowerData.m_WhirlwindDuration;
        m_TypedPowerData.m_WhirlwindData.GenericData = m_TypedPowerData.GenericData;
        m_TypedPowerData.m_WhirlwindData.m_HammerHitSfxLinkage = m_TypedPowerData.m_WhirlwindHitSfx;
        m_TypedPowerData.m_WhirlwindData.m_Owner = mCaster;
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        StartCoroutine(FullPowerCast());
    }

    private IEnumerator FullPowerCast()
    {
        // Play sound and fx of power activation
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_CastSFX, m_CenterPosition, 0f, 500.0f);
        // The activation effect and aura sound follow the caster for the whole computed duration
        // and begin to end m_WaitingTimeFadeParticules before it.
        PlayingFX fx_act = PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, FullPowerDuration, FullPowerDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        fx_act.transform.SetParent(mCaster.transform);
        m_AuraSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AuraSfx, mCaster.transform,1f,FullPowerDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);

        //Merlok appear + axe
        PlayPowerFX(m_TypedPowerData.m_MerlokFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_PowerIntroDuration, m_TypedPowerData.m_PowerIntroDuration);
        PlayPowerFX(m_TypedPowerData.m_AxeAppearFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_PowerIntroDuration, -1.0f, false);

        // Nothing else starts until the intro has finished.
        yield return new WaitForSeconds(m_TypedPowerData.m_PowerIntroDuration);

        //Lava Dragon Power
        m_AxesFX.Add(SummonAxe(0));//summon first axe and test for damage 
        // Landing damage runs in its own coroutine started by SummonAxe, so it can happen during
        // this wait rather than after it.
        yield return new WaitForSeconds(m_TypedPowerData.m_DelayBetweenAxes); //delay after axe appears with this

        // Waits m_AxesDissolveTime. Each power is cast at the spot where its axe stands, whether
        // or not it is available, and the axe is always summoned and dissolved.
        yield return DissolveAxe(0);
   
        if (m_AvailablePowers[0])
        {
            CastLavaDragon(m_AxesFX[0].transform.position);
            yield return new WaitForSeconds(m_TypedPowerData.m_DragonDuration);
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);

        //Backlash Lightning
        m_AxesFX.Add(SummonAxe(1));//summon second axe and test for damage
        yield return new WaitForSeconds(m_TypedPowerData.m_DelayBetweenAxes); //delay after axe appears with this
        yield return DissolveAxe(1);
      
        if (m_AvailablePowers[1])
        {
            CastBacklashLightning(m_AxesFX[1].transform.position);
            yield return new WaitForSeconds(m_TypedPowerData.m_LightningDuration);
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);

        //Stone Spike
        m_AxesFX.Add(SummonAxe(2));
        yield return new WaitForSeconds(m_TypedPowerData.m_DelayBetweenAxes);
        yield return DissolveAxe(2);
 
        if (m_AvailablePowers[2])
        {
            CastStoneSpike(m_AxesFX[2].transform.position);
            yield return new WaitForSeconds(m_TypedPowerData.m_SpikeDuration);
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);

        //Prism of Clarity
        m_AxesFX.Add(SummonAxe(3));
        yield return new WaitForSeconds(m_TypedPowerData.m_DelayBetweenAxes);
        yield return DissolveAxe(3);
 
        if (m_AvailablePowers[3])
        {
            CastPrismOfClarity(m_AxesFX[3].transform.position);
            yield return new WaitForSeconds(m_TypedPowerData.m_PrismDuration);
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);

        //Whirlwind
        m_AxesFX.Add(SummonAxe(4));
        yield return new WaitForSeconds(m_TypedPowerData.m_DelayBetweenAxes);
        yield return DissolveAxe(4);
 
        if (m_AvailablePowers[4])
        {
           CastWhirlwind(m_AxesFX[4].transform.position);
           yield return new WaitForSeconds(m_TypedPowerData.m_WhirlwindDuration);
        }        

        // Call power done forcebly
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    private IEnumerator SummonAxes()
    {
        // Summons one axe per configured offset with m_DelayBetweenAxes between them; unlike
        // FullPowerCast, it neither dissolves the axes nor casts any power.
        for (int i=0; i < m_TypedPowerData.m_AxesOffsets.Count; ++i)
        {
            m_AxesFX.Add(SummonAxe(i));
            yield return new WaitForSeconds(m_TypedPowerData.m_DelayBetweenAxes);
        }
    }

    private PlayingFX SummonAxe(int aAxeIndex)
    {
        // An index beyond m_AxesOffsets falls back to zero offset and zero rotation, which puts
        // the axe exactly on the combat zone centre.
        bool verifIndex = m_TypedPowerData.m_AxesOffsets.Count > aAxeIndex;
        Vector3 pos = verifIndex ? m_TypedPowerData.m_AxesOffsets[aAxeIndex].centerOffset : Vector3.zero;
        Vector3 rot = verifIndex ? m_TypedPowerData.m_AxesOffsets[aAxeIndex].OrientationAsVector3 : Vector3.zero;

        PlayingFX FXPowerScript = PlayPowerFX(m_TypedPowerData.m_AxeFX, m_CenterPosition + pos, rot, FullPowerDuration);
        // Damage is scheduled here, so every summoned axe hits once on landing, whatever power
        // follows it.
        StartCoroutine(WaitForAxeToLandAndDealDamage(FXPowerScript));
        return FXPowerScript;
    }

    private IEnumerator WaitForAxeToLandAndDealDamage(PlayingFX aAxe)
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_TimeBeforeAxesLandAfterSummon);
        // Impact, sound and damage all use the axe's position at landing time, not at summon time.
        PlayPowerFX(m_TypedPowerData.m_ImpactFX, aAxe.transform.position, Vector3.zero, 2.0f);

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_AxeCrashSfx, aAxe.transform.position, 0f, 500.0f);

        HitData hitData = new HitData(m_TypedPowerData.m_AxeBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_AxeAPRatio,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,
            FxPoolName = "Power",
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };

        // Every enemy within m_AxeRadius of the axe receives the same HitData, so a single axe can
        // hit any number of enemies.
        List<CharacterController> ennemiesHit = CombatEnemyUtil.GetEnemiesInRange(aAxe.transform.position, m_TypedPowerData.m_AxeRadius, null, CHARACTER_LAYER);

        foreach (var ennemy in ennemiesHit)
        {
            ennemy.ReceiveHit(hitData);
        }
    }

    private IEnumerator DissolveAxe(int aAxeIndex)
    {
        
        // Guards against an index not yet in m_AxesFX; the wait below still happens in that case,
        // so the timing of the sequence does not change.
        if(m_AxesFX.Count > aAxeIndex)
        {
            Animator axeAnimator = m_AxesFX[aAxeIndex].GetComponentInChildren<Animator>();
            axeAnimator.SetTrigger("Dissolve");
            PlayPowerFX(m_TypedPowerData.m_DisappearFX, axeAnimator.transform.position, Vector3.zero, m_TypedPowerData.m_PauseBetweenPowers);
        }
        yield return new WaitForSeconds(m_TypedPowerData.m_AxesDissolveTime);
    }

    private void CastLavaDragon(Vector3 aPosition)
    {
        // The effect lasts m_DragonDuration, but the damage below is applied only once, at cast
        // time.
        PlayPowerFX(m_TypedPowerData.m_DragonPulseFx, aPosition, Vector3.zero, m_TypedPowerData.m_DragonDuration); //control center particules
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_DragonSfx, 1f, 0.0f); //control center sound

        //dealing Damage
        HitData hitData = new HitData(m_TypedPowerData.m_DragonFlatDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_DragonAPRatio,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,
            FxPoolName = "Power",
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };

        // The dragon hits every enemy within m_DragonRadius of the dissolved axe's position.
        List<CharacterController> ennemiesHit = CombatEnemyUtil.GetEnemiesInRange(aPosition, m_TypedPowerData.m_DragonRadius, null, CHARACTER_LAYER);

        foreach (var ennemy in ennemiesHit)
        {
            ennemy.ReceiveHit(hitData);
        }
    }

    private void CastBacklashLightning(Vector3 aStartPosition)
    {
        // The primary and chain HitData differ only in their attack power ratio: the first target
        // uses the primary ratio and every later hop uses the secondary one.
        HitData hitData = new HitData(m_TypedPowerData.m_LightningBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_LightningPrimaryTargetAPRatio,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,
            HitStrength = EHitStrength.WEAK,
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID,
            HitSoundName = m_TypedPowerData.m_LightningElectrocuteSFX
        };

        HitData hitDataChainStrike = new HitData(m_TypedPowerData.m_LightningBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_LightningSecondaryTargetsAPRatio,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,
            HitStrength = EHitStrength.WEAK,
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID,
            HitSoundName = m_TypedPowerData.m_LightningElectrocuteSFX
        };

        // Resetting the list here makes each cast start a fresh chain with no enemies excluded.
        m_LightningEnemiesAlreadyTouched = new List<CharacterController>();

        MonoSingleton<AudioManager>.Instance.PlaySound(m_TypedPowerData.m_LightningCastSFX, 1f, 0, 0);

        PlayPowerFX(m_TypedPowerData.m_LightningActivateFX, aStartPosition, Vector3.forward, 1f);

        // The chain runs over time, so this method returns at once and FullPowerCast waits
        // m_LightningDuration separately.
        StartCoroutine(ChainLightningAttack(aStartPosition, hitData, hitDataChainStrike));
    }

    private IEnumerator ChainLightningAttack(Vector3 origin, HitData aPrimaryHit, HitData aSecondaryHit)
    {
        // The first target is chosen at random around the caster, not around the axe, while its
        // beam is still drawn from the axe origin.
        CharacterController nextEnemy = CombatEnemyUtil.GetRandomCharacterInRange(mCaster.transform.position, m_TypedPowerData.m_LightningRange, CHARACTER_LAYER, null);
        if (nextEnemy != null)
        {
            // Really first Hit
            if(m_LightningEnemiesAlreadyTouched.Count == 0)
            {
                CreateTargetingLightning(origin, nextEnemy);
                CreateElectrode(nextEnemy, aPrimaryHit);
                yield return new WaitForSeconds(m_TypedPowerData.m_ElectrocutionWaitTime);
            }

            //chain strike
            if(CombatEnemyUtil.GetTargetableEnemyList().Count > 1) //need more than 1 enemy else just 1 hit
            {
                // Each hop adds one enemy to the touched list, so the loop ends at the hit cap or
                // when no untouched enemy remains. For example, with a cap of 3 there is one
                // primary strike followed by at most two chain hops.
                while (nextEnemy != null && m_LightningEnemiesAlreadyTouched.Count < m_TypedPowerData.m_LightningMaxNumberOfHits)
                {
                    // Picks the closest enemy to the previous target that is not yet in the
                    // touched list, so no enemy is struck twice in a chain.
                    nextEnemy = CombatEnemyUtil.GetClosestEnemyInChainStrike(m_LightningPreviousEnemyTargeting.transform.position, m_LightningEnemiesAlreadyTouched);
                    if(nextEnemy != null)
                    {
                        CreateTargetingLightning(m_LightningPreviousEnemyTargeting.transform.position, nextEnemy);
                        CreateElectrode(nextEnemy, aSecondaryHit);
                        yield return new WaitForSeconds(m_TypedPowerData.m_ElectrocutionWaitTime);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records the target both as touched and as the next chain origin, then draws a fading beam
    /// between the two points, each raised by one unit.
    /// </summary>
    private void CreateTargetingLightning(Vector3 aBasePosition, CharacterController aTarget)
    {
        m_LightningEnemiesAlreadyTouched.Add(aTarget);

        // Spawned at the origin, then handed to a TargetingLightning that places it between the
        // base and the target.
        PlayingFX targetingLightning = PlayPowerFX(m_TypedPowerData.m_LightningElectricGateFX, Vector3.zero, Vector3.zero, 0f, -1f);
        TargetingLightning targeting = new TargetingLightning(targetingLightning, aBasePosition + Vector3.up, aTarget.Position + Vector3.up, m_TypedPowerData.m_LightningFadeSpeed, true);
        m_TargetingsLightning.Add(targeting);

        //Static Electricity
        PlayPowerFX(m_TypedPowerData.m_LightningElectricGateFX, aBasePosition + Lightning_Height, Vector3.forward, 1f);

        m_LightningPreviousEnemyTargeting = aTarget;
    }    

    private void CreateElectrode(CharacterController aTarget, HitData aHitData)
    {
        //instantiate and parent the electrode
        GameObject FXObject = PlayPowerFX(m_TypedPowerData.m_LightningBoltFX, aTarget.transform.position, Caster_Height, m_TypedPowerData.m_LightningBoltFadeTime).gameObject;
        // Parenting makes the bolt follow the enemy while it fades; the hit is applied right after
        // it is spawned.
        FXObject.transform.SetParent(aTarget.transform);

        // Attack
        aTarget.ReceiveHit(aHitData);
    }

    private void CastStoneSpike(Vector3 aOrigin)
    {
        // Only the ground effect and the crack sound play now; damage comes later, from
        // DelayedDamageStoneSpike.
        PlayPowerFX(m_TypedPowerData.m_SpikeGroundFX, aOrigin, Vector3.zero, m_TypedPowerData.m_SpikeDuration, m_TypedPowerData.m_SpikeDuration - m_TypedPowerData.m_SpikeFadeOutDuration);

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_SpikeCracksSfx, aOrigin, 0f, 500.0f);

        StartCoroutine(DelayedDamageStoneSpike(aOrigin));
    }

    private IEnumerator DelayedDamageStoneSpike(Vector3 aOrigin)
    {
        // For example, with m_SpikeDelayBeforeDamage 0.5 and m_SpikeDuration 3, damage lands 0.5 s
        // after the cast and the spike shatters at 3 s.
        yield return new WaitForSeconds(m_TypedPowerData.m_SpikeDelayBeforeDamage);
        PlayingFX powerFx = PlayPowerFX(m_TypedPowerData.m_SpikeAttackFX, aOrigin, Vector3.zero, m_TypedPowerData.m_SpikeDuration); //damage in here
        MerlokStoneSpike spike = powerFx.GetComponentInChildren<MerlokStoneSpike>();

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_SpikeGroundHitSfx, aOrigin, 0f, 500.0f);
        // The spike is activated and enemies within m_SpikeRadius are hit once, at the moment of
        // activation.
        spike.Activate();

        HitData hitData = new HitData(m_TypedPowerData.m_SpikeFlatDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_SpikeAPRatio,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,
            FxPoolName = "Power",
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };

        List<CharacterController> ennemiesHit = CombatEnemyUtil.GetEnemiesInRange(aOrigin, m_TypedPowerData.m_SpikeRadius, null, CHARACTER_LAYER);

        foreach (var ennemy in ennemiesHit)
        {
            ennemy.ReceiveHit(hitData);
        }

        // Subtracting the delay already spent makes the shatter happen m_SpikeDuration after the
        // cast.
        yield return new WaitForSeconds(m_TypedPowerData.m_SpikeDuration - m_TypedPowerData.m_SpikeDelayBeforeDamage);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_SpikeShatterSfx, aOrigin, 0f, 500.0f);
        spike.Deactivate();
    }

    private void CastPrismOfClarity(Vector3 aOrigin)
    {
        PlayingFX PrismFXScript = PlayPowerFX(m_TypedPowerData.m_PrismFX, aOrigin, Vector3.zero, m_TypedPowerData.m_PrismDuration);
        // The beam is located by the child name "PrismRainbow" under the prism effect.
        GameObject Beam = PrismFXScript.transform.FindChild("PrismRainbow").gameObject;

        // Play sound of activation on caster because source of sound is under the ground and weird
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_PrismActivationSfx, mCaster.transform, 1f, 0f);
        Beam.SetActive(true);

        // The closest targetable enemy to the axe sets the beam's aim.
        CharacterController FirstTarget = CombatEnemyUtil.GetClosestEnemy(aOrigin, null, true /* aTargetOnly */);

        if (FirstTarget != null)
        {
            // The target point is moved to the beam's own height, so LookAt turns the beam only
            // horizontally.
            Vector3 targetPosition = new Vector3(FirstTarget.transform.position.x, Beam.transform.position.y, FirstTarget.transform.position.z);
            Beam.transform.LookAt(targetPosition);
        }
        else
        {
            // With no target, the beam aims 10 units ahead of the caster's facing, measured from
            // the axe origin.
            Beam.transform.LookAt(aOrigin + mCaster.transform.forward * 10f);
        }

        // The beam is active during this search; GetComponentsInChildren skips inactive objects by
        // default.
        MoveObjUntilCollision[] projectiles = PrismFXScript.GetComponentsInChildren<MoveObjUntilCollision>();
        foreach (MoveObjUntilCollision projectile in projectiles)
        {
            // Each projectile receives its colour, element, power ID and damage values; it then
            // moves and deals damage on its own.
            projectile.Init(mPowerData.PowerColor, mPowerData.m_PowerElement, m_TypedPowerData.GenericData.PowerID);
            projectile.SetDamage(m_TypedPowerData.m_PrismBaseDamage, m_TypedPowerData.m_PrismAPRatio);
        }

        // The beam is switched off within the same call, after aiming and projectile setup are
        // done.
        Beam.SetActive(false);
    }

    private void CastWhirlwind(Vector3 aOrigin)
    {
        StartCoroutine(ManageWhirlwind(aOrigin));
    }

    private IEnumerator ManageWhirlwind(Vector3 aOrigin)
    {
        // The whirlwind effect lasts m_WhirlwindDuration and begins to end
        // m_WaitingTimeFadeParticules before that.
        PlayingFX activationFx = PlayPowerFX(m_TypedPowerData.m_WhirlwindFX, aOrigin, Vector3.zero, m_TypedPowerData.m_WhirlwindDuration, m_TypedPowerData.m_WhirlwindDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);

        // Start the whirlwind looping sound
        m_WhirlwindSphere = activationFx.gameObject.GetComponentInChildren<WhirlwindSphere>();
        // Play2DSound may return null, so the sound is faded in only when it exists.
        m_WhirlwindLoopingSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_WhirlwindActivateSfx, 1f, 0.0f);
        // The completion callback clears the field, so StopWhirlwindSfx will not act on a sound
        // that has already finished.
        if (m_WhirlwindLoopingSfx != null)
        {
            m_WhirlwindLoopingSfx.FadeIn(m_TypedPowerData.m_WhirlwindSfxFadeTime);
            m_WhirlwindLoopingSfx.SetPlayingCompleteCallback((aAudioObject) =>
            {
                m_WhirlwindLoopingSfx = null;
            });
        }

        if (m_WhirlwindSphere != null)
        {
            // The collider starts at the small radius and grows to the large one after
            // m_WhirlwindTimeBeforeBigCollision.
            m_WhirlwindSphere.m_CurrentCollider.radius = m_TypedPowerData.m_WhirlwindSmallRadius;
            m_WhirlwindSphere.Init(m_TypedPowerData.m_WhirlwindData);
            yield return new WaitForSeconds(m_TypedPowerData.m_WhirlwindTimeBeforeBigCollision);
            m_WhirlwindSphere.m_CurrentCollider.radius = m_TypedPowerData.m_WhirlwindLargeRadius;
        }

        // When the sphere exists, the two waits add up to m_WhirlwindDuration; without a sphere,
        // only this shorter wait happens before the sound stops.
        yield return new WaitForSeconds(m_TypedPowerData.m_WhirlwindDuration - m_TypedPowerData.m_WhirlwindTimeBeforeBigCollision);
        StopWhirlwindSfx();
    }

    private void StopWhirlwindSfx()
    {
        // Finish the whirlwind looping sound
        if (m_WhirlwindLoopingSfx != null)
        {
            // Clearing the field after Stop lets this method run from both ManageWhirlwind and
            // ManagePowerDone without stopping the sound twice.
            m_WhirlwindLoopingSfx.Stop(m_TypedPowerData.m_WhirlwindSfxFadeTime);
            m_WhirlwindLoopingSfx = null;
        }
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        // When power is canceled, the whirlwind is not destroyed by the script
        // Release attraction and destroy the sphere
        if (m_WhirlwindSphere != null)
        {
            // Releases the attraction and stops the sphere's coroutines, then drops the reference
            // so a second call does nothing.
            m_WhirlwindSphere.ReleaseAttraction();
            m_WhirlwindSphere.StopAllCoroutines();
            m_WhirlwindSphere = null;
        }

        // Kill the whirlwind loop sound when power is forced stopped
        StopWhirlwindSfx();

        // Cleanup comes before the base handling.
        base.ManagePowerDone(aIsPowerCanceled);
    }

    protected override void DetermineFullPowerDuration()
    {
        // Adds the intro, five pauses, five axe delays, the duration of each available power and
        // the final fade. For example, with intro 2, pause 1, delay 0.5, only the dragon available
        // at 3, and fade 1, the total is 2 + 5 + 2.5 + 3 + 1 = 13.5.
        FullPowerDuration = 0f;
        FullPowerDuration += m_TypedPowerData.m_PowerIntroDuration;
        FullPowerDuration += m_TypedPowerData.m_PauseBetweenPowers * 5; // there is five pauses between powers
        FullPowerDuration += m_TypedPowerData.m_DelayBetweenAxes * 5; // there is five delays between axes
        if (m_AvailablePowers[0])
        {
            FullPowerDuration += m_TypedPowerData.m_DragonDuration;
        }
        if (m_AvailablePowers[1])
        {
            FullPowerDuration += m_TypedPowerData.m_LightningDuration;
        }
        if (m_AvailablePowers[2])
        {
            FullPowerDuration += m_TypedPowerData.m_SpikeDuration;
        }
        if (m_AvailablePowers[3])
        {
            FullPowerDuration += m_TypedPowerData.m_PrismDuration;
        }
        if (m_AvailablePowers[4])
        {
            FullPowerDuration += m_TypedPowerData.m_WhirlwindDuration;
        }
        FullPowerDuration += m_TypedPowerData.m_WaitingTimeFadeParticules;

        // Also written back to the data, so Duration reflects which powers are available.
        m_TypedPowerData.Duration = FullPowerDuration;
    }

    protected override void ActivatePassiveEffect()
    {
        // The bonus is computed from the current MinDamage and rounded up. For example, 25 with a
        // 0.1 bonus gives ceil(2.5) = 3, so MinDamage becomes 28.
        m_OldAttackPower = mCaster.MinDamage;
        mCaster.MinDamage += Mathf.CeilToInt(mCaster.MinDamage * m_TypedPowerData.m_DamageBonusPercent);
    }

    protected override void DeactivatePassiveEffect()
    {
        // Restores the value saved at activation, so it needs ActivatePassiveEffect to have run
        // first; any other change to MinDamage made in between is overwritten.
        mCaster.MinDamage = m_OldAttackPower;
    }
}
