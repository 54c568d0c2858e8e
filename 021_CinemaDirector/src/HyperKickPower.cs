/*
 * Runs the hyper kick power: Cast asks the caster to play the cast, and UnleashPower runs as the
 * callback. UnleashPower picks a glow effect for the knight type, starts the power sound, and
 * attaches an aura to the caster and a recoloured glow to the weapon bone. It also adds a damage
 * buff and subscribes OnAttack to the caster's enemy hits. While that subscription lasts, a hit
 * made once the cooldown has passed spawns a left or right projectile aimed at the struck object.
 * ManagePowerDone stops the sound and unsubscribes, and it removes the buff early only when the
 * power is cancelled.
 */
using UnityEngine;

using BelmeZa;

public class HyperKickPower : Power
{
    private PlayingFX m_GlowFXGO;
    private PlayingFX m_WeaponFXGO;
    private EFX m_WeaponFX;
    private PlayingFX m_ProjectileFXGO;
    private ParticleSystem[] m_ParticleSystems;

    private float m_CooldownTime;

    private const string POWER_SOUND = "Power_HyperKick";
    private const string HIT_SOUND = "HyperKick_Hit_SFX";
    private AudioObject m_LoopingSFX;

    private HyperKickProjectile m_HyperKickProjectile;
    private DamageDealtModifier m_AttackBuff;
    private HyperKickData mTypedPowerData
	{
		get;
		set;
	}

	public override void Cast()
	{
        // Must be set before UnleashPower runs, because every later step reads the typed data. The
        // as-cast gives null when SpecificData is of another type.
        mTypedPowerData = mPowerData.SpecificData as HyperKickData;
		// UnleashPower is handed over as a callback, not called here, so the power effects start
		// only when the caster invokes it.
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

        // Has to run before SetWeaponFX, which plays the m_WeaponFX chosen here.
        InitWeapon();

        m_LoopingSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(POWER_SOUND, 1);

        if (m_LoopingSFX != null)
        {
            // Clearing the reference when playback ends means ManagePowerDone only tries to stop a
            // sound that is still playing.
            m_LoopingSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject)
            {
                m_LoopingSFX = null;
            });
        }

        // The lifetime covers the power duration plus the particle fade window. For example, a
        // duration of 10 and a fade of 2 keep the aura alive for 12 seconds.
        float totalTime =  GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;

        m_GlowFXGO = PlayPowerFX(mTypedPowerData.m_AuraFX, mCaster.transform.position , Vector3.zero, totalTime, GetDuration(), false);
        // Parenting makes the aura follow the caster for its whole lifetime.
        m_GlowFXGO.transform.parent = mCaster.transform;
        SetWeaponFX();
        AddDmgBuff();
        // Removed again in ManagePowerDone. Without that removal, later hits would keep firing
        // projectiles.
        mCaster.OnHitEnemy += OnAttack;
    }

    private void Update()
    {
        // Counts the time since the last projectile. It only resets in OnAttack.
        m_CooldownTime += Time.deltaTime;
    }

    private void OnAttack(GameObject a_HitableObject, HitData aDamage)
    {
            // With a cooldown of 1.5, a hit 1.0 s after the previous projectile does nothing. A
            // hit at 1.6 s fires and resets the timer to zero.
            if ((m_CooldownTime >= mTypedPowerData.m_ProjectileCooldown) )
            {
                MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(HIT_SOUND, mCaster.transform, 1f, 0f);

                m_CooldownTime = 0f;
                // Unity reports eulerAngles.y in the range 0 to 360. A yaw of 90 therefore picks
                // the left projectile and a yaw of 270 picks the right one.
                if (mCaster.transform.eulerAngles.y >= 0 &&
                    mCaster.transform.eulerAngles.y < 180)
                {
                    m_ProjectileFXGO = PlayPowerFX(mTypedPowerData.m_ProjectileLeftFX, mCaster.transform.position, Vector3.zero, GetDuration());
                }
                else
                {
                    m_ProjectileFXGO = PlayPowerFX(mTypedPowerData.m_ProjectileRightFX, mCaster.transform.position, Vector3.zero, GetDuration());
                }               

                // The projectile prefab must carry a HyperKickProjectile, which is then aimed at
                // the object that was just hit.
                m_HyperKickProjectile = m_ProjectileFXGO.GetComponent<HyperKickProjectile>();
                m_HyperKickProjectile.Init(mCaster, mTypedPowerData, a_HitableObject);
            }
    }

    private void AddDmgBuff()
	{
		// The buff is only configured when AddStatusEffect returns one. Otherwise the power runs
		// without a damage bonus.
		m_AttackBuff = mCaster.AddStatusEffect<DamageDealtModifier>(mPowerData.PowerColor, true);
		if(m_AttackBuff != null)
		{
			DamageDealtModifierEffectData debuffData = new DamageDealtModifierEffectData();
			debuffData.m_Caster = mCaster;
			debuffData.m_Duration = GetDuration() ;
			// With zero flat damage, only the multiplier (the data modifier scaled by GetEffect)
			// changes the damage dealt.
			debuffData.m_FlatDamage = 0;
            debuffData.DamageMultiplier = GetEffect(mTypedPowerData.m_AttackDmgModifier);
			debuffData.m_PowerColor = mPowerData.PowerColor;
			debuffData.m_PowerElement = mPowerData.m_PowerElement;
			m_AttackBuff.Init(debuffData);
		}
	}

    private void SetWeaponFX()
    {
        Vector3 weaponPos = mCaster.GetWeaponBone().position;
        float totalTime = GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules;

        // Same lifetime split as the aura: the plain duration plus the fade time.
        m_WeaponFXGO = PlayPowerFX(m_WeaponFX, weaponPos, Vector3.zero, totalTime, GetDuration(), false);
        // After parenting, zeroing the local position and rotation snaps the glow exactly onto the
        // weapon bone, whatever pose it was spawned with.
        m_WeaponFXGO.transform.parent = mCaster.GetWeaponBone().transform;
        m_WeaponFXGO.transform.localPosition = Vector3.zero;
        m_WeaponFXGO.transform.localEulerAngles = Vector3.zero;
        // The trail component is only enabled for knights other than Aaron. SetWeaponFXColor
        // applies the same exclusion before touching it.
        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            m_WeaponFXGO.GetComponent<MeleeWeaponTrail>().enabled = true;
        }
        SetWeaponFXColor();
    }

    private void InitWeapon()
    {
        // Maps each knight type to its glow effect. Any other type reaches default and leaves
        // m_WeaponFX as it was.
        switch (mCaster.GetKnightType())
        {
            case EKnightType.Clay:
                m_WeaponFX = EFX.CLAY_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Macy:
                m_WeaponFX = EFX.MACY_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Aaron:
                m_WeaponFX = EFX.AARON_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Lance:
                m_WeaponFX = EFX.LANCE_YELLOW_WEAPON_GLOW;
                break;
            case EKnightType.Axl:
                m_WeaponFX = EFX.AXL_YELLOW_WEAPON_GLOW;
                break;
            default:
                break;
        }
    }

    private void SetWeaponFXColor()
    {
        // Collects every particle system under the weapon glow so that all of them get the data
        // colour.
        m_ParticleSystems = m_WeaponFXGO.GetComponentsInChildren<ParticleSystem>();
        if (mCaster.GetKnightType() != EKnightType.Aaron)
        {
            MeleeWeaponTrail trails = m_WeaponFXGO.GetComponent<MeleeWeaponTrail>();
            // The colour array is read, every entry is overwritten, and the array is assigned back
            // to the trail.
            Color[] colors = trails._colors;
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = mTypedPowerData.m_WeaponFXColor;
            }
            trails._colors = colors;
        }

        for (int i = 0; i < m_ParticleSystems.Length; i++)
        {
            // MainModule is a struct, but Unity writes assignments made through it back to the
            // particle system itself.
            ParticleSystem.MainModule mainModule = m_ParticleSystems[i].main;
            mainModule.startColor = mTypedPowerData.m_WeaponFXColor;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_LoopingSFX != null)
        {
            m_LoopingSFX.Stop();
            m_LoopingSFX = null;
        }

        if (mCaster != null)
        {
            mCaster.OnHitEnemy -= OnAttack;

            // On a normal finish the buff is left to expire on the duration set in AddDmgBuff.
            // Only a cancel ends it at once.
            if (a_IsPowerCanceled && m_AttackBuff != null)
            {
                m_AttackBuff.EndEffect();
                m_AttackBuff = null;
            }
        }
    }
}
