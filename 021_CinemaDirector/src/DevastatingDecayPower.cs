/*
 * Runs a poison power. Cast by a knight, it gives each enemy the knight hits a damage-over-time
 * effect and a skull that follows it, and an enemy that dies drops a healing food pickup. Cast by
 * an enemy, it poisons the controlled knight whenever that caster hits them. Cast picks the caster
 * and damage ratio, UnleashPower builds the shared hit and DoT data and starts StartDevastation
 * and DoLOLs, and event handlers do the rest. Lists of affected characters, skulls and food let
 * ManagePowerDone unsubscribe, end the effects and return the skulls to the pool.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DevastatingDecayPower : Power
{

	private const string APP = "Appear_SFX";
	private const string LOOP = "Loop_SFX";
	private const string LOL = "Laugh_SFX";
	private const string HIT = "Hit_SFX";

	/// <summary>
	/// 1 for a knight caster, m_BossDmgRatio otherwise; it scales the attack power percent, e.g. 40
	/// × 0.5 = 20.
	/// </summary>
	private float m_DmgRatio;

	private DevastatingDecayData m_Data;

	private CharacterController m_PowerCaster;

	private HitData m_HitData;

	private DamageOverTimeData m_DotData;
	
	private List<Poulet> m_FoodList;
	private List<PlayingFX> m_SkullList;
	
	private List<CharacterController> m_AffectedEnemies;
	
	private float m_PowerDuration;
	
	private AudioObject m_LoopSFX;
	
	private const float DEATH_POOF_DURATION = 2f;

	/// <summary>
	/// A knight caster goes through CastPower; an enemy caster activates the power directly for its
	/// duration.
	/// </summary>
	public override void Cast()
	{
		m_Data = mPowerData.SpecificData as DevastatingDecayData;
		if(mCaster != null)
		{
			m_PowerCaster = mCaster;
			m_DmgRatio = 1f;
			mCaster.CastPower(mPowerData.PowerID, UnleashPower);
		}
		else
		{
			m_PowerCaster = mEnemyCaster;
			MonoSingleton<PowerActivationManager>.Instance.ActivatePower(mPowerData.PowerID, GetDuration());
			m_DmgRatio = m_Data.m_BossDmgRatio;
		}
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_Knight = MonoSingleton<CombatManager>.Instance.GetControlledKnight();
		m_PowerDuration = GetDuration();
		m_LoLDelay = new WaitForSeconds(m_Data.m_IconLaughDelay);
		m_AffectedEnemies = new List<CharacterController>();
		m_FoodList = new List<Poulet>();
		m_SkullList = new List<PlayingFX> ();
		// Every poisoned character gets this same hit and DoT data.
		m_HitData = new HitData(m_Data.m_DotFlatDamage, m_PowerCaster, mPowerData.m_PowerElement)
			{
				AttackPowerPercent = m_Data.m_DotAPPercent  * m_DmgRatio,
				PowerColor = mPowerData.PowerColor,
				HitSoundName = HIT
			};
		m_DotData = new DamageOverTimeData ()
		{
			m_Caster = m_PowerCaster,
			m_Color = m_Data.m_DotColour,
			m_Duration = m_PowerDuration,
			m_HitData = m_HitData,
			m_StatusClass = typeof(DamageOverTimeEffect),
			HitFrequency = m_Data.m_DotHitFrequency,
			m_PowerElement = mPowerData.m_PowerElement,
			m_PowerColor = mPowerData.PowerColor
		};
		// Started by name, so the strings must match the method names.
		StartCoroutine ("StartDevastation");
		StartCoroutine ("DoLOLs");
	}
	private WaitForSeconds m_LoLDelay;
	private KnightController m_Knight;


	/// <summary>
	/// Loops for as long as the power runs, until ManagePowerDone calls StopAllCoroutines.
	/// </summary>
	private IEnumerator DoLOLs()
	{
		while (true) 
		{
			MonoSingleton<GameAudioManager>.Instance.Play3DSound(LOL, m_PowerCaster.Position, 0, 500);
			yield return m_LoLDelay;
		}
	}

	private IEnumerator StartDevastation () 
	{
		/// Auras
		PlayAuraFX(m_Data.m_AuraFX, m_Data.m_AuraColours);
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP, m_PowerCaster.transform);
		if(m_LoopSFX)
		{
			// Clears the field when the sound finishes, so ManagePowerDone only stops a sound that
			// is still playing.
			m_LoopSFX.SetPlayingCompleteCallback(aAudioObject => m_LoopSFX = null);
		}
		// An enemy caster poisons the knight it hits; a knight caster poisons the enemies it hits
		// and also gets a weapon glow.
		if(!m_PowerCaster.IsKnight())
		{
			m_Knight.HitReceived += OnKnightGetsHit;
		}
		else
		{
			ApplyWeaponGlow();
			m_Knight.OnHitEnemy += OnEnemyHit;
		}
		yield return new WaitForSeconds(m_Data.m_PlayerIconAppearDelay);
		PlayingFX icon = PlayPowerFX(m_Data.m_IconFX, m_PowerCaster.Position, Vector3.zero, m_PowerDuration, -1f);
		icon.GetComponent<SimpleFollow>().m_Target = m_PowerCaster.transform;
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP, m_PowerCaster.Position, 0f, 500f);
	}

	private void ApplyWeaponGlow()
	{
		Transform bone = mCaster.GetWeaponBone();
		PlayingFX glow = PlayPowerFX(GetSpecificWeaponFX(), bone.position, Vector3.zero, m_PowerDuration, -1f);
		glow.transform.SetParent(bone, true);
		glow.SetFxColor(m_Data.m_WeaponColours);
		glow.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Returns null for any knight type without a case.
	/// </summary>
	private RData GetSpecificWeaponFX()
	{
		RData weaponData = null;
		switch(mCaster.GetKnightType())
		{
		
		case EKnightType.Axl : 
			weaponData = m_Data.m_WeaponGlowFX[0];
			break;
				
		case EKnightType.Aaron : 
			weaponData = m_Data.m_WeaponGlowFX[1];
			break;
				
		case EKnightType.Clay : 
			weaponData = m_Data.m_WeaponGlowFX[2];
			break;
				
		case EKnightType.Lance : 
			weaponData = m_Data.m_WeaponGlowFX[3];
			break;
				
		case EKnightType.Macy : 
			weaponData = m_Data.m_WeaponGlowFX[4];
			break;
		
		default: 
			break;
		}
		return weaponData;
	}

	private void OnEnemyHit(GameObject aHitObject, HitData aIgnored)
	{
		// Only objects on the enemy layer are poisoned.
		if(aHitObject.layer == LayerConstants.ENEMY)
		{
			CharacterController poisonedEnemy = aHitObject.GetComponent<CharacterController>();
			if(poisonedEnemy)
			{
				ApplyDoTToCharacter(poisonedEnemy);
			}
		}
	}

	/// <summary>
	/// A character that already has a DamageOverTimeEffect is skipped, so repeated hits never stack
	/// or refresh the effect; only non-knights are watched for death.
	/// </summary>
	private void ApplyDoTToCharacter(CharacterController aPoisonedEnemy)
	{
		DamageOverTimeEffect dotEffect = aPoisonedEnemy.GetComponent<DamageOverTimeEffect>();
		if(!dotEffect)
		{
			dotEffect = aPoisonedEnemy.AddStatusEffect<DamageOverTimeEffect>(mPowerData.PowerColor, false);
			if(dotEffect)
			{
				PlayingFX skull = PlayPowerFX(m_Data.m_SkullsFX, aPoisonedEnemy.Position, Vector3.zero, m_DotData.m_Duration, -1);
				skull.GetComponent<SimpleFollow>().m_Target = aPoisonedEnemy.transform;
				m_SkullList.Add(skull);
				m_AffectedEnemies.Add(aPoisonedEnemy);
				if(!aPoisonedEnemy.IsKnight())
				{
					aPoisonedEnemy.DeathReached += OnEnemyDeath;
				}
				dotEffect.Init(m_DotData);
			}
		}
	}
	
	private WaitForSeconds m_SkullKillDelay = new WaitForSeconds(1f);

	/// <summary>
	/// Ends the enemy's poison, removes its skull one second later, and drops a scaled food pickup
	/// with a poof.
	/// </summary>
	private void OnEnemyDeath(CharacterController aDeadEnemy)
	{
		aDeadEnemy.DeathReached -= OnEnemyDeath;
		RemoveEffect(aDeadEnemy);
		StartCoroutine("DelaySkullRemoval", aDeadEnemy.transform);
		PlayPowerFX(m_Data.m_DeathPoofFX, aDeadEnemy.Position, Vector3.up, DEATH_POOF_DURATION, -1f);
		PlayingFX chicken = MonoSingleton<FXManager>.Instance.PlayFX(EFX.POULET, aDeadEnemy.Position, Vector3.zero,
			m_Data.m_FoodDuration + m_Data.m_WaitingTimeFadeParticules, "CombatGeneric", -1f);
		// Scales all three axes by m_LegSizePercent, e.g. 0.5 halves it; OnChickAdded sets the
		// scale back to one when the pickup is pooled.
		Vector3 legScale = new Vector3(chicken.transform.localScale.x * m_Data.m_LegSizePercent,
			chicken.transform.localScale.y * m_Data.m_LegSizePercent, chicken.transform.localScale.z * m_Data.m_LegSizePercent);
		chicken.transform.localScale = legScale;
		chicken.OnAddedToPool += OnChickAdded;
		Poulet chick = chicken.GetComponent<Poulet>();
		chick.Init(m_Data.m_HealAmount, "Power", aDeadEnemy.Position, true, false, m_Data.m_FoodDuration);
		m_FoodList.Add(chick);
	}

	private IEnumerator DelaySkullRemoval(Transform aTransf)
	{
		yield return m_SkullKillDelay;
		// Finds the skull that follows the dead enemy's transform.
		PlayingFX skullFX = m_SkullList.Find(x => x.GetComponent<SimpleFollow>().m_Target == aTransf);
		if(skullFX)
		{
			skullFX.AddToPool();
			m_SkullList.Remove(skullFX);
		}
	}

	private void OnChickAdded(PlayingFX aLeg)
	{
		aLeg.OnAddedToPool -= OnChickAdded;
		aLeg.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Only hits from this power's own caster poison the knight.
	/// </summary>
	private void OnKnightGetsHit(CharacterController aHitter, float aIgnored)
	{
		if(aHitter == m_PowerCaster)
		{
			ApplyDoTToCharacter(m_Knight);
		}
	}

	/// <summary>
	/// Unsubscribes the knight handlers, stops the loop sound, and for every tracked enemy removes
	/// the death handler and ends its poison; every skull goes back to the pool.
	/// </summary>
	protected override void ManagePowerDone (bool a_IsPowerCanceled)
	{
		StopAllCoroutines();
		if(m_Knight)
		{
			m_Knight.HitReceived -= OnKnightGetsHit;
			m_Knight.OnHitEnemy -= OnEnemyHit;
		}

		if(m_LoopSFX)
		{
			// Passes 0 to Stop when canceled and 1 otherwise.
			m_LoopSFX.Stop(a_IsPowerCanceled ? 0 : 1);
		}

		m_Knight = null;
		// The food list is dropped only when canceled; pickups already spawned are not touched
		// here.
		if(a_IsPowerCanceled && m_FoodList != null)
		{
			m_FoodList.Clear();
			m_FoodList = null;
		}
		if(m_AffectedEnemies != null)
		{
			for(int i = 0; i < m_AffectedEnemies.Count; i++)
			{
				if(m_AffectedEnemies[i] != null)
				{
					m_AffectedEnemies[i].DeathReached -= OnEnemyDeath;
					RemoveEffect(m_AffectedEnemies[i]);
				}
			}
		}
		if(m_SkullList != null)
		{
			for(int i = 0; i < m_SkullList.Count; i++)
			{
				if(m_SkullList[i] != null)
				{
					m_SkullList[i].AddToPool();
				}
			}
			m_SkullList.Clear();
			m_SkullList = null;
		}
	}

	/// <summary>
	/// Ends whatever DamageOverTimeEffect the character carries, if it has one.
	/// </summary>
	private void RemoveEffect(CharacterController aRemoved)
	{
		DamageOverTimeEffect dotEffect = aRemoved.GetComponent<DamageOverTimeEffect>();
		if(dotEffect)
		{
			dotEffect.EndEffect();
		}
	}
}
