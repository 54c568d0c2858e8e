/*
 * Sends giant footsteps across the arena along x. UnleashPower builds the hit and squish payloads,
 * caches the two delays, derives the first step position and starts PassThrough. Each of the four
 * steps plays shadows at once, then SpawnFeet and SpawnImpacts wait their delays at that step's
 * position. The impact damages, squishes and shakes the camera, and the next step moves
 * m_DistanceByStep toward negative x. ManagePowerDone stops everything and ends squish effects.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

using System.Collections.Generic;

public class MammothPower : Power
{
    private MammothData m_PowerData;
    private Vector3 m_SpawnPos;
    private HitData m_HitData;
    private StatusEffectData m_StatusData;
    /// <summary>
    /// One cached wait is shared by every impact. It counts from the step's start, so with the
    /// defaults 1.5 + 1 the impact lands 2.5 s after the shadows.
    /// </summary>
    private WaitForSeconds m_ImpactDelay;
    private WaitForSeconds m_FeetDelay;
    private CombatCamera m_Cam;

    private const string APPEAR_SFX = "Mammoth_Appear";
    private const string POUND_SFX = "Mammoth_Pound";
    private const string FALLING_SFX = "Mammoth_Falling";
    private const float IMPACT_LIFETIME = 2;
	private const float SHADOW_LIFETIME = 3;
	private const float FEET_LIFETIME = 2;
	private const int NB_OF_STEPS = 4;

    /// <summary>
    /// Each step leaves two prints, placed at these offsets on either side of the step centre.
    /// </summary>
    readonly Vector3 POSITIVE_OFFSET = new Vector3(2.43f,0,2.41f);
    readonly Vector3 NEGATIVE_OFFSET = new Vector3(-2.49f,0,-2.36f);

    public override void Cast()
	{
        m_PowerData = mPowerData.SpecificData as MammothData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

	public override void UnleashPower()
	{
		base.UnleashPower();
        m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
        m_ImpactDelay = new WaitForSeconds(m_PowerData.m_FeetStartDelay + m_PowerData.m_ImpactDelay);
		m_FeetDelay = new WaitForSeconds(m_PowerData.m_FeetStartDelay);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(APPEAR_SFX);

        m_HitData = new HitData(m_PowerData.m_FlatDamage,
            mCaster, 
            mPowerData.m_PowerElement);

        m_HitData.AttackPowerPercent = m_PowerData.m_AttackPower;
        m_HitData.PowerColor = mPowerData.PowerColor;

        m_StatusData = new StatusEffectData()
        {
            m_Duration = m_PowerData.m_StunDuration,
            m_PowerColor = mPowerData.PowerColor,
            m_PowerElement = mPowerData.m_PowerElement,
            m_StatusClass = typeof(SquishedEffect),
        };
        // The default offset (13, 0, 0) starts the walk on the positive-x side of the camera.
        m_SpawnPos = GetSpawnPos() + m_PowerData.m_FeetSpawnOffset;

        StartCoroutine("PassThrough");		
	}

    Vector3 GetSpawnPos()
    {
        Vector3 pos = Vector3.zero;
        CombatZone zone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
        if (zone != null)
        {
            // Uses the camera's x and the combat zone centre's z; without a zone, the caster's z
            // is used instead.
            pos.Set(Camera.main.transform.position.x, 0.1f, zone.m_Center.position.z);
        }
        else
        {
            pos.Set(Camera.main.transform.position.x, 0.1f, mCaster.Position.z);
        }

        return pos;
    }

    void SpawnShadows()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(FALLING_SFX, m_SpawnPos, 0, 500);
        PlayPowerFX(m_PowerData.m_ShadowFX, m_SpawnPos + POSITIVE_OFFSET, Vector3.zero, SHADOW_LIFETIME, -1, false);
        PlayPowerFX(m_PowerData.m_ShadowFX, m_SpawnPos + NEGATIVE_OFFSET, Vector3.zero, SHADOW_LIFETIME, -1, false);
    }

    IEnumerator SpawnImpacts(Vector3 aPos)
    {
        yield return m_ImpactDelay;

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(POUND_SFX, aPos, 0, 500);
		PlayPowerFX(m_PowerData.m_ImpactFX, aPos + POSITIVE_OFFSET, Vector3.zero, IMPACT_LIFETIME, -1, false);
		PlayPowerFX(m_PowerData.m_ImpactFX, aPos + NEGATIVE_OFFSET, Vector3.zero, IMPACT_LIFETIME, -1, false);
        if (m_Cam != null)
        {
            m_Cam.AddCameraShake(m_PowerData.m_CamShake);
        }

        DamageAndSquishEnemies(aPos);
    }

    IEnumerator SpawnFeet(Vector3 aPos)
    {
        yield return m_FeetDelay;

        PlayPowerFX(m_PowerData.m_FeetFX, aPos, Vector3.zero, FEET_LIFETIME, -1, false);
    }

    void DamageAndSquishEnemies(Vector3 aPos)
    {
        List<CharacterController> enemies = CombatEnemyUtil.FindEnemiesInRange(aPos, m_PowerData.m_AOERange);

        for (int i = 0; i < enemies.Count; i++)
        {
            CharacterController victim = enemies[i];
            if (victim != null)
            {
                victim.ReceiveHit(m_HitData);

                // An enemy that is already squished keeps its current effect; only the hit
                // repeats.
                SquishedEffect squished = victim.GetComponent<SquishedEffect>();
                if (squished == null)
                {
                    squished = victim.AddStatusEffect<SquishedEffect>(mPowerData.PowerColor);
                    if (squished != null)
                    {
                        squished.Init(m_StatusData);
                    }
                }
            }
        }
    }

    IEnumerator PassThrough()
    {
        int nbOfPounds = NB_OF_STEPS;
        float delay = 0;

        while (nbOfPounds > 0)
        {
            // Only the second step uses a quarter delay. With m_DelayBetweenStep 2 the waits are
            // 2, 0.5, 2 and 2 s.
            delay = nbOfPounds == NB_OF_STEPS - 1 ? m_PowerData.m_DelayBetweenStep / 4 : m_PowerData.m_DelayBetweenStep;

            SpawnShadows();			
			// Vector3 is passed by value, so each impact keeps this step's position after
			// m_SpawnPos moves on.
			StartCoroutine("SpawnImpacts",m_SpawnPos);
            StartCoroutine("SpawnFeet", m_SpawnPos);
            
            yield return new WaitForSeconds(delay);

            m_SpawnPos.x -= m_PowerData.m_DistanceByStep;
            nbOfPounds--;
        }		
    }

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines();

        // Ends any SquishedEffect found on the targetable enemies.
        List<CharacterController> enemies = CombatEnemyUtil.GetTargetableEnemyList();
        for (int i = 0; i < enemies.Count; i++)
        {
            var enemy = enemies[i];
            var squishedEffect = enemy.GetComponent<SquishedEffect>();
            if (squishedEffect != null)
            {
                squishedEffect.EndEffect();
            }
        }

        // The camera shake is stopped only on cancel; on a normal end, shakes run out by
        // themselves.
        if (a_IsPowerCanceled && m_Cam != null)
            m_Cam.StopCamShake();
	}
}
