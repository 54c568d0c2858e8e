/*
 * Places a dog house at a random spot near the caster, and while the power lasts, the dog barks at
 * enemies who come near. UnleashPower builds the hit data and fear parameters once, starts the dog
 * house effect and an idle sound loop, then starts ActivateGuard. That coroutine checks for nearby
 * enemies on a fixed delay. Each bark restarts PlayBarkSFX, plays the bark effect and animation,
 * and fears and damages every enemy inside the bark radius. ManagePowerDone stops both coroutines
 * and the loop sound: abruptly on cancel, otherwise over one second.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class GuardDogPower : Power
{
    /// <summary>
    /// Crowd-control key shared by ApplyBarkEffect and RemoveBarkEffect, so a release removes only
    /// the fear applied under this key.
    /// </summary>
    private const string CROWD_CONTROL_FEAR_ID = "GuardDogFeared";

    private GuardDogData m_TypedPowerData;

    private Vector3 m_SpawnPoint;
    private FleeParams m_FleeParams;
    private HitData m_HitData;
    /// <summary>
    /// Hashed once, so each bark sets the animator trigger by integer instead of by string.
    /// </summary>
    private static int BARK_TRIGGER = Animator.StringToHash("Bark");

    private Animator m_DogHouseAnimator;
    private AudioObject m_LoopSFX;

    public override void Cast()
    {
        // Stored before casting because UnleashPower, run later as the caster's callback, reads
        // this typed data.
        m_TypedPowerData = mPowerData.SpecificData as GuardDogData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_SpawnPoint = GetRandomPositionAroundCenter(1.0f, 0f, null, 0.2f);

        m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_AttackPower;

        // The dog house lasts for the power duration plus the particle fade time. Its first child
        // holds the animator that each bark triggers.
        FXReference dogHouseFX = PlayPowerFX( m_TypedPowerData.m_DogHouseFX, m_SpawnPoint, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false).GetComponent<FXReference>();
        m_DogHouseAnimator = dogHouseFX.GetSpecificChild(0).GetComponent<Animator>();

        m_LoopSFX = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_IdleLoop_SFX, 1.0f, 0.0f);

        // Built once and reused for every bark. The fear source is the dog house object, so
        // fleeing enemies run from it up to the flee distance.
        m_FleeParams = new FleeParams();
        m_FleeParams.m_Duration = m_TypedPowerData.m_FearDuration;
        m_FleeParams.m_Icon = EFX.FEAR_ICON;
        m_FleeParams.m_PoolName = "Power";
        m_FleeParams.m_CasterGO = dogHouseFX.gameObject;
        m_FleeParams.m_FleeRange = m_TypedPowerData.m_FearFleeDistance;
        StartCoroutine("ActivateGuard");
    }

    void ApplyBarkEffect(CharacterController aCharacter)
    {
        aCharacter.GetCrowdControlled(new CrowdControlledInfo(CROWD_CONTROL_FEAR_ID, typeof(FleeBehaviour), ECrowdControlPriority.FEARED, m_TypedPowerData.GenericData.PowerColor, new object[] { m_FleeParams }));
    }

    void RemoveBarkEffect(CharacterController aCharacter)
    {
        aCharacter.ReleaseCrowdControl(CROWD_CONTROL_FEAR_ID);
    }

    IEnumerator ActivateGuard()
    {
        // Starting at zero makes the first enemy check run on the first frame.
        float nextGuardTime = 0f;
        while (true)
        {
            if (nextGuardTime < Time.time)
            {
                if (CombatEnemyUtil.CheckForEnemyInRange(m_SpawnPoint, m_TypedPowerData.m_GuardCheckRadius))
                {
                    // Stopping before starting restarts the volume ramp from the beginning when
                    // barks come close together.
                    StopCoroutine("PlayBarkSFX");
                    StartCoroutine("PlayBarkSFX");

                    PlayPowerFX(m_TypedPowerData.m_DogBarkFX, m_SpawnPoint, Vector3.zero, m_TypedPowerData.m_DogBarkDuration + m_TypedPowerData.m_DogBarkFadeoutDuration, m_TypedPowerData.m_DogBarkDuration, false);
                    m_DogHouseAnimator.SetTrigger(BARK_TRIGGER);

                    FunctionUtil.uForEach<CharacterController>(CombatEnemyUtil.FindEnemiesInRange(m_SpawnPoint, m_TypedPowerData.m_DogBarkEffectRadius),
                    (CharacterController aCharacter) =>
                    {
                        ApplyBarkEffect(aCharacter);
                        aCharacter.ReceiveHit(m_HitData);
                    });
                }
                // The next check is scheduled whether or not an enemy was found. With a delay of
                // 0.5 and a check at time 10, the next check runs on the first frame after 10.5.
                nextGuardTime = Time.time + m_TypedPowerData.m_DelayBetweenGuardCheck;
            }

            yield return null;
        }
    }

    IEnumerator PlayBarkSFX()
    {
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_GuardDog_SFX, 1.0f, 0.0f);
        // After the one-shot bark sound, the loop's volume is ramped up to full, held for 0.6 of
        // the bark duration, then ramped back down, clamped to 0..1 each frame.
        if (m_LoopSFX != null)
        {

            float elapsedTime = 0f;
            float ratio = 0f;
            while (ratio < 1f)
            {
                elapsedTime += Time.deltaTime;
                ratio = elapsedTime / m_TypedPowerData.m_BarkSFXDuration * 0.2f;
                m_LoopSFX.volume = Mathf.Clamp01(ratio);
                yield return null;
            }
            yield return new WaitForSeconds(m_TypedPowerData.m_BarkSFXDuration * 0.6f);

            elapsedTime = 0f;
            ratio = 0f;
            while (ratio < 1f)
            {
                elapsedTime += Time.deltaTime;
                ratio = elapsedTime / m_TypedPowerData.m_BarkSFXDuration * 0.2f;
                m_LoopSFX.volume = Mathf.Clamp01(1f -ratio);
                yield return null;
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopping the coroutines first keeps PlayBarkSFX from writing the volume of a loop that
        // is being stopped.
        StopAllCoroutines();
		if (m_LoopSFX != null)
		{
			if(a_IsPowerCanceled)
			{
				m_LoopSFX.Stop();
			}
			else
			{
				m_LoopSFX.Stop(1f);
			}
            // Cleared so a later call does not stop the loop a second time.
            m_LoopSFX = null;
		}
    }
}
