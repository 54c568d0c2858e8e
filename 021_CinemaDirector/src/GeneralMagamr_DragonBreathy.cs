/*
 * Runs the dragon-mode attack in two stages. CreateVortex plays the vortex FX, arms the vortex
 * component on the fire-breath anchor, waits m_VortexDuration, stops it and sets
 * FireBreathingAttack. The caller then calls CreateFireBreath, which clears that flag, waits an
 * initial delay and plays the fire FX. While the fire plays, Update samples collisions at a fixed
 * interval and hits each knight-layer CharacterController. AttackCompleted reports the end,
 * StopAll cancels every stage, and Init resets the flags between uses.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

[System.Serializable]
public class DragonBreathData
{
	public int m_Damage;
	public float m_VortexDuration;
	
	public float m_FireDuration;
	public float m_VortexStunDuration;
	public float m_WaitInitialFireBreathDelay;
	public RData m_DragonBreath_Fx;
	public RData m_DragonBreath_Fire_Fx;
	public float m_DragonSearchMaxTime;

}

public class GeneralMagmarVehicle_DragonBreath : MonoBehaviour
{
	GeneralMagmarVehicleData m_Data;
	GeneralMagmarVehicleVisualReference mVisualRef;
	GeneralMagmarVehicle_Vortex m_VortexDurationFX;

	/// <summary>
	/// Update deals no fire damage while this is unassigned.
	/// </summary>
	public CollisionSampler m_CollisionSampler;
	
	HitData m_HitData;
	bool m_CycloneAttacking;
	bool m_LockOnTarget;
	bool m_AttackCompleted;
	bool m_FireBreathingAttack;
	CharacterController m_Caster;
	PlayingFX m_DragonBreathFx;
	PlayingFX m_PlayingFx;
	
	/// <summary>
	/// The vortex and fire-breath sounds share this field, so StopAll stops whichever sound was
	/// stored last.
	/// </summary>
	AudioObject m_Vortex;
	
	/// <summary>
	/// Used both as the stop argument to StopCyclone and as the starting fire-damage tick interval
	/// in m_DamageDelay.
	/// </summary>
	const float VORTEX_END = 0.5f;

	/// <summary>
	/// Only a damage tick resets this, so leftover time carries into the next fire breath.
	/// </summary>
	float m_CurrentDelay;
	bool m_IsAttackActive;
	
	float m_DamageDelay = VORTEX_END;

	/// <summary>
	/// Only set and read from outside; nothing in this class uses it.
	/// </summary>
	public bool LockOn { get { return m_LockOnTarget; } set { m_LockOnTarget = value; } }
	public bool CycloneAttack { get { return m_CycloneAttacking; } }
	public bool AttackCompleted { get { return m_AttackCompleted; } }
	public bool FireBreathingAttack{ get { return m_FireBreathingAttack; } }
	
	public void Init(HitData aHit, CharacterController aCaster,GeneralMagmarVehicleData aData, GeneralMagmarVehicleVisualReference aVisualRef)
	{
		
		m_Data = aData;
		m_HitData = aHit;
		m_Caster = aCaster;
		mVisualRef = aVisualRef;
		m_CycloneAttacking = false;
		m_AttackCompleted = false;
		m_FireBreathingAttack = false;
		m_LockOnTarget = false;
	}

	public void CreateVortex()
	{
		StartCoroutine (CycloneSequence());
	}
	
	public void CreateFireBreath()
	{
		StartCoroutine (FireSequence());
	}
	
	IEnumerator CycloneSequence()
	{
		m_CycloneAttacking = true;
		m_PlayingFx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_DragonBreathData.m_DragonBreath_Fx, mVisualRef.m_VortexPosition.position, mVisualRef.m_VortexPosition.forward, 0, "CombatSpecific");
		//hardcoded rotations because the transform of the fx is different from the parent
		m_PlayingFx.transform.SetParent(mVisualRef.m_VortexPosition);
		m_PlayingFx.transform.Rotate(Vector3.right,70);
		m_PlayingFx.transform.Rotate(Vector3.up,-45);
		// The vortex component lives on the fire-breath anchor, not on the pooled FX, so it is
		// initialised again on every cyclone.
		m_VortexDurationFX = mVisualRef.m_FirebreathPosition.GetComponent<GeneralMagmarVehicle_Vortex>();
		m_VortexDurationFX.Init(m_Caster, m_HitData.Damage,m_Data.m_DragonBreathData.m_VortexStunDuration);
		m_Vortex = MonoSingleton<AudioManager>.Instance.PlaySound("GeneralMagmarVehicle_Vortex_SFX", this.transform, 1, 0, 0) as AudioObject;
		yield return new WaitForSeconds(m_Data.m_DragonBreathData.m_VortexDuration);
		m_VortexDurationFX.StopCyclone( VORTEX_END );
		if(m_PlayingFx != null)
		{
			m_PlayingFx.AddToPool();
			m_PlayingFx = null;
		}		
		// Signals the caller that the fire-breath stage can start.
		m_FireBreathingAttack = true;
	}
	
	IEnumerator FireSequence()
	{
		m_FireBreathingAttack = false;
		yield return new WaitForSeconds(m_Data.m_DragonBreathData.m_WaitInitialFireBreathDelay);
		m_DragonBreathFx = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_DragonBreathData.m_DragonBreath_Fire_Fx, mVisualRef.m_VortexPosition.position, mVisualRef.m_VortexPosition.forward, 0, "CombatSpecific");
		m_DragonBreathFx.transform.SetParent(mVisualRef.m_VortexPosition);
		// Turns on the damage ticks in Update for as long as the fire FX plays.
		m_IsAttackActive = true;
		m_Vortex = MonoSingleton<AudioManager>.Instance.PlaySound("GeneralMagmarVehicle_FireBreath_SFX", this.transform, 1, 0, 0) as AudioObject;
		m_DragonBreathFx.transform.Rotate(Vector3.right,-95);
		m_DragonBreathFx.transform.Rotate(Vector3.up,55);
		yield return new WaitForSeconds(m_Data.m_DragonBreathData.m_FireDuration);
		if(m_DragonBreathFx != null)
		{
			m_DragonBreathFx.AddToPool();
			m_DragonBreathFx = null;
		}
		
		m_IsAttackActive = false;
		// Set only when the fire stage runs to its end; StopAll leaves it unchanged.
		m_AttackCompleted = true;
	}


	void Update()
	{
		if (m_IsAttackActive && m_CollisionSampler != null)
		{
			m_CurrentDelay += Time.deltaTime;
			// The comparison is strictly greater, so with a 0.5 s interval and a 3 s fire
			// duration, each target in range is hit about five or six times.
			if (m_CurrentDelay > m_DamageDelay)
			{
				// Bit mask that holds only the knight layer.
				int layers = 1 << LayerConstants.KNIGHT;
				m_CurrentDelay = 0.0f;
				List<GameObject> suggestedTargets = m_CollisionSampler.GetCollisions(layers); 
				foreach (GameObject potentialTargetGO in suggestedTargets)
				{
					var cc = potentialTargetGO.GetComponent<CharacterController>();
					if(cc)
					{
						OnDragonBreathHit(cc);						
					}
				}
			}	
		}
	}

	public void StopAll()
	{
		StopAllCoroutines();
		m_IsAttackActive = false;
		if (m_PlayingFx != null)
		{
			m_PlayingFx.Stop();
			m_PlayingFx.AddToPool();
			m_PlayingFx = null;
		}

		if(m_VortexDurationFX!=null)
		{
			m_VortexDurationFX.StopCyclone(0);
			m_VortexDurationFX = null;
		}

		if (m_DragonBreathFx!=null)
		{
			m_DragonBreathFx.AddToPool();
			m_DragonBreathFx = null;
		}
		
		if (m_Vortex != null)
		{
			m_Vortex.Stop ();
			m_Vortex = null;
		}
	}
	
	/// <summary>
	/// Damage comes from m_DragonBreathData.m_Damage, not from the HitData passed to Init.
	/// </summary>
	void OnDragonBreathHit(CharacterController aCharacController)
	{
		MonoSingleton<AudioManager>.Instance.PlaySound("GeneralMagmarVehicle_FireBreathHit_SFX", transform, 1, 0, 0);
		var hitData = new HitData(m_Data.m_DragonBreathData.m_Damage, m_Caster);
		aCharacController.ReceiveHit(hitData);	
	}

	public void AddedToPool(PlayingFX aFx)
	{
	}
}
