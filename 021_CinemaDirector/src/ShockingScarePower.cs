/*
 * Runs a timed scare power for either a knight or a boss caster. Cast picks the caster-specific
 * parameter set. UnleashPower builds the shared hit data and fear parameters, plays the aura and
 * loop sounds, then starts PowerSequence. That coroutine shows the zone, waits, shows an alert,
 * then fears, damages and zaps each opponent inside the zone radius. It adds evenly spaced
 * lightning so at least six bolts appear. Every character given fear is recorded, so
 * ManagePowerDone can release crowd control, end fear effects, stop the loop sound and stop camera
 * shake.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;
using System.Collections.Generic;

public class ShockingScarePower : Power
{
	/// <summary>
	/// The same ID applies the crowd control in ApplyFearEffect and releases it in ManagePowerDone,
	/// so both uses must match.
	/// </summary>
	private const string CROWD_CONTROL_FEAR_ID = "ShockingScareFeared";

	private ShockingScareData m_TypedPowerData = null;
	private CharacterController m_PowerCaster = null;
	private HitData m_HitData;
    private Vector3 m_SpawnPoint = Vector3.zero;
	private FleeParams m_FleeParams;
	/// <summary>
	/// Knight or boss tuning chosen in Cast. All later delays, damage and fear duration come from
	/// it, so Cast must run before UnleashPower.
	/// </summary>
	private ShockingScareData.CasterParameters m_CasterParams;
	private CombatCamera m_Cam = null;

	private FearEffectData m_FearParams;
	private AudioObject m_LoopSFX = null;

	/// <summary>
	/// Created fresh in UnleashPower and set to null in ManagePowerDone. Holds each character given
	/// fear or flee so the effect can be undone when the power ends.
	/// </summary>
	private List<CharacterController> m_EnemyFearedList = null;

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as ShockingScareData;

		// A knight caster goes through the caster's cast callback, which calls UnleashPower.
		// Otherwise the enemy caster's power goes to PowerActivationManager with the power's
		// duration.
		if (mCaster != null)
		{
			m_PowerCaster = mCaster;
			mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower, null);

			m_CasterParams = m_TypedPowerData.m_KnightParameters;
		}
		else
		{
			m_PowerCaster = mEnemyCaster;
			MonoSingleton<PowerActivationManager>.Instance.ActivatePower(EPower.SHOCKING_SCARE, m_TypedPowerData.Duration, false);

			m_CasterParams = m_TypedPowerData.m_BossParameters;
		}
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		m_EnemyFearedList = new List<CharacterController>();

		m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
        // The zone centre is a point from GetRandomPositionAroundCenter flattened to y = 0. The
        // zone FX, the alert icon, the target search and every zap all use it.
        m_SpawnPoint = FunctionUtil.uSetY(GetRandomPositionAroundCenter(1.0f, 0, null, 0.2f), 0.0f);

        m_HitData = new HitData(m_CasterParams.m_FlatDamage, m_PowerCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = m_CasterParams.m_AttackPower;
        m_HitData.FxPoolName = "Power";
	    		
		// Must run after m_CasterParams is set, because fear duration and flee distance come from
		// it.
		InitFearParams();

		//1st : Forbidden Aura

		PlayAuraFX(m_TypedPowerData.m_ForbiddenAuraFX, m_TypedPowerData.m_ForbiddenFXColors);
		//forbidden aura SFX
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_Appear_SFX);
		
		//2nd : Loop SFX
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_Loop_SFX);

		//3rd : Forbidden Zone 
		StartCoroutine("PowerSequence");
	}
	
	/// <summary>
	/// Timeline: the zone appears after m_DelayBeforeZoneAppear, the icon and scare sound after a
	/// further m_DelayBeforeZap, and targets are gathered and hit 0.5 s after that.
	/// StopAllCoroutines in ManagePowerDone cuts this short if the power ends first.
	/// </summary>
	IEnumerator PowerSequence()
	{
		yield return new WaitForSeconds(m_CasterParams.m_DelayBeforeZoneAppear);
		PlayZoneFX(m_TypedPowerData.m_ForbiddenZoneFX, m_TypedPowerData.m_ForbiddenFXColors, m_SpawnPoint);
		// The zap delay is measured from the zone's appearance.
		yield return new WaitForSeconds(m_CasterParams.m_DelayBeforeZap);

		//4th : Icon alert
		PlayPowerFX(m_TypedPowerData.m_IconFX, m_SpawnPoint, Vector3.zero, RemainingTime + m_TypedPowerData.m_WaitingTimeFadeParticules, RemainingTime);
		//scare SFX
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_Scare_SFX);

		yield return new WaitForSeconds(0.5f);

		// Targets are taken once, at the zap moment, so characters entering the zone afterwards
		// are not affected.
		List<CharacterController> targets = GetValidTargets(m_SpawnPoint, m_TypedPowerData.m_ZoneRadius);

		// Pads the bolts up to six: 2 targets give 4 extra bolts, while 6 or more targets give
		// zero or a negative count and no extra bolts.
		SpawnLightningAtRandom(6 - targets.Count);
		//camera shake
		if (m_Cam != null)
		{
			m_Cam.AddCameraShake(m_TypedPowerData.m_ShakeOnZap);
		}

		// Each target gets its fear effect, then the hit, then a bolt whose far end follows the
		// target.
		targets.ForEach((aCharacter) =>
		{
			ApplyFearEffect(aCharacter);
			aCharacter.ReceiveHit(m_HitData);
			ZapAtPosition(aCharacter.Position, aCharacter.transform);
		});
	}
	
	/// <summary>
	/// A knight caster searches for enemies; any other caster searches for the knight and allies.
	/// </summary>
	private List<CharacterController> GetValidTargets(Vector3 aOrigin, float aRadius)
	{
		if (m_PowerCaster.IsKnight())
		{
			return CombatEnemyUtil.FindEnemiesInRange(aOrigin, aRadius);
		}
		else
		{
			return CombatEnemyUtil.FindKnightAndAlliesInRange(aOrigin, aRadius);
		}
	}

	/// <summary>
	/// A knight receives a FearEffect status built from m_FearParams and is recorded only if
	/// AddStatusEffect returned an effect. Any other character is crowd-controlled into
	/// FleeBehaviour under the shared ID using m_FleeParams and is always recorded.
	/// </summary>
	private void ApplyFearEffect(CharacterController aCharacter)
	{
		if (aCharacter.IsKnight())
		{
			FearEffect lFear = aCharacter.AddStatusEffect<FearEffect>(mPowerData.PowerColor);

			if (lFear != null)
			{
				// m_FearParams is a single shared value, so its FX parent is set to the current
				// knight's overhead transform right before each Init.
				m_FearParams.m_FxParent = aCharacter.VisualReference.OverheadTransform;
				lFear.Init(m_FearParams);
				m_EnemyFearedList.Add(aCharacter);
			}
		}
		else
		{
			aCharacter.GetCrowdControlled(new CrowdControlledInfo(CROWD_CONTROL_FEAR_ID, typeof(FleeBehaviour), ECrowdControlPriority.FEARED, mPowerData.PowerColor, m_FleeParams));
			m_EnemyFearedList.Add(aCharacter);
		}
	}

	/// <summary>
	/// A knight caster gets flee parameters for enemies; a boss caster gets fear status data for
	/// knights. The other set keeps its default.
	/// </summary>
	private void InitFearParams()
	{
		if (m_PowerCaster.IsKnight())
		{
			m_FleeParams = new FleeParams()
			{
				m_Duration = m_CasterParams.m_FearDuration,
				m_Icon = EFX.FEAR_ICON,
				m_PoolName = "Power",
				m_CasterGO = m_PowerCaster.gameObject,
				m_FleeRange = CalculateFleaDistance(),
			};
		}
		else
		{
			m_FearParams = new FearEffectData
            {
				m_Duration = m_CasterParams.m_FearDuration,
				m_Caster = m_PowerCaster,
				m_FearRadius = CalculateFleaDistance(),
				m_PowerColor = mPowerData.PowerColor,
				m_StatusEffectFX = m_TypedPowerData.m_FearFX,
				m_PoolName = "Power",
				m_FadeTime = 1.0f,
				m_StatusClass = typeof(FearEffect)
			};
		}
	}

	/// <summary>
	/// The flee distance is twice the largest of the current combat zone's four collision limits;
	/// for example, limits 5, 3, 8 and 4 give 16. Without a zone, the caster parameters'
	/// m_FearFleeDistance is used.
	/// </summary>
	private float CalculateFleaDistance()
	{
		CombatZone lZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();

		if (lZone != null)
		{
			float lLargest = float.MinValue;

			if (lZone.m_CollisionLimits.m_Front > lLargest)
				lLargest = lZone.m_CollisionLimits.m_Front;

			if (lZone.m_CollisionLimits.m_Back > lLargest)
				lLargest = lZone.m_CollisionLimits.m_Back;

			if (lZone.m_CollisionLimits.m_Left > lLargest)
				lLargest = lZone.m_CollisionLimits.m_Left;

			if (lZone.m_CollisionLimits.m_Right > lLargest)
				lLargest = lZone.m_CollisionLimits.m_Right;

            return lLargest *= 2.0f;
		}
		else
		{
			return m_CasterParams.m_FearFleeDistance;
		}   
	}

	/// <summary>
	/// Spaces aCount bolts evenly on the zone rim, starting at angle 0 and keeping the centre's y.
	/// For example, aCount 4 gives bolts at 0, 90, 180 and 270 degrees, each m_ZoneRadius from
	/// m_SpawnPoint.
	/// </summary>
	private void SpawnLightningAtRandom(int aCount)
	{
		if (aCount <= 0)
			return;

		float lAngle = 360.0f / aCount;
		float lCurAngle = 0;
		Vector3 lSpawnPoint = m_SpawnPoint;

		for (int i = 0; i < aCount; ++i)
		{
			lSpawnPoint.x = m_SpawnPoint.x + Mathf.Cos(lCurAngle * Mathf.Deg2Rad) * m_TypedPowerData.m_ZoneRadius;
			lSpawnPoint.z = m_SpawnPoint.z + Mathf.Sin(lCurAngle * Mathf.Deg2Rad) * m_TypedPowerData.m_ZoneRadius;
			lCurAngle += lAngle;
			ZapAtPosition(lSpawnPoint);
		}
	}

	/// <summary>
	/// The burst FX always starts at the zone centre. Its first specific child is moved to
	/// aPosition and, when a transform is given, parented to it so that end tracks a moving target.
	/// Both lifetime and duration equal m_ZapDuration.
	/// </summary>
	private void ZapAtPosition(Vector3 aPosition, Transform aTransformToFollow = null)
	{
		FXReference lFX = PlayPowerFX(m_TypedPowerData.m_LightningBurstFX, m_SpawnPoint, Vector3.zero, m_TypedPowerData.m_ZapDuration, m_TypedPowerData.m_ZapDuration).GetComponent<FXReference>();

		Transform lSecondaryTransform = lFX.GetSpecificChild(0).transform;
		lSecondaryTransform.position = aPosition;

		if (aTransformToFollow != null)
		{
			lSecondaryTransform.SetParent(aTransformToFollow);
		}
	}

	/// <summary>
	/// Runs the same way on a normal end or a cancel. It stops the sequence and undoes both kinds
	/// of fear on each recorded character, skipping entries that are null. It then fades the loop
	/// sound over the particle fade time and stops camera shake.
	/// </summary>
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopAllCoroutines();

		if (m_EnemyFearedList != null)
		{
			int lLen = m_EnemyFearedList.Count;
			for (int i = 0; i < lLen; ++i)
			{
				if (m_EnemyFearedList[i] == null)
					continue;

				m_EnemyFearedList[i].ReleaseCrowdControl(CROWD_CONTROL_FEAR_ID);

				FearEffect lFearEffect = m_EnemyFearedList[i].GetComponent<FearEffect>();

				if (lFearEffect)
					lFearEffect.EndEffect();
			}

			m_EnemyFearedList.Clear();
			m_EnemyFearedList = null;
		}

		if (m_LoopSFX != null)
		{
			m_LoopSFX.Stop(m_TypedPowerData.m_WaitingTimeFadeParticules);
			m_LoopSFX = null;
		}

		if (m_Cam != null)
		{
			m_Cam.StopCamShake();
		}
	}
}
