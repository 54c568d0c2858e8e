/*
 * Trap set for the ZapZap power. ZapZapTraps passes the power data to each ZapZapTrap, which
 * builds its hit data and arms its trigger. The first enemy-layer collider to enter snaps the trap
 * shut and damages enemies near the spawn holder. It then paralyzes and gates the survivors,
 * disarms the trap until Init runs again, and turns its light off after 1.2 s.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BelmeZa;

public class ZapZapTrap : MonoBehaviour
{
	public GameObject m_TrapSpawnHolder ;
	public GameObject m_Snap_Light ;

	const int TRAP_CLOSE_CLIP_IDX = 0 ;
	const int ENEMY_LAYER_MASK = 65536 ;

	public Animation m_Animation ;

	public List<AnimationState> m_AnimStates = new List<AnimationState>() ;

	ZapZapData m_ZapZapData ;
	HitData m_HitData ;

	Collider m_ZapZapColider ;

	public void Init(ZapZapData aData)
	{
		m_ZapZapData = aData ;
		// No caster is set on this hit data.
		m_HitData = new HitData(m_ZapZapData.m_FlatBaseDamage, null, m_ZapZapData.GenericData.m_PowerElement) ;
		m_HitData.AttackPowerPercent = m_ZapZapData.m_ZapZap_AttackPowerPercent ;
		m_HitData.PowerColor = m_ZapZapData.GenericData.PowerColor ;

		m_Animation = GetComponent<Animation>();
		// States are kept in enumeration order, and index 0 is taken as the closing clip. The list
		// is not cleared, so a second Init appends after the first set.
		foreach(AnimationState state in m_Animation)
		{
			m_AnimStates.Add(state) ;
		}

		m_ZapZapColider = GetComponent<Collider>() ;
		m_ZapZapColider.enabled = true ;
	}

	void OnTriggerEnter(Collider aCol)
	{
		// Tests the entering object's layer bit against the mask, so only layer 16 objects spring
		// the trap.
		if(((1 << aCol.gameObject.layer) & ENEMY_LAYER_MASK) != 0)
		{
			MonoSingleton<AudioManager>.Instance.PlaySound("Hit_SFX", 1.0f) ;

			m_Animation.Play(m_AnimStates[TRAP_CLOSE_CLIP_IDX].name) ;
			m_Snap_Light.SetActive(true);

			// Damage goes to every enemy within m_Radius of the spawn holder, not only the one
			// that entered.
			List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(m_TrapSpawnHolder.transform.position, m_ZapZapData.m_Radius, null, ENEMY_LAYER_MASK) ;
			for(int i = 0 ; i < enemies.Count ; i++)
			{
				if(enemies[i] != null)
				{
					enemies[i].ReceiveHit(m_HitData) ;
					if(!enemies[i].IsDead())
					{
						// The gate and hit FX use the entering collider, not enemies[i], so each
						// surviving enemy adds another one at the same spot.
						AddElectricGate(aCol) ;
						ApplyFreeze(enemies[i].gameObject.GetComponent<CharacterController>()) ;
						MonoSingleton<FXManager>.Instance.PlayFX(m_ZapZapData.m_ZapZap_Hit, aCol.transform.position, Vector3.zero, m_ZapZapData.m_ParalyzedDuration) ;
					}
				}
			}

			// Turning the trigger off makes each trap fire once per Init.
			m_ZapZapColider.enabled = false ;
			StartCoroutine(DisableSnapLight());
		}
	}

	IEnumerator DisableSnapLight()
	{
		yield return new WaitForSeconds(1.2f);
		m_Snap_Light.SetActive(false) ;
	}

	void ApplyFreeze(CharacterController aEnemy)
	{
		// A null result is skipped and nothing is applied.
		ParalyzedEffect paralyzedEffect = aEnemy.AddStatusEffect<ParalyzedEffect>(m_ZapZapData.GenericData.PowerColor) ;
		if(paralyzedEffect != null)
		{
			ParalyzedEffectData paralyzedEffectData = new ParalyzedEffectData() ;
			// The duration passes through PowerUtil.GetEffect with the power color before use.
			paralyzedEffectData.m_Duration = PowerUtil.GetEffect(m_ZapZapData.m_ParalyzedDuration, m_ZapZapData.GenericData.PowerColor) ;
			paralyzedEffectData.m_StatusClass = typeof(ParalyzedEffect);
			paralyzedEffectData.m_Color = Color.white ;
			paralyzedEffectData.m_CCBehaviorVisual = EFX.STUNNED_FX ;
			paralyzedEffectData.m_PowerColor = m_ZapZapData.GenericData.PowerColor ;
			paralyzedEffectData.m_PowerElement = m_ZapZapData.GenericData.m_PowerElement ;
			paralyzedEffect.Init(paralyzedEffectData) ;
		}
	}

	void AddElectricGate(Collider aCol)
	{
		GameObject eGate = MonoSingleton<FXManager>.Instance.PlayFX(m_ZapZapData.m_ZapZap_ElectricGate, m_ZapZapData.m_GateFXDuration, "Power", m_ZapZapData.m_GateFXFadeAt).gameObject;
		eGate.GetComponent<UltraArmorActivateGate>().Init(m_TrapSpawnHolder, aCol.gameObject);
	}
}

public class ZapZapTraps : MonoBehaviour
{
	public List<ZapZapTrap> m_ListTraps ;

	ZapZapData m_ZapZapData ;

	/// <summary>
	/// Must run before the traps can fire, since each trap's hit data and collider are set up in
	/// its own Init.
	/// </summary>
	public void Init(ZapZapData aData)
	{
		m_ZapZapData = aData ;
		for(int i = 0 ; i < m_ListTraps.Count ; ++i)
		{
			m_ListTraps[i].Init(m_ZapZapData) ;
		}
	}
}
