/*
 * Runs a timed sequence centered on the current combat zone. After an intro, a swinging mace
 * damages enemies it touches, while up to five optional sub-powers fire between swings; then the
 * mace drops for area damage. FullPowerCast is the one coroutine that orders everything; each
 * sub-power builds its HitData and hands delayed work to its own coroutine. The swing's collision
 * handler is added on each swing and removed before the next, which keeps a single subscription.
 * The duration total sizes the activation effect and aura sound.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class TheMaceOfMerlokPower : MerlokPower
{
    private TheMaceOfMerlokData m_TypedPowerData;

    protected float m_FullPowerDuration;
    private Vector3 m_CenterPosition;
    private PlayingFX m_MaceSwingFX;
    private PlayingFX m_PowderKegPlayingFX;
    private Animator m_AnimatorSwingMace;
    private GazeOfTheGorgonHitzone m_GazeHitzone;
    private bool m_SwingOrientation = false;
	private CollisionSampler m_Sampler;
	
	private int m_OriginalMaxHP;

    public override void Cast()
    {
        // Set before base.Cast, because Init, the duration total and the passive effect all read
        // the typed data.
        m_TypedPowerData = mPowerData.SpecificData as TheMaceOfMerlokData;
        base.Cast();
    }

    protected override void Init()
    {
        // Every effect and every area check below is centered on this position, taken once per
        // cast.
        m_CenterPosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
        // m_AvailablePowers is read by index: 0 keg, 1 griffin, 2 gaze, 3 gauntlet, 4 mouse trap.
        DetermineAvailablePowers(m_TypedPowerData);
        DetermineFullPowerDuration();
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        StartCoroutine(FullPowerCast());
    }

    private IEnumerator FullPowerCast()
    {
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_CastSFX);
		
        // Lasts the whole power and is parented to the caster so it follows them; the later
        // argument is the full duration less m_WaitingTimeFadeParticules.
        PlayingFX activationFX = PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, m_FullPowerDuration, m_FullPowerDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        activationFX.transform.SetParent(mCaster.transform);

        m_AuraSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_AuraSfx, mCaster.transform, 1f, m_FullPowerDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
		
        PlayPowerFX(m_TypedPowerData.m_MerlokFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_PowerIntroDuration, m_TypedPowerData.m_PowerIntroDuration - m_TypedPowerData.m_WaitingTimeFadeParticules);
        PlayPowerFX(m_TypedPowerData.m_MaceFX, m_CenterPosition, Vector3.zero, m_FullPowerDuration);
        yield return new WaitForSeconds(m_TypedPowerData.m_PowerIntroDuration);

        // Kept in a field because CastMaceSwing pulls its Animator and CollisionSampler from this
        // effect.
        m_MaceSwingFX = PlayPowerFX(m_TypedPowerData.m_SwingMaceAnim, m_CenterPosition, Vector3.zero, m_FullPowerDuration);
		
        //Mace Swing
        CastMaceSwing();

        //Powder keg
        if (m_AvailablePowers[0])
        {
            CastPowderKeg();
            // The next swing waits until the keg's time is over. A disabled sub-power skips both
            // its cast and its wait, which shortens the sequence.
            yield return new WaitForSeconds(m_TypedPowerData.m_PowderKegDuration);
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);
		
		// Removing the handler before CastMaceSwing adds it again keeps one subscription, so each
		// collision deals one hit.
		m_Sampler.OnCollisionStart -= OnHitBySwing; 
		
        CastMaceSwing();

        //Mechanical Griffin
        if (m_AvailablePowers[1])
        {
            CastMechanicalGriffin();
            yield return new WaitForSeconds(m_TypedPowerData.m_MechanicalGriffinDuration);
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);
		
		m_Sampler.OnCollisionStart -= OnHitBySwing; 
		
        CastMaceSwing();

        //Gaze of the Gorgon
        if (m_AvailablePowers[2])
        {
            CastGaze();
            yield return new WaitForSeconds(m_TypedPowerData.m_GazeDuration);
            // Detaches the beam handler, so enemies touching the beam after this point are no
            // longer petrified.
            CleanGaze();
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);
		
		m_Sampler.OnCollisionStart -= OnHitBySwing; 
		
        CastMaceSwing();

        //Gauntlet of Truth
        if (m_AvailablePowers[3])
        {
            yield return new WaitForSeconds(m_TypedPowerData.m_DelayBeforeGauntletAppear);
            CastGauntlet();
            yield return new WaitForSeconds(m_TypedPowerData.m_GauntletDuration);
        }

        yield return new WaitForSeconds(m_TypedPowerData.m_PauseBetweenPowers);
		
		// No swing follows this last removal, so from here the swinging mace deals no damage.
		m_Sampler.OnCollisionStart -= OnHitBySwing; 
		
        // Triggers the end of the swing animation. The drop damage then follows after
        // m_MaceEndDelayImpact.
        END();
		
        yield return new WaitForSeconds(m_TypedPowerData.m_MaceEndDelayImpact);

        //Powerful Drop Mace
        CastMaceDrop();

        //Mouse Trap
        if (m_AvailablePowers[4])
        {
            CastMouseTrap();
            yield return new WaitForSeconds(m_TypedPowerData.m_MouseTrapDuration);
        }

        // Ends the power explicitly once the last sub-power's wait is over.
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    protected override void DetermineFullPowerDuration()
    {
        m_FullPowerDuration = 0;
        m_FullPowerDuration += m_TypedPowerData.m_PowerIntroDuration;

		// Sums the intro, five pauses and each enabled sub-power's time. For example, intro 2,
		// pause 1 and only the keg on at 3 give 2 + 5 + 3 + 3.15 = 13.15 seconds.
		m_FullPowerDuration += m_TypedPowerData.m_PauseBetweenPowers * 5.0f;

		if(m_AvailablePowers[0])
		{
			m_FullPowerDuration += m_TypedPowerData.m_PowderKegDuration;
		}
		
		if(m_AvailablePowers[1])
		{
    		m_FullPowerDuration += m_TypedPowerData.m_MechanicalGriffinDuration;
		}
		
		if(m_AvailablePowers[2])
		{
			m_FullPowerDuration += m_TypedPowerData.m_GazeDuration;
		}
		if(m_AvailablePowers[3])
		{
		    m_FullPowerDuration += m_TypedPowerData.m_DelayBeforeGauntletAppear;
			m_FullPowerDuration += m_TypedPowerData.m_GauntletDuration;
		}
		if(m_AvailablePowers[4])
		{
			m_FullPowerDuration += m_TypedPowerData.m_MouseTrapDuration;
		}
		else {
			// With no mouse trap, a fixed 3.15 seconds is added instead of its duration.
			m_FullPowerDuration += 3.15f;	
		}
        // Written back to the data, so other readers of Duration see the value computed for this
        // cast.
        m_TypedPowerData.Duration = m_FullPowerDuration;
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        base.ManagePowerDone(a_IsPowerCanceled);
    }

    protected override void ActivatePassiveEffect()
    {
		// Saved so DeactivatePassiveEffect can put back the exact value from before the boost.
		m_OriginalMaxHP = mCaster.Stats.MaxHP;
		
		// The cast truncates: 150 × 0.5 gives 75, and 151 × 0.5 = 75.5 also gives 75.
		int increase = (int)(mCaster.Stats.MaxHP * m_TypedPowerData.m_MaxHPIncreasePercent);
		
        mCaster.Stats.MaxHP += increase;
        mCaster.HP += increase;
    }

    protected override void DeactivatePassiveEffect()
    {
        // Only max HP is reset; current HP is not changed here.
        mCaster.Stats.MaxHP = m_OriginalMaxHP;
    }

    private void CastMaceSwing()
    {
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_MaceSwingSFX);
		
		// The animator is looked up once from the swing effect, and its current ToLeft value seeds
		// the orientation.
		if(m_AnimatorSwingMace == null)
		{
			m_AnimatorSwingMace = m_MaceSwingFX.GetComponentInChildren<Animator>();
			m_SwingOrientation = m_AnimatorSwingMace.GetBool("ToLeft");
		}
		
		// Flipped on every call, so consecutive swings alternate direction.
		m_SwingOrientation = !m_SwingOrientation;

		m_AnimatorSwingMace.SetBool("ToLeft", m_SwingOrientation);
		
		// Re-read on each swing; the handler is added to whatever sampler the swing effect holds
		// now.
		m_Sampler = m_MaceSwingFX.GetComponentInChildren<CollisionSampler>();
		m_Sampler.OnCollisionStart += OnHitBySwing;        
	}

    private void OnHitBySwing(GameObject aSwingedObject)
    {
        // A fresh HitData is built for each collision, using the mace damage, ratio and impact
        // effects.
        HitData hit = new HitData((m_TypedPowerData.m_MaceFlatDamage), mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
			AttackPowerPercent = m_TypedPowerData.m_MacerAPRatio,
			PowerColor = m_TypedPowerData.GenericData.PowerColor,
			HitFX = m_TypedPowerData.m_ImpactFX,
			FxPoolName = "Power",
			HitFXColors = m_TypedPowerData.m_ImpactFXColor,
			MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };

		// Compares the layer index directly. Non-enemy objects and objects without a
		// CharacterController are ignored.
		if (aSwingedObject.layer == LayerConstants.ENEMY)
		{
			CharacterController charToDamage = aSwingedObject.GetComponent<CharacterController>();

			if (charToDamage)
			{
				charToDamage.ReceiveHit(hit);
			}
		}
    }

    private void END()
    {
		m_AnimatorSwingMace.SetTrigger("END");

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_MaceAppearSFX);
    }

    private void CastMaceDrop()
    {
		// Init FX
        PlayPowerFX(m_TypedPowerData.m_MaceEndFX, m_CenterPosition + m_TypedPowerData.m_MaceDropOffsetFX, Vector3.zero, m_TypedPowerData.m_MaceEndDuration);
		
		// Sfx
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_MaceFallSFX);
		
		// Init Damage
        HitData hit = new HitData(m_TypedPowerData.m_MaceEndFlatDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_MaceEndAPRatio,
            PowerColor = m_TypedPowerData.GenericData.PowerColor,
			HitFX = m_TypedPowerData.m_ImpactFX,
			FxPoolName = "Power",
			HitFXColors = m_TypedPowerData.m_ImpactFXColor,
			MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
		};

		// Find enemies
		List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(m_CenterPosition, m_TypedPowerData.m_MaceEndAttackRadius, null, (int)LayerMaskConstants.ENEMY);

		// Deal damage to all of them
		foreach (CharacterController enemy in enemies)
		{
			// Every enemy within m_MaceEndAttackRadius of the center takes the same drop hit.
			enemy.ReceiveHit(hit);
		}
    }

    private void CastPowderKeg()
    {
        HitData hit = new HitData(m_TypedPowerData.m_PowderKegBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_PowderKegAPRatio,
            PowerColor = mPowerData.PowerColor,
			MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
        };
		
        // Kept so the explosion happens wherever the keg effect is when the delay ends.
        m_PowderKegPlayingFX = PlayPowerFX(m_TypedPowerData.m_PowderKegFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_PowderKegDuration);

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_PowderKegSfX);

        StartCoroutine(KegExplode(hit));
    }

    private IEnumerator KegExplode(HitData aHitData)
    {
        // The keg effect is still running when the explosion goes off only if this delay is
        // shorter than m_PowderKegDuration.
        yield return new WaitForSeconds(m_TypedPowerData.m_PowderKegDelayExplosion);
        
		PlayingFX explosionFX = PlayPowerFX(m_TypedPowerData.m_PowderKegExplosionFX, m_PowderKegPlayingFX.transform.position, Vector3.zero, m_TypedPowerData.m_PowderKegExplosionDuration);
		
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_PowderKegExplosionSfX);
		
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(
            m_PowderKegPlayingFX.transform.position,
            m_TypedPowerData.m_PowderKegExplosionRadius,
            null,
            (int)LayerMaskConstants.ENEMY);

        for (int i = 0; i < enemies.Count; ++i)
        {
            // Untargetable enemies in range are skipped.
            if (enemies[i].IsTargetable())
            {
                enemies[i].ReceiveHit(aHitData);
            }
        }
    }

    private void CastMechanicalGriffin()
    {
        HitData hit = new HitData(m_TypedPowerData.m_MechanicalGriffinBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_MechanicalGriffinAPRatio,
            PowerColor = mPowerData.PowerColor,
			MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
		};

        // The stun duration goes through GetEffect before the stun data is stored.
        StunnedEffectData status = new StunnedEffectData()
        {
            m_Duration = GetEffect(m_TypedPowerData.m_MechanicalGriffinStunDuration),
            m_StatusClass = typeof(StunnedEffect),
            m_PowerColor = m_TypedPowerData.GenericData.PowerColor,
			m_PowerElement = m_TypedPowerData.GenericData.m_PowerElement
		};

        StartCoroutine(StartMechanicalGriffin(hit, status));
    }

    private IEnumerator StartMechanicalGriffin(HitData aHit, StunnedEffectData aStatusEffect)
    {
        // Runs alongside FullPowerCast, which waits the same m_MechanicalGriffinDuration before
        // the next swing.
        float remainingDuration = m_TypedPowerData.m_MechanicalGriffinDuration;
        float featherCooldown = m_TypedPowerData.m_MechanicalGriffinDelayBetweenFeathers;

        while (remainingDuration > 0)
        {
            // The cooldown resets to the full delay instead of carrying the overshoot. With
            // duration 5 and delay 1, feathers land at about 1, 2, 3 and 4 seconds.
            featherCooldown -= Time.deltaTime;
            remainingDuration -= Time.deltaTime;

            if (featherCooldown < 0)
            {
                featherCooldown = m_TypedPowerData.m_MechanicalGriffinDelayBetweenFeathers;
                SpawnFeather(aHit, aStatusEffect);
            }

            // Yielding a plain value makes Unity resume the loop on the next frame.
            yield return false;
        }
    }

    private void SpawnFeather(HitData aHit, StunnedEffectData aStatusEffect)
    {
        CharacterController targetChar = CombatEnemyUtil.GetRandomCharacterInRange(
            m_CenterPosition, m_TypedPowerData.m_MechanicalGriffinRadius, 
            (int)LayerMaskConstants.ENEMY, null);

        // Aims at a random enemy within the griffin radius. With none, it picks a random point in
        // that radius, so a feather still falls.
        Vector3 position = (targetChar != null) ? (targetChar.transform.position) 
		: CombatEnemyUtil.GetRandomPositionAroundPosition(m_CenterPosition, m_TypedPowerData.m_MechanicalGriffinRadius);

        // Sfx
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_MechanicalGriffinAppearSfx);
        
		// FX
		PlayPowerFX(m_TypedPowerData.m_MechanicalGriffinFeatherFX, position + Vector3.up * m_TypedPowerData.m_MechanicalGriffinSpawnHeight, Vector3.zero
		, m_TypedPowerData.m_MechanicalGriffinDuration);

        // Damage lands at the ground position after the delay. The effect spawned
        // m_MechanicalGriffinSpawnHeight above it is visual only.
        StartCoroutine(DelayedFeatherDamage(position, aHit, aStatusEffect));
		
		// Sfx
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_MechanicalGriffinFallingSfx);
    }

    private IEnumerator DelayedFeatherDamage(Vector3 aPosition, HitData aHit, StunnedEffectData aStatusEffect)
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_MechanicalGriffinDelayExplosion);
        
		// Sfx
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_MechanicalGriffinHitSfx);

        // Find enemies
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(
            aPosition,
            m_TypedPowerData.m_MechanicalGriffinExplosionRadius,
            null,
            (int)LayerMaskConstants.ENEMY);

        // Deal damage to all of them
        for (int i = 0; i < enemies.Count; ++i)
        {
            enemies[i].ReceiveHit(aHit);

            // Only enemies still alive after the hit get the stun, and only when AddStatusEffect
            // returns an effect.
            if (!enemies[i].IsDead())
            {
                StunnedEffect stunEffect = enemies[i].AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);
                if (stunEffect != null)
                {
                    stunEffect.Init(aStatusEffect);
                }
            }
        }
    }

    private void CastGaze()
    {
		//Init FX
        PlayPowerFX(m_TypedPowerData.m_GazeAuraFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_GazeDuration + m_TypedPowerData.m_DelayToFadeGaze, m_TypedPowerData.m_GazeDuration);
        // The beam comes after m_GazeDelayBeam, while the aura is already showing.
        StartCoroutine(GazeBeam());
    }

    private IEnumerator GazeBeam()
    {
		yield return new WaitForSeconds(m_TypedPowerData.m_GazeDelayBeam);
		
		// Find target
		CharacterController target = CombatEnemyUtil.GetRandomEnemy();
        // The beam effect lives for its beam time plus the fade delay.
        PlayingFX GorgonBeam = PlayPowerFX(m_TypedPowerData.m_GazeBeamFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_GazeBeamDuration + m_TypedPowerData.m_DelayToFadeGaze
			, m_TypedPowerData.m_GazeBeamDuration);
        // Points at a random enemy, or at the caster when no enemy is found.
        if (target != null)
        {
			GorgonBeam.transform.LookAt(target.transform);
        }
        else
        {
			GorgonBeam.transform.LookAt(mCaster.transform);
		}

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_GazeBeamSfx);
		
        m_GazeHitzone = GorgonBeam.GetComponentInChildren<GazeOfTheGorgonHitzone>();
        // The handler is attached before Init and the initial collision query, so enemies already
        // inside the beam are caught too.
        m_GazeHitzone.m_CollisionSampler.OnCollisionStart += OnGazeBeamCollisionStart;
        m_GazeHitzone.Init();
        m_GazeHitzone.m_CollisionSampler.GetCollisions((int)LayerMaskConstants.ENEMY);
    }

    private void OnGazeBeamCollisionStart(GameObject a_Enemy)
    {
        if (a_Enemy.layer == LayerConstants.ENEMY)
        {
            CharacterController character = a_Enemy.GetComponent<CharacterController>();
            // The status is added before its data is built. Init runs only when AddStatusEffect
            // returns a status.
            PetrifiedEffect status = character.AddStatusEffect<PetrifiedEffect>(mPowerData.PowerColor);

            PetrifiedEffectData petrifyEffect = new PetrifiedEffectData()
            {
                m_Duration = GetEffect(m_TypedPowerData.m_GazePetrifiedDuration),
                m_StatusClass = typeof(PetrifiedEffectData),
                m_PowerColor = m_TypedPowerData.GenericData.PowerColor,
                m_PowerElement = m_TypedPowerData.GenericData.m_PowerElement,
                m_PowerMaterial = m_TypedPowerData.m_GazePetrifiedMaterial,
                m_InSfxLinkage = m_TypedPowerData.m_PetrifiedInSfxLinkage,
                m_OutSfxLinkage = m_TypedPowerData.m_PetrifiedOutSfxLinkage
            };
            
            if (status != null)
            {
                status.Init(petrifyEffect);
            }
        }
    }

	private void CleanGaze()
	{
		// Needs m_GazeHitzone, which GazeBeam sets once its delay has passed.
		m_GazeHitzone.m_CollisionSampler.OnCollisionStart -= OnGazeBeamCollisionStart;
	}

    private void CastGauntlet()
    {
		//Init FX vfx
        PlayPowerFX(m_TypedPowerData.m_GauntletFX, m_CenterPosition, Vector3.zero, m_TypedPowerData.m_GauntletDuration);
		//Init SFX
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_GauntletSfx);
		
        HitData hit = new HitData(m_TypedPowerData.m_GauntletBaseDamage, mCaster, m_TypedPowerData.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_TypedPowerData.m_GauntletAPRatio,
            PowerColor = mPowerData.PowerColor,
			FxPoolName = "Power",
			MerlokPowerWeakness = m_TypedPowerData.GenericData.PowerID
		};

		// Find enemies
		List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(m_CenterPosition, m_TypedPowerData.m_GauntletRadius, null, (int)LayerMaskConstants.ENEMY);

		// Deal damage to all of them
		foreach (CharacterController enemy in enemies)
		{
			// Every enemy within m_GauntletRadius of the center takes one hit at the moment of the
			// cast.
			enemy.ReceiveHit(hit);
		}
    }

    private void CastMouseTrap()
    {
		// The traps work on their own after spawning; FullPowerCast only waits
		// m_MouseTrapDuration.
		for (int i = 0; i < m_TypedPowerData.m_TrapNumber; ++i)
		{
			PlayingFX status = PlayPowerFX(m_TypedPowerData.m_MouseTrapFX, m_CenterPosition, Vector3.zero, 0.0f);

			// Rotates the trap around the center by its share of the circle. With 3 traps, i = 2
			// turns it 240 degrees.
			status.transform.RotateAround(m_CenterPosition, mCaster.transform.up, (360f / m_TypedPowerData.m_TrapNumber) * i);
			// Pushed outward along the rotated forward, then raised by m_FallHeight, so the traps
			// fall onto a ring around the center.
			status.transform.Translate(status.transform.forward * m_TypedPowerData.m_TrapSpawnDistance, Space.World);
			status.transform.Translate(status.transform.up * m_TypedPowerData.m_FallHeight, Space.World);
			// Init runs after positioning; it resets physics so the trap falls from its raised
			// spot.
			status.GetComponentInChildren<TheMaceOfMerlokMouseTrap>().Init(m_TypedPowerData, mCaster, i);
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_TrapSfx, status.transform);
        }
    }
}
