/*
 * Places a fungus at the nearest enemy, or ahead of the caster, and confuses enemies inside its
 * zone. UnleashPower plays the appear sound, the fungus, mushroom and impact FX, colors the
 * impact, sets up the fungus script, collider radius and effect zone, and starts two coroutines.
 * One plays delayed sounds; the other adds the confuse after m_WaitBeforeConfuse. ManagePowerDone
 * stops those coroutines and turns off the zone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class FunkyFungusPower : Power
{
	#region Const

	private const string MUSIC_SFX = "Music_SFX";
	private const string SHROOM_SFX = "MushroomAppear_SFX";
	private const string APPEAR_SFX = "CrackAppear_SFX";
	private const string CC_ID = "FungusConfuse";
    #endregion

    #region Attributes

    private FunkyFungusData m_TypedPowerData;

    private PlayingFX m_FungusFX;
    private PlayingFX m_ImpactFX;
    private SphereCollider m_Collider;
    private EffectZone m_EffectZone;
    #endregion

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as FunkyFungusData;
        mCaster.CastPower(mPowerData.PowerID,
                                  UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        Vector3 pos = GetSpawnPosition();

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(APPEAR_SFX ,pos, GetDuration());			
		
		float duration = GetDuration();
        // Each FX lives for the duration plus the particle fade wait, with the plain duration as
        // the last argument.
        m_FungusFX = PlayPowerFX(m_TypedPowerData.m_FungusFX, pos, Vector3.zero, duration + m_TypedPowerData.m_WaitingTimeFadeParticules , duration);
        PlayPowerFX(m_TypedPowerData.m_FungusMushroomFX, pos, Vector3.zero, duration + m_TypedPowerData.m_WaitingTimeFadeParticules, duration);
        m_ImpactFX = PlayPowerFX(m_TypedPowerData.m_ImpactFX, pos, Vector3.zero, duration + m_TypedPowerData.m_WaitingTimeFadeParticules, duration);
        m_ImpactFX.GetComponent<FXStartColor>().SetColor(m_TypedPowerData.m_ImpactColor);

        // Starts the FX-side timers, which disable and later re-enable the sampler, collider and
        // zone.
        m_FungusFX.GetComponent<FunkyFungusFX>().Init(m_TypedPowerData);
        m_Collider = m_FungusFX.GetComponent<SphereCollider>();
        m_Collider.radius = m_TypedPowerData.m_Radius;
        m_EffectZone = m_FungusFX.GetComponent<EffectZone>();
        // Turned back on right after Init disabled it.
        m_EffectZone.enabled = true;
        StartCoroutine(WaitAndApplyConfuse());
        StartCoroutine(PlaySounds());
    }

    /// <summary>
    /// Targets the closest enemy's position. With no enemy, it takes a point m_SpawnDistance ahead
    /// of the caster, for example (0,0,5) when facing +z from the origin with distance 5. Either
    /// point is then clamped into the arena using m_Collider.
    /// </summary>
    private Vector3 GetSpawnPosition()
    {
        Vector3 pos = Vector3.zero;

        CharacterController closestCharacter = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null, true);

        if (closestCharacter != null)
        {
            pos = closestCharacter.transform.position;
        }
        else
        {
            pos = mCaster.transform.forward * m_TypedPowerData.m_SpawnDistance + mCaster.transform.position;
        }

        pos = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_Collider, pos);

        return pos;
    }
	
	/// <summary>
	/// Both sounds call GetSpawnPosition again, so they play at the nearest enemy at that moment.
	/// With 1.0 and 0.5, the shroom sound plays at 1 s and the music at 1.5 s.
	/// </summary>
	private IEnumerator PlaySounds()
	{
		yield return new WaitForSeconds(m_TypedPowerData.m_ShroomSoundOffset);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(SHROOM_SFX, GetSpawnPosition());
		
		yield return new WaitForSeconds(m_TypedPowerData.m_MusicSOundOffset);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(MUSIC_SFX, GetSpawnPosition());
	}

    /// <summary>
    /// Waits the same delay FunkyFungusFX uses before enabling the zone, then gives the zone the
    /// confuse to apply.
    /// </summary>
    private IEnumerator WaitAndApplyConfuse()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_WaitBeforeConfuse);
        m_EffectZone.AddCrowdControledBehaviour(CreateCCInfo());
    }

    /// <summary>
    /// The confuse uses the feared priority. Its argument array carries the confuse duration
    /// (through GetEffect) and the confused icon.
    /// </summary>
    private CrowdControlledInfo CreateCCInfo()
    {
        CrowdControlledInfo zoneInfo = null;
        zoneInfo = new CrowdControlledInfo(CC_ID, typeof(ConfusedBehaviour), ECrowdControlPriority.FEARED, mPowerData.PowerColor,
            new object[] { GetEffect(m_TypedPowerData.m_ConfuseDuration),
				EFX.CONFUSED_ICON
            });

        return zoneInfo;
    }

    /// <summary>
    /// Turns off the zone so no more confuse is applied; the FX are left to their own lifetimes.
    /// </summary>
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();
        if (m_EffectZone)
        {
            m_EffectZone.enabled = false;
        }
    }
}
