/*
 * Drives one dropped boulder from its fall to its explosion. RockThrowPower calls Init with the
 * cast's data and caster. The rock then falls under gravity until its trigger touches ground or an
 * enemy, freezes, plays the impact, and 0.1 seconds later explodes, returns itself to the pool and
 * damages and stuns enemies in range. Enemies it stuns are tracked in m_StunedEnemies, which
 * RockThrowPower drains through UpdateStunedList as they die. The power therefore ends either
 * right after the explosion or when the last stunned enemy is gone.
 */
using System;
using BelmeZa;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class FallingRock : MonoBehaviour, IPoolableObject
{
	public Collider		m_Collider;
	public Rigidbody	m_Rigidbody;

	RockThrowData 							m_Data;
	CharacterController 					m_Caster;

	List<CharacterController>				m_StunedEnemies;

	public FallingRock()
	{
		
	}

	/// <summary>
	/// Both pool hooks re-enable the trigger and restore gravity, so a reused rock falls and can
	/// hit again even though its collider was turned off on impact.
	/// </summary>
	public virtual void OnEnterPool()
	{
		m_Collider.enabled = true;
		SetRigidBody(false);
	}

	public virtual void OnExitPool()
	{
		m_Collider.enabled = true;
		SetRigidBody(false);
	}

	public void Init(PlayingFX aRock, RockThrowData aData, CharacterController aCaster)
	{
		m_Data 		= aData;
		m_Caster 	= aCaster;

		if (m_StunedEnemies != null)
		{
			m_StunedEnemies.Clear();
		}

		// Each Init starts from a new list, so enemies stunned by an earlier use of this pooled
		// rock are never counted.
		m_StunedEnemies = new List<CharacterController>();
	}

    private void OnTriggerEnter(Collider aCol)
    {
        // Reacts to objects on the terrain or enemy layers.
        if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.GROUND) != 0 || ((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.ENEMY) != 0)
        {
            // Freezing the body stops the fall at the contact point, and disabling the collider
            // keeps this trigger from firing a second time for the same throw.
            SetRigidBody(true);
            PlayEnegyEffect();
            m_Collider.enabled = false;
        }
    }

    private void PlayEnegyEffect()
    {
        FXManager.Instance.PlayFX(m_Data.m_Impact, transform.position, Vector3.forward, 1f, "Power");
        StartCoroutine(Explode());
    }

    private IEnumerator Explode()
    {
        yield return new WaitForSeconds(0.1f);

        PlayingFX explode = FXManager.Instance.PlayFX(m_Data.m_BoulderExplode, transform.position, Vector3.forward, 2f, "Power");
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Data.m_ExplosionSFX, explode.transform, 1f);

        GetComponent<PlayingFX>().AddToPool();

        ApplyEffect();
    }

    private void ApplyEffect()
    {
        // The radius is half the diameter: with the default m_Diameter of 4, enemies within 2
        // units of the rock are hit.
        List<CharacterController>   enemiesHit  = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_Diameter / 2f, null);
        HitData                     hitData     = new HitData(m_Data.m_FlatBaseDamage, m_Caster, m_Data.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_AttackPercent,
            PowerColor = m_Data.GenericData.PowerColor
        };
        for (int i = 0; i < enemiesHit.Count; i++)
        {
            enemiesHit[i].ReceiveHit(hitData);

            // Only enemies that survive the hit are stunned, and the stun length is
            // PowerUtil.GetEffect applied to m_StunDuration and the power colour.
            if(!enemiesHit[i].IsDead())
            {
                StunnedEffect       stunEffect     = enemiesHit[i].AddStatusEffect<StunnedEffect>(m_Data.GenericData.PowerColor);
                StatusEffectData    statusData      = new StatusEffectData();
                statusData.m_Duration = PowerUtil.GetEffect(m_Data.m_StunDuration, m_Data.GenericData.PowerColor);
                statusData.m_StatusClass = typeof(StunnedEffect);
                statusData.m_PowerColor = m_Data.GenericData.PowerColor;
                statusData.m_PowerElement = m_Data.GenericData.m_PowerElement;
                // Only enemies that actually received a StunnedEffect are tracked, because only
                // their deaths can end the power later.
                if (stunEffect != null)
                {

                    m_StunedEnemies.Add(enemiesHit[i]);
                    stunEffect.Init(statusData);
                }
            }
        }

        // With nobody stunned there is nothing to wait for, so the power ends here instead of
        // through RockThrowPower.OnHitEnemy.
        if(m_StunedEnemies.Count == 0)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_Data.GenericData.PowerID);
        }
    }

	/// <summary>
	/// Returns how many stunned enemies remain; an unknown enemy gives -1.
	/// </summary>
	public int UpdateStunedList(EnemyController aEnemy)
	{
		// The enemy is removed before counting, so the caller sees 0 exactly when the last stunned
		// enemy has just been removed.
		if(m_StunedEnemies.Contains(aEnemy))
		{
			m_StunedEnemies.Remove(aEnemy);
		}
		else
		{
			return -1;
		}

		return m_StunedEnemies.Count;
	}

	private void SetRigidBody(bool aIsKinematic)
	{
		// Kinematic and gravity are always set opposite to each other: the rock is either frozen
		// in place or falling freely.
		m_Rigidbody.isKinematic = aIsKinematic;
		m_Rigidbody.useGravity 	= !aIsKinematic;
	}
}
