/*
 * Turns the caster into a haunted armor that frightens whoever hits it. While the power is active,
 * each hit from a targetable enemy not already fleeing under this power's key sends a ghost effect
 * flying from the caster to that enemy. On arrival, the enemy is feared and given damage over
 * time. UnleashPower subscribes to the caster's hits and builds the fear and damage data used by
 * every ghost, plus a storm effect parented to the caster and a looping sound. ManagePowerDone
 * stops ghosts still flying, unsubscribes, ends fear and damage over time on all living enemies,
 * and fades out the loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class HauntedArmorData : PowerData
{
    public RData m_GhostFX;
	public RData m_StormFx;

    public float m_FearDuration;
    public float m_GhostFlyDuration;
    public float m_Dot;
	public int m_FlatBaseDamage;
	public int m_HitFrequency;

    public List<FXColor> m_FXColors;

    public string m_HauntedAppearSFX;
	public string m_HauntedLoopSFX;
	public string m_HauntedGhostSFX;
}

public class HauntedArmorPower: Power
{
    /// <summary>
    /// Crowd-control key checked in OnReceiveHit, so an enemy already fleeing under this key does
    /// not get another ghost.
    /// </summary>
    private const String FLEE_ID = "Flee";
    private const float FADE_OUT = 2.0f;
    /// <summary>
    /// A ghost counts as arrived once it is closer than this to the enemy's icon anchor.
    /// </summary>
    private const float MIN_DISTANCE = 1.5f;
    /// <summary>
    /// Degrees added to the wobble angle each frame.
    /// </summary>
    private const float FLY_ANGLE_Z = 5f;

    private HauntedArmorData m_TypedPowerData;

	private PlayingFX m_StormFX;
	private FleeParams m_FleeParams;
	private HitData m_FearDotHitData;
	private AudioObject m_LoopSFX;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as HauntedArmorData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        mCaster.OnReceiveHit += OnReceiveHit;

		m_FleeParams = new FleeParams ();
		m_FleeParams.m_CasterGO = mCaster.gameObject;
		m_FleeParams.m_Icon = EFX.FEAR_ICON;
		m_FleeParams.m_PoolName = "Power";
		m_FleeParams.m_Duration = m_TypedPowerData.m_FearDuration;
		m_FleeParams.m_FleeRange = float.MaxValue;
        m_FleeParams.m_TrailColors = m_TypedPowerData.m_FXColors;

		m_FearDotHitData =  new HitData(m_TypedPowerData.m_FlatBaseDamage,mCaster,mPowerData.m_PowerElement);
		m_FearDotHitData.PowerColor = mPowerData.PowerColor;
        m_FearDotHitData.AttackPowerPercent = m_TypedPowerData.m_Dot;
        
        m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_HauntedLoopSFX, 1.0f, 0.0f);
        if (m_LoopSFX != null)
        {
            // Clears the field if the loop ends on its own, so ManagePowerDone skips the fade.
            m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) => { m_LoopSFX = null; });
        }


        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_HauntedAppearSFX, 1.0f, 0.0f);

		m_StormFX = PlayPowerFX( m_TypedPowerData.m_StormFx, mCaster.Position, Vector3.zero, GetDuration()+m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration());
		// Parented so the storm follows the caster.
		m_StormFX.transform.SetParent (mCaster.transform);

    }

    private void OnReceiveHit(HitData aHitData)
    {
        CharacterController enemy = aHitData.Hitter;
        // The hitter may be null; untargetable hitters are skipped as well.
        if (enemy != null && enemy.IsTargetable() && !enemy.IsCrowdControlled(FLEE_ID))
        {
			MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_HauntedGhostSFX, aHitData.Hitter.transform, 1.0f, 0.0f);
            PlayingFX fxEnemy = PlayPowerFX(m_TypedPowerData.m_GhostFX, mCaster.Position, Vector3.zero, m_TypedPowerData.m_GhostFlyDuration, -1);
            StartCoroutine(GhostMoveToEnemy(fxEnemy, enemy));
        }
    }

    private IEnumerator GhostMoveToEnemy(PlayingFX aGhost, CharacterController aEnemy)
    {
        float angleZ = 0;
        float currentTime = 0.0f;
        Vector3 newPos = Vector3.zero;
        // The start stays fixed at the caster's position when the ghost leaves, while the end
        // point follows the enemy's icon anchor every frame.
        Vector3 startingPos = mCaster.Position;

        while (!ReachToEnemy(aGhost, aEnemy.IconLooper.IconAnchor.transform))
        {
            currentTime += Time.deltaTime;
            angleZ += FLY_ANGLE_Z;

            // The interpolation fraction is elapsed time over fly duration. With a one-second
            // flight, the fraction is 0.5 after half a second and reaches 1 at the end.
            newPos = Vector3.Slerp(startingPos, aEnemy.IconLooper.IconAnchor.transform.position, currentTime / m_TypedPowerData.m_GhostFlyDuration);
            // Adds a sine wobble on z of up to one unit. At 5 degrees per frame, the angle reaches
            // 90 after 18 frames (the full offset), and one full cycle takes 72 frames.
            newPos.z += Mathf.Sin(Mathf.Deg2Rad * angleZ);
            aGhost.transform.position = newPos;
            yield return null;
        }
        // The ghost returns to the pool before its effects are applied to the enemy.
        aGhost.AddToPool();

        ApplyFearEffect(aEnemy);
        ApplyOverTimeEffect(aEnemy);
    }

    private bool ReachToEnemy(PlayingFX aGhostFX, Transform aEnemy)
    {
        return Vector3.Distance(aGhostFX.transform.position, aEnemy.position) < MIN_DISTANCE;
    }

    private void ApplyFearEffect(CharacterController aEnemy)
    {
        // Trails attach to the enemy being feared. The same params object is updated for each
        // arriving ghost.
        m_FleeParams.m_TrailParent = aEnemy.transform;
        aEnemy.GetCrowdControlled(new CrowdControlledInfo(FLEE_ID, typeof(FleeBehaviour), ECrowdControlPriority.FEARED, mPowerData.PowerColor, new object[] { m_FleeParams }));
    }

    private void ApplyOverTimeEffect(CharacterController aEnemy)
    {
		// A null result means no damage over time is started for this enemy.
		DamageOverTimeEffect effect = aEnemy.AddStatusEffect<DamageOverTimeEffect>(mPowerData.PowerColor, false);
        if (effect != null)
        {
            DamageOverTimeData damageOverTimeData = new DamageOverTimeData();
            damageOverTimeData.HitFrequency = m_TypedPowerData.m_HitFrequency;
            damageOverTimeData.m_HitData = m_FearDotHitData;
            // Damage over time lasts exactly as long as the fear.
            damageOverTimeData.m_Duration = m_TypedPowerData.m_FearDuration;
            damageOverTimeData.m_PowerColor = mPowerData.PowerColor;
            damageOverTimeData.m_Caster = mCaster;
            damageOverTimeData.m_PowerElement = mPowerData.m_PowerElement;
            effect.Init(damageOverTimeData);
        }
    }

    private void EndAllFearAndDamageOverTimeEffect()
    {
        // Covers every living enemy, not only those this power affected.
        List<CharacterController> enemys = CombatEnemyUtil.GetEnemyAliveListExcept(null);
        for (int i = 0; i < enemys.Count; i++)
        {
            DamageOverTimeEffect effect = enemys[i].GetComponent<DamageOverTimeEffect>();
            if (effect != null)
            {
                effect.EndEffect();
            }
            FleeBehaviour fleeBehaviour = enemys[i].GetComponent<FleeBehaviour>();
            if (fleeBehaviour != null)
            {
                fleeBehaviour.OnInterrupted();
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stops any ghost still in flight, so none applies fear after the power ends.
        StopAllCoroutines();
        if (mCaster != null)
        {
            mCaster.OnReceiveHit -= OnReceiveHit;
        }
        EndAllFearAndDamageOverTimeEffect();

        if (m_LoopSFX != null)
        {
            m_LoopSFX.FadeOut(FADE_OUT);
        }
    }
}
