/*
 * Tracks the characters inside the globe's trigger and ties a beam FX and a status effect to each
 * one. The first Init copies GlobeOfLightData into a GlobeOfLightAttackData and calls the second
 * Init, which resets the beam dictionary and enables the collider. When a knight-layer collider
 * enters, the caster is healed. When a targetable enemy enters, it is burned. When a tracked
 * collider leaves or its character dies, its beam is pooled and its entry is removed. ClearAll
 * ends every effect and disables the collider, so Init must run again before triggers are handled.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class GlobeObject : MonoBehaviour {
	GlobeOfLightAttackData m_Data;
	CharacterController m_Caster;

	/// <summary>
	/// Keyed by the collider that entered. An entry means that character has a beam and a
	/// DeathReached subscription.
	/// </summary>
	private Dictionary<Collider , PlayingFX> m_DictBeam;
	/// <summary>
	/// Holds only the most recently added heal; RemoveHealEffect ends that one.
	/// </summary>
	private HealEffect m_HealEffect;

	public void Init(GlobeOfLightData aData ,CharacterController aKnight) {
		GlobeOfLightAttackData data = new GlobeOfLightAttackData();
		data.GenericData = aData.GenericData;
		data.Duration = aData.Duration;
		data.m_BaseDamage = aData.m_BaseDamage;
		data.m_AttackFrequence = aData.m_AttackFrequence;
		data.m_AttackPercentDamage = aData.m_AttackPercentDamage;
		data.m_HealPercentage = aData.m_HealPercentage;
		data.m_HealFrequence = aData.m_HealFrequence;
		data.m_BeamWideFX = aData.m_BeamWideFX;
		data.m_BeamThinFX = aData.m_BeamThinFX;
		data.m_EnemyBeamSFX = aData.m_EnemyBeamSFX;
		data.m_HealFX = aData.m_HealFX;
		data.m_HealSfx = aData.m_HealSFX;
		Init(data, aKnight);
	}

	public void Init(GlobeOfLightAttackData aData ,CharacterController aKnight) {
		m_Data = aData;
		m_Caster = aKnight;
		m_DictBeam = new Dictionary<Collider, PlayingFX>();
		GetComponent<Collider>().enabled = true;
	}

	void OnTriggerEnter(Collider aCol) {
		if (IsCollisionWithKnight(aCol)) {

			// For a knight-layer collider, the wide beam and the heal go on m_Caster rather than
			// on the colliding object, while the entry is keyed by the colliding collider.
			PlayingFX beam = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_BeamWideFX, m_Caster.transform.position, Vector3.zero, 0f, "Power", -1f, false, false);
			beam.transform.SetParent(m_Caster.transform);
			m_DictBeam.Add(aCol, beam);
			AddEffect(m_Caster, false);

			aCol.GetComponent<CharacterController>().DeathReached += OnDeathReached;
		}
		else if(IsCollisionWithEnemy(aCol)) {
			
			// Enemies already tracked are skipped, so re-entering does not add a second beam or
			// burn.
			if(!m_DictBeam.ContainsKey(aCol))
			{
				// The beam sound plays before the targetable check, so it also plays for enemies
				// that get no beam.
				MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_EnemyBeamSFX, aCol.transform);

				var tEnemyController = aCol.gameObject.GetComponent<CharacterController>();

				if(tEnemyController != null)
				{
					if(tEnemyController.IsTargetable())
					{
						AddEffect(tEnemyController, true);
					}

					// IsTargetable is checked again after the burn is added. Only a targetable
					// enemy gets a beam, a dictionary entry and a death subscription.
					if(tEnemyController.IsTargetable())
					{
						PlayingFX beam = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_BeamThinFX, tEnemyController.transform.position, Vector3.zero, 0f, "Power", -1f, false, false);
						beam.transform.SetParent(tEnemyController.transform);
						m_DictBeam.Add(aCol, beam);
						aCol.GetComponent<CharacterController>().DeathReached += OnDeathReached;
					}
				}
			}
		}		
	}

	private void OnDeathReached(CharacterController aEnemy) 
	{
		// Unsubscribes first, then pools the beam and drops the entry, so a later OnTriggerExit
		// finds nothing for this character.
		aEnemy.DeathReached -= OnDeathReached;
		PlayingFX clone;
		if (m_DictBeam.TryGetValue(aEnemy.GetComponent<Collider>(), out clone)) {
			clone.AddToPool();
			if (m_DictBeam.ContainsKey(aEnemy.GetComponent<Collider>())) {
				m_DictBeam.Remove(aEnemy.GetComponent<Collider>());
			}
		}
	}

	void OnTriggerExit(Collider aCol) 
	{
		if(IsCollisionWithEnemy(aCol) || IsCollisionWithKnight(aCol)) 
		{
			PlayingFX clone;
			// Only tracked colliders with a beam are cleaned up; an enemy that never got a beam
			// has nothing removed.
			if (m_DictBeam.TryGetValue(aCol, out clone) && clone != null) {
				clone.AddToPool();
				clone = null;
				m_DictBeam.Remove(aCol);
				RemoveEffect(aCol);
				aCol.GetComponent<CharacterController>().DeathReached -= OnDeathReached;
			}
		}
	}

	private void AddEffect(CharacterController aCharacter, bool aIsEnemy) {
		if(aIsEnemy) {
			// The burn hits every m_AttackFrequence seconds with a HitData built from m_BaseDamage
			// and m_AttackPercentDamage, which are 25 and 0.5 every 1 second with the defaults.
			// Its duration comes from PowerUtil.GetDuration with the power color. A null result
			// from AddStatusEffect skips the setup.
			BurnEffect effect = aCharacter.AddStatusEffect<BurnEffect>(m_Data.GenericData.PowerColor);
			if(effect != null)
			{
				BurnStatusData statDataBurn = new BurnStatusData(); 
				statDataBurn.HitFrequency = m_Data.m_AttackFrequence;
				statDataBurn.m_Duration = PowerUtil.GetDuration(m_Data.Duration, m_Data.GenericData.PowerColor);
				statDataBurn.m_StatusClass = typeof(BurnEffect);
				statDataBurn.m_Color = Color.red;
				statDataBurn.PoolName = "Power";
				statDataBurn.m_PowerColor = m_Data.GenericData.PowerColor;
				statDataBurn.m_PowerElement = m_Data.GenericData.m_PowerElement;
				statDataBurn.m_HitData = new HitData(m_Data.m_BaseDamage, m_Caster, m_Data.GenericData.m_PowerElement);
				statDataBurn.m_HitData.AttackPowerPercent = m_Data.m_AttackPercentDamage;
				statDataBurn.m_HitData.PowerColor = m_Data.GenericData.PowerColor;
				effect.Init(statDataBurn);
			}
		}
		else {
			m_HealEffect = aCharacter.AddStatusEffect<HealEffect>(m_Data.GenericData.PowerColor);
			if(m_HealEffect != null)
			{
				float tDuration = PowerUtil.GetDuration(m_Data.Duration, m_Data.GenericData.PowerColor);
				
				// Heals m_HealPercentage every m_HealFrequence seconds, 0.02 every 1 second with
				// the defaults. Its duration is computed the same way as the burn's, and it plays
				// the heal FX and sound.
				HealEffectData healStatData = new HealEffectData(m_Data.m_HealPercentage, m_Data.m_HealFrequence, 0)
				{
					m_Duration = tDuration,
					m_Caster = m_Caster,
					m_StatusClass = typeof(HealEffect),
					m_PowerColor = m_Data.GenericData.PowerColor,
					m_PowerElement = m_Data.GenericData.m_PowerElement,
					m_StatusEffectFX = m_Data.m_HealFX,
					m_SFX = m_Data.m_HealSfx,
					m_WantFX = true,
					m_WantSFX = true
				};
				m_HealEffect.Init(healStatData);
			}
		}
	}

	private void RemoveEffect(Collider aCol) {
		if(IsCollisionWithEnemy(aCol)) {
			// An enemy has the effect of its BurnEffect component ended; a knight ends the stored
			// heal instead.
			BurnEffect aEffect = aCol.gameObject.GetComponent<BurnEffect>();
			if(aEffect != null) {
				aEffect.EndEffect();
			}
		}
		else if(IsCollisionWithKnight(aCol)) {
			RemoveHealEffect();
		}
	}

	private void RemoveHealEffect() {
		if(m_HealEffect != null) {
			m_HealEffect.EndEffect();
		}
	}

	private bool IsCollisionWithEnemy(Collider aCol) {
		// Each side is turned into a single bit, so this is true only when the object's layer
		// equals LayerConstants.ENEMY.
		return ((1 << aCol.gameObject.layer) & (1 << LayerConstants.ENEMY)) != 0;
	}

	private bool IsCollisionWithKnight(Collider aCol) {
		return ((1 << aCol.gameObject.layer) & (1 << LayerConstants.KNIGHT)) != 0;
	}

	public void ClearAll() {
		// For each tracked collider, ends any burn, pools the beam and unsubscribes from the death
		// event.
		foreach (KeyValuePair<Collider, PlayingFX> item in m_DictBeam) {
			BurnEffect burnEffect = item.Key.gameObject.GetComponent<BurnEffect>();
			if(burnEffect != null) {
				burnEffect.EndEffect();
			}

			PlayingFX beam = item.Value.gameObject.GetComponent<PlayingFX>();
			if( beam != null )
			{
				beam.AddToPool();
				beam = null;
			}

			item.Key.GetComponent<CharacterController>().DeathReached -= OnDeathReached;
		}
		RemoveHealEffect();
		m_DictBeam.Clear();
		// Disabling the collider stops trigger calls until the second Init enables it again.
		GetComponent<Collider>().enabled = false;
	}
}
