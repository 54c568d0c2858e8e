/*
 * Runs one timed sequence of area effects centred on the current combat zone. A sword always
 * appears and later damages every enemy within a radius. After it come optional stages, each
 * chosen by an index of m_AvailablePowers: 0 weapon boost, 1 sparrow tornado, 2 snake den, 3 egg
 * rain, 4 shark strike. Cast has to set m_CenterPosition and m_TypedPowerData before Init reads
 * them. UnleashPower starts FullPowerCast, which runs the stages in order with waits, and
 * ManagePowerDone undoes the caster changes and pools any snake projectiles still alive.
 * DetermineFullPowerDuration has to add up exactly the waits that FullPowerCast makes.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Merlok Power "The Sword of Merlok"
/// </summary>
public class TheSwordOfMerlokPower : MerlokPower
{
    private TheSwordOfMerlokData m_TypedPowerData;
    private Coroutine m_SpinningSparrowCoroutine;
    private Coroutine m_SnakeDenCoroutine;

    /// <summary>
    /// Total length of the sequence, set in Init and used as the lifetime of the aura and sword FX.
    /// </summary>
    protected float m_FullPowerDuration;
    /// <summary>
    /// Read once per cast, so every area effect stays at this point even if the combat zone moves
    /// later.
    /// </summary>
    private Vector3 m_CenterPosition;

    // Sword of merlok
    private PlayingFX m_SwordFX;

    // Max power values
    private AudioObject m_MaxPowerLoopSFX;
    private RData m_WeaponFX;
    private PlayingFX m_WeaponFXGO;
    private ParticleSystem[] m_WeaponParticleSystems;
    private PlayingFX m_AuraFX;
    private int m_OldDamageRange;

    // Sparrow tornado
    private PlayingFX m_SparrowTornadoFX;
    /// <summary>
    /// Shared with MerlokSparrowTornado through its Init; StartToSpawnSpinningSparrows adds each
    /// new sparrow to it.
    /// </summary>
    private List<AbstractSparrow> m_Sparrows;
    private AudioObject m_LoopingSparrowSFX;

    // Snake Den
    private List<SnakeOutcomeProjectile> m_SnakeProjectileList;
    private HitData m_SnakeHitData;
    /// <summary>
    /// Countdown that SpawnSnakes decrements once per thrown snake.
    /// </summary>
    private int m_NbSnakesToSpawn;

    // Chicken 
    private int m_NbEggsToSpawn;

    // Shark attack
    private PlayingFX m_SharkFx;

    public TheSwordOfMerlokPower() : base()
    {

    }

    public override void Cast()
    {
        m_CenterPosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
        // SpecificData must be a TheSwordOfMerlokData; with the `as` cast any other type gives
        // null here, and Init then fails when it reads it.
        m_TypedPowerData = mPowerData.SpecificData as TheSwordOfMerlokData;
        base.Cast();
    }

    protected override void Init()
    {
        // This has to run before DetermineFullPowerDuration, because the duration only adds the
        // stages whose flags are set here.
        DetermineAvailablePowers(m_TypedPowerData);
        DetermineFullPowerDuration();
        // The same egg attack data object goes to every egg in EggDrop, so it gets its caster and
        // generic data once, before any egg exists.
        m_TypedPowerData.m_EggAttackData.Caster = mCaster;
        m_TypedPowerData.m_EggAttackData.PowerData = m_TypedPowerData.GenericData;
        m_OldDamageRange = mCaster.DamageRange;
        InitWeapon();
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // New lists on each unleash, since ManagePowerDone sets the snake list to null.
        m_Sparrows = new List<AbstractSparrow>();
        m_SnakeProjectileList = new List<SnakeOutcomeProjectile>();
        StartCoroutine(FullPowerCast());
    }

    /// <summary>
    /// Example with intro 2, pause 1, sword delay 0.5, fade 1 and only the snake stage (3 s)
    /// enabled: the waits are 1 + 0.5 + 1 + 3 + 1 + 1 + 1 = 8.5, which matches
    /// DetermineFullPowerDuration.
    /// </summary>
    private IEnumerator FullPowerCast()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_CastSFX, m_CenterPosition);

        // The aura is parented to the caster so it follows them, and it lives for the whole
        // sequence.
        m_AuraFX = PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, m_FullPowerDuration, m_FullPowerDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        m_AuraFX.transform.SetParent(mCaster.transform);
        m_AuraSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AuraSfx, mCaster.transform, 1, m_FullPowerDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        PlayPowerFX(m_TypedPowerData.m_MerlokFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_PowerIntroDuration, m_TypedPowerData.m_PowerIntroDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        // Only half the intro is waited, so the second half of the intro overlaps the sword
        // appearing.
        yield return new WaitForSeconds(m_TypedPowerData.m_PowerIntroDuration / 2f);

        // The sword runs whatever the flags say; the egg stage and FadeOutSword both depend on
        // m_SwordFX being set here.
        CastSwordOfMerlok();

        // The weapon boost adds no wait; its changes last until ManagePowerDone restores the
        // caster.
        if (m_AvailablePowers[0])
        {
            CastMaxPower();
        }

        // Without the tornado, the wait equals m_SwordDamageDelay, so PerformDelayedSwordDamage
        // lands as this wait ends.
        if (m_AvailablePowers[1])
        {
            CastSparrowTornado();
            yield return new WaitForSeconds(m_TypedPowerData.m_TornadoDuration);
            StopSparrowTornado();
        }
        else
        {
            yield return new WaitForSeconds(m_TypedPowerData.m_SwordDamageDelay);
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);


        if (m_AvailablePowers[2])
        {
            CastSnakeDen();

            yield return new WaitForSeconds(m_TypedPowerData.m_SnakeDenDuration);

            StopSnakeDen();
        }

        // This pause runs even when the snake stage is skipped; DetermineFullPowerDuration always
        // counts three pauses.
        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);

        if (m_AvailablePowers[3])
        {
            CastChickenPower();
            yield return new WaitForSeconds(m_TypedPowerData.m_ChickenPowerDuration);
        }

        // The sword only fades after the egg stage, because EggDrop places eggs around the sword's
        // transform.
        FadeOutSword();

        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);

        if (m_AvailablePowers[4])
        {
            CastSharkAttack();

            // Both values are waited because PerformDelayedSharkAttack first waits the delay and
            // then shows the shark for its duration.
            yield return new WaitForSeconds(m_TypedPowerData.m_SharkDuration + m_TypedPowerData.m_SharkAttackDamageDelay);
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_WaitingTimeFadeParticules);
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (mCaster != null)
        {
            // Restores the caster's melee state changed by CastMaxPower; m_OldDamageRange is
            // captured in Init, so it holds this cast's value even without max power.
            mCaster.m_PowerElement = null;
            mCaster.MeleeHitData = null;
            mCaster.DamageRange = m_OldDamageRange;
        }

        if (m_SnakeProjectileList != null)
        {
            // The count is taken once and each projectile is unsubscribed first, so
            // OnCollisionEnterSnake, which removes entries from this list, no longer runs for it
            // while the loop indexes the list.
            for (int i = m_SnakeProjectileList.Count, j = 0; j < i; j++)
            {
				m_SnakeProjectileList[j].OnCollisionEnterSnake -=OnCollisionEnterSnake;
                m_SnakeProjectileList[j].DeleteTargetHelper();
                m_SnakeProjectileList[j].FadeAndAddToPool(m_TypedPowerData.m_SnakeProjectileFadeOut);
            }
            m_SnakeProjectileList.Clear();
            // Setting it to null makes a second call skip this block.
            m_SnakeProjectileList = null;
        }

        // The completion callback set in CastMaxPower clears this field, so only a loop that is
        // still playing gets faded.
        if (m_MaxPowerLoopSFX)
        {
            m_MaxPowerLoopSFX.FadeOut(m_TypedPowerData.m_WaitingTimeFadeParticules);
        }
        base.ManagePowerDone(a_IsPowerCanceled);
    }

    protected override void ActivatePassiveEffect()
    {
        // The caster ignores crowd control while the passive effect is active.
        mCaster.IsImmuneToCrowdControl = true;
    }

    protected override void DeactivatePassiveEffect()
    {
        mCaster.IsImmuneToCrowdControl = false;
    }

    private void CastSwordOfMerlok()
    {
        // Kept in a field because the plant sound, FadeOutSword and EggDrop all use this FX's
        // transform later.
        m_SwordFX = PlayPowerFX(m_TypedPowerData.m_SwordFX, m_CenterPosition, Vector3.zero, m_FullPowerDuration, m_FullPowerDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_SwordAppearSfx, m_SwordFX.transform);
        StartCoroutine(PerformDelayedSwordDamage());
    }

    /// <summary>
    /// The damage lands once, after the delay. One HitData is built and reused for every enemy
    /// within m_SwordRadius of the centre.
    /// </summary>
    private IEnumerator PerformDelayedSwordDamage()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_SwordDamageDelay);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_SwordPlantSfx, m_SwordFX.transform);
        HitData hitData = new HitData(m_TypedPowerData.m_FlatSwordDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_SwordAPRatio,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,
            HitFX = m_TypedPowerData.m_ImpactFX,
            HitFXColors = m_TypedPowerData.m_ImpactFXColor,
            FxPoolName = "Power",
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };

        List<CharacterController> ennemiesHit = CombatEnemyUtil.GetEnemiesInRange(m_CenterPosition, m_TypedPowerData.m_SwordRadius);

        foreach (CharacterController enemy in ennemiesHit)
        {
            enemy.ReceiveHit(hitData);
        }
    }

    private void FadeOutSword()
    {
        // The Animator's Dissolve trigger and stopping the child particle systems end the visuals;
        // the FX object itself lives until its own duration ends.
        m_SwordFX.GetComponentInChildren<Animator>().SetTrigger("Dissolve");
        ParticleSystem[] childsPs = m_SwordFX.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in childsPs)
        {
            ps.Stop();
        }
    }

    private void InitWeapon()
    {
        // For a knight type with no case here, m_WeaponFX keeps its earlier value, which is null
        // on the first cast.
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                m_WeaponFX = m_TypedPowerData.m_ClayWeaponFX;
                break;
            case EKnightType.Macy:
                m_WeaponFX = m_TypedPowerData.m_MacyWeaponFX;
                break;
            case EKnightType.Aaron:
                m_WeaponFX = m_TypedPowerData.m_AaronWeaponFX;
                break;
            case EKnightType.Lance:
                m_WeaponFX = m_TypedPowerData.m_LanceWeaponFX;
                break;
            case EKnightType.Axl:
                m_WeaponFX = m_TypedPowerData.m_AxlWeaponFX;
                break;
        }
    }

    private void CastMaxPower()
    {
        // A looped 2D aura sound; StopAfterFadeOut plus the callback let ManagePowerDone fade it
        // out, after which the field becomes null.
        m_MaxPowerLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_MaxPowerAuraSfx, 1, 0);
        if (m_MaxPowerLoopSFX != null)
        {
            m_MaxPowerLoopSFX.StopAfterFadeOut = true;
            m_MaxPowerLoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                m_MaxPowerLoopSFX = null;
            });
        }

        // Takes the damage range again; it matches the value from Init unless the range changed in
        // between.
        m_OldDamageRange = mCaster.DamageRange;
		// Colours on the challenge immunity list skip the damage boost, but SetWeaponFX still
		// runs.
		if(!MonoSingleton<ChallengeManager>.Instance.IsColorInImmunityList(mPowerData.PowerColor))
		{
			
	        mCaster.m_PowerElement = mPowerData.m_PowerElement;
	        // Example: DamageRange 10, MinDamage 5 and GetEffect giving 0.5 make rangeWith 16,
	        // amountToAdd (int)(16 × 1.5) = 24, and the new DamageRange 29.
	        int rangeWith = mCaster.DamageRange + mCaster.MinDamage + 1;
	        int amountToAdd = (int)(rangeWith * (GetEffect(m_TypedPowerData.m_MaxDamageRatio) + 1));
	        mCaster.DamageRange = amountToAdd + mCaster.MinDamage;
	        mCaster.MeleeHitData = null;
		}

        SetWeaponFX();
    }

    private void SetWeaponFX()
    {
        Vector3 socketPosition = mCaster.GetWeaponBone().position;
        // The weapon FX lasts the power's duration plus the fade time so its particles can fade
        // out.
        float totalDuration = GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules;
        m_WeaponFXGO = PlayPowerFX(m_WeaponFX, socketPosition, Vector3.zero, totalDuration, GetDuration(), m_TypedPowerData.m_WantDissolveSpawnIn);
        m_WeaponFXGO.SetParent(mCaster.GetWeaponBone().transform);
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;
        // Aaron's weapon FX never has its trail enabled, and SetWeaponFXColor leaves its trail
        // colours alone too.
        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
        }
        SetWeaponFXColor();
    }

    private void SetWeaponFXColor()
    {
        m_WeaponParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();
        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            MeleeWeaponTrail trail = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
            // Every trail colour is overwritten with the one weapon colour, and the array is then
            // assigned back to the trail.
            Color[] arrayColor = trail._colors;
            for (int i = 0; i < arrayColor.Length; ++i)
            {
                arrayColor[i] = m_TypedPowerData.m_WeaponFXColor;
            }
            trail._colors = arrayColor;
        }
        for (int i = 0; i < m_WeaponParticleSystems.Length; ++i)
        {
            // MainModule is a struct, but setting its properties writes straight to the particle
            // system.
            ParticleSystem.MainModule partSystem = m_WeaponParticleSystems[i].main;
            partSystem.startColor = m_TypedPowerData.m_WeaponFXColor;
        }
    }

    private void CastSparrowTornado()
    {
        // The tornado FX outlives the tornado stage by the fade time.
        m_SparrowTornadoFX = PlayPowerFX(m_TypedPowerData.m_TornadoMainFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_TornadoDuration + m_TypedPowerData.m_WaitingTimeFadeParticules, m_TypedPowerData.m_TornadoDuration);
        FXStartColor fxStartColor = m_SparrowTornadoFX.GetComponent<FXStartColor>();
        if (fxStartColor != null)
        {
            fxStartColor.SetColor(m_TypedPowerData.m_TornadoFXColor);
        }
        // The tornado takes the caster's forward direction and shares m_Sparrows with the spawner
        // coroutine.
        m_SparrowTornadoFX.GetComponent<MerlokSparrowTornado>().Init(mCaster.transform.forward, mCaster, m_TypedPowerData, m_Sparrows);
        m_SpinningSparrowCoroutine = StartCoroutine(StartToSpawnSpinningSparrows());
        m_LoopingSparrowSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_SparrowLoopingSFX, m_SparrowTornadoFX.transform, 1, 0);
        if (m_LoopingSparrowSFX != null)
        {
            m_LoopingSparrowSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                m_LoopingSparrowSFX = null;
            });
        }
    }

    private void StopSparrowTornado()
    {
        // Stopping the coroutine ends spawning; sparrows already spawned stay in m_Sparrows, which
        // the tornado component holds.
        m_SparrowTornadoFX.GetComponent<MerlokSparrowTornado>().PowerDone(false);
        StopCoroutine(m_SpinningSparrowCoroutine);
        m_SpinningSparrowCoroutine = null;
    }

    /// <summary>
    /// Loops forever; only StopSparrowTornado ends it. Example: tornado at the origin facing +z,
    /// spawn height 2 and radius 3 give a sparrow at (0, 2, -3).
    /// </summary>
    private IEnumerator StartToSpawnSpinningSparrows()
    {
        while (true)
        {
            Vector3 spawnPos = new Vector3(m_SparrowTornadoFX.transform.position.x, m_SparrowTornadoFX.transform.position.y + m_TypedPowerData.m_SparrowSpawnHeight, m_SparrowTornadoFX.transform.position.z);
            PlayingFX sparrowFX = PlayPowerFX(m_TypedPowerData.m_TornadoSparrowFX, spawnPos - (m_SparrowTornadoFX.transform.forward * m_TypedPowerData.m_TornadoRadius), Vector3.forward);
            SparrowToSpin sparrow = sparrowFX.gameObject.AddComponent<SparrowToSpin>();
            sparrow.Init(m_SparrowTornadoFX.transform, m_TypedPowerData.m_TornadoRadius, m_TypedPowerData.m_SparrowSpinSpeed, m_TypedPowerData.m_SparrowFlyToHeight, m_TypedPowerData.m_TornadoMaxRadiansDelta, m_TypedPowerData.m_TornadoMaxMagnitudeDelta, m_TypedPowerData.m_SparrowSpinVelocityInY, m_TypedPowerData.m_SparrowAccelateRatio);
            m_Sparrows.Add(sparrow);
            yield return new WaitForSeconds(m_TypedPowerData.m_SpawnSparrowFrequence);
        }
    }

    private void CastSnakeDen()
    {
        // The division is truncated: a 3 s den with 0.7 s spacing gives (int)4.28 = 4 snakes.
        m_NbSnakesToSpawn = (int)(m_TypedPowerData.m_SnakeDenDuration / m_TypedPowerData.m_SnakesWaitTime);
        m_SnakeHitData = new HitData(m_TypedPowerData.m_SnakeBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_SnakeAPRatio,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,
            HitSoundName = m_TypedPowerData.m_SnakeHitSfx,
            DamageColor = m_TypedPowerData.m_SnakeAttackColor,
            HitFX = m_TypedPowerData.m_ImpactFX,
            HitFXColors = m_TypedPowerData.m_ImpactFXColor,
            FxPoolName = "Power",
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };

        // StopSnakeDen stops this coroutine when the den duration is over.
        m_SnakeDenCoroutine = StartCoroutine(SpawnSnakes());
    }

    private void StopSnakeDen()
    {
        StopCoroutine(m_SnakeDenCoroutine);
        m_SnakeDenCoroutine = null;
    }

    private IEnumerator SpawnSnakes()
    {
        // Each snake is thrown before its wait, so the first one comes at once; four snakes come
        // at 0, 0.7, 1.4 and 2.1 s.
        while (m_NbSnakesToSpawn > 0)
        {
            m_NbSnakesToSpawn--;
            ThrowSnake();
            yield return new WaitForSeconds(m_TypedPowerData.m_SnakesWaitTime);
        }
    }

    private void ThrowSnake()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_SnakeProjectileSfx, 1, 0);
        // The spawn FX and the projectile are separate FX, and both last as long as the den.
        PlayingFX fxSnakeSpawn = PlayPowerFX(m_TypedPowerData.m_SnakeSpawnFx, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_SnakeDenDuration);
        
        PlayingFX fxProjectile = PlayPowerFX(m_TypedPowerData.m_SnakeProjectileFx, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_SnakeDenDuration);
        SnakeOutcomeProjectile projectile = fxProjectile.gameObject.GetComponent<SnakeOutcomeProjectile>();
        m_SnakeProjectileList.Add(projectile);
		
		
        projectile.Init(m_TypedPowerData.m_SnakeProjectileSpeed, m_TypedPowerData.m_SnakeProjectileRadius, m_TypedPowerData.m_SnakeProjectileMaxAngleOscillation,
            m_TypedPowerData.m_SnakeProjectileAngleOscillationIncrementation, fxProjectile);

        // Aims at a random enemy when one exists, otherwise at a random spot next to the centre.
        CharacterController randomEnemy = CombatEnemyUtil.GetRandomEnemy();
        if (randomEnemy != null)
        {
		fxProjectile.transform.LookAt(randomEnemy.Position);
        }
        else
        {
            Vector3 lookAtPosition = m_CenterPosition;
            // The two angles are drawn independently, so the aim offset falls inside a unit square
            // around the centre, not on a circle; angle 0 with angleY 90 aims at centre + (1, 0,
            // 1).
            float angle = Random.value * 360;
            float angleY = Random.value * 360;

            lookAtPosition.x += Mathf.Cos(angle * Mathf.Deg2Rad);
            lookAtPosition.z += Mathf.Sin(angleY * Mathf.Deg2Rad);

            fxProjectile.transform.LookAt(lookAtPosition);
        }

        // The handler is attached only after aiming, and Move then launches the projectile.
        projectile.OnCollisionEnterSnake += OnCollisionEnterSnake;
        projectile.Move();
    }

    private void OnCollisionEnterSnake(SnakeOutcomeProjectile aProjectile, CharacterController aEnemy)
    {
        // Unsubscribing first means each projectile hits at most once; with a null enemy the
        // projectile is still faded and pooled.
        aProjectile.OnCollisionEnterSnake -= OnCollisionEnterSnake;
        if (aEnemy != null)
        {
            aEnemy.ReceiveHit(m_SnakeHitData);
        }
        aProjectile.FadeAndAddToPool(m_TypedPowerData.m_SnakeProjectileFadeOut);
        // Removed here so ManagePowerDone won't fade and pool it a second time.
        m_SnakeProjectileList.Remove(aProjectile);
    }

    private void CastChickenPower()
    {
        // Truncated like the snake count, so the number of eggs is the stage duration divided by
        // the interval, rounded down.
        m_NbEggsToSpawn = (int)(m_TypedPowerData.m_ChickenPowerDuration / m_TypedPowerData.m_EggIntervalSummon);

        StartCoroutine(SpawnEggs());
    }

    private IEnumerator SpawnEggs()
    {
        while (m_NbEggsToSpawn > 0)
        {
            m_NbEggsToSpawn--;
            MonoSingleton<GameAudioManager>.Instance.Play3DSound("EggDrop", m_CenterPosition);
            EggDrop();
            yield return new WaitForSeconds(m_TypedPowerData.m_EggIntervalSummon);
        }
    }

    private void EggDrop()
    {
        // The egg's height is replaced with the default m_EggHeight of a fresh
        // ChickenPowerEggData.
        Vector3 eggPosition = CombatEnemyUtil.GetRandomPositionAround(m_SwordFX.transform, m_TypedPowerData.m_EggRainRadius, 0f, 0.7f);

        ChickenPowerEggData eggData = new ChickenPowerEggData();
        eggData.m_Explosion = m_TypedPowerData.m_FXExplosion;
        eggData.m_ExplosionRadius = m_TypedPowerData.m_EggExplosionRadius;
		eggPosition.y = eggData.m_EggHeight;

        // Each egg FX lasts the power's duration plus the fade time, whatever moment it is
        // dropped.
        ChickenPowerEgg egg = PlayPowerFX(m_TypedPowerData.m_FXEgg, eggPosition, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration()).GetComponent<ChickenPowerEgg>();
        egg.Init(eggData, m_TypedPowerData.m_EggAttackData, m_TypedPowerData.GenericData.PowerID);
    }

    private void CastSharkAttack()
    {
        StartCoroutine(PerformDelayedSharkAttack());
    }

    private IEnumerator PerformDelayedSharkAttack()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_SharkAttackDamageDelay);

        // The shark FX and its damage happen in the same frame, once the delay is over.
        m_SharkFx = PlayPowerFX(m_TypedPowerData.m_SharkFx, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_SharkDuration);

        DealSharkDamage();
    }

    private void DealSharkDamage()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedPowerData.m_SharkAppearSfx, m_CenterPosition);

        HitData hitData = new HitData(m_TypedPowerData.m_SharkBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_SharkAPRatio,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,
            HitSoundName = m_TypedPowerData.m_SharkHitSfx,
            HitFX = m_TypedPowerData.m_ImpactFX,
            HitFXColors = m_TypedPowerData.m_ImpactFXColor,
            FxPoolName = "Power",
            MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };

        // Every enemy within m_SharkRange of the centre gets the same hit once.
        List<CharacterController> enemiesHit = CombatEnemyUtil.GetEnemiesInRange(m_CenterPosition, m_TypedPowerData.m_SharkRange);

        foreach (CharacterController enemy in enemiesHit)
        {
            enemy.ReceiveHit(hitData);
        }
    }

    /// <summary>
    /// Mirrors the waits in FullPowerCast stage by stage; stage 0 adds nothing because it makes no
    /// wait. The total is also written into the data's Duration.
    /// </summary>
    protected override void DetermineFullPowerDuration()
    {
        m_FullPowerDuration = 0;
        m_FullPowerDuration += m_TypedPowerData.m_PowerIntroDuration/2f;
        m_FullPowerDuration += m_TypedPowerData.m_PauseBetweenPowers * 3;
        m_FullPowerDuration += m_TypedPowerData.m_WaitingTimeFadeParticules;
        if (m_AvailablePowers[1])
        {
            m_FullPowerDuration += m_TypedPowerData.m_TornadoDuration;
        }
        else
        {
            m_FullPowerDuration += m_TypedPowerData.m_SwordDamageDelay;
        }
        if (m_AvailablePowers[2])
        {
            m_FullPowerDuration += m_TypedPowerData.m_SnakeDenDuration;
        }
        if (m_AvailablePowers[3])
        {
            m_FullPowerDuration += m_TypedPowerData.m_ChickenPowerDuration;
        }
        if (m_AvailablePowers[4])
        {
            m_FullPowerDuration += m_TypedPowerData.m_SharkAttackDamageDelay;
            m_FullPowerDuration += m_TypedPowerData.m_SharkDuration;
        }
        m_TypedPowerData.Duration = m_FullPowerDuration; 
    }
}
