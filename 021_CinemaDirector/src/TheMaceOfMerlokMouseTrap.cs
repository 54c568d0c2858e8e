/*
 * Drives one trap in the final stage. It falls under gravity and freezes when it touches ground.
 * On the first enemy contact after that, it hits every targetable enemy in a radius, then
 * dissolves its materials and hands its PlayingFX parent back to the pool. Init must run before
 * use. It resets the flags, the animation and the impact effect, so a reused instance starts over.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class TheMaceOfMerlokMouseTrap : MonoBehaviour 
{
	public Animation m_Animation;
	public GameObject m_ImpactFX;
	
    private Rigidbody m_Rigidbody;
    private Collider m_Collider;

    private HitData m_HitData;

	private TheMaceOfMerlokData m_Data;
	private CharacterController m_Caster;

	private Renderer[] m_Renderers;
	
	private bool m_TouchedGround = false;
	private bool m_IsDissolved = false;

	public void Init(TheMaceOfMerlokData aData, CharacterController aKnight, int aIndex)
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Collider = GetComponent<Collider>();
        m_Collider.enabled = true;

        // Starts non-kinematic with gravity on, so the trap drops from the height it was spawned
        // at.
        SetRigidBody(false);

        m_Data = aData;
        m_Caster = aKnight;

		m_Animation.Stop();
		m_ImpactFX.SetActive(false);
        m_TouchedGround = false;
		m_IsDissolved = false;

		InitEffect(aData, aKnight);
		InitRenderers();
	}

    private void InitEffect(TheMaceOfMerlokData aData, CharacterController aKnight)
    {
        // Built once per Init and reused for every enemy the trap hits.
        m_HitData = new HitData(aData.m_FlatBaseDamage, m_Caster, m_Data.GenericData.m_PowerElement)
        {
            AttackPowerPercent = aData.m_TrapAPRatio,
            PowerColor = m_Data.GenericData.PowerColor
        };
    }

	private void OnTriggerEnter(Collider aCol)
	{
		// The terrain mask is checked first; that touch freezes the trap and arms it for enemy
		// contact.
		if ((1 << aCol.gameObject.layer & (int)LayerMaskConstants.GROUND) != 0)
		{
			// First touch
			SetRigidBody(true);
			// The impact effect appears on landing, before any enemy is involved.
			m_ImpactFX.SetActive(true);
			m_TouchedGround = true;
		}
		else if (m_TouchedGround && (1 << aCol.gameObject.layer & (int)LayerMaskConstants.ENEMY) != 0)
		{
			// The collider that triggered this only starts the hit. Damage goes to every enemy
			// within m_Radius of the trap, not just the one touching it.
			List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(transform.position,
				m_Data.m_Radius, null, (int)LayerMaskConstants.ENEMY);

			for(int i = 0; i < enemies.Count; i++)
			{
				if (enemies[i] != null)
				{
					if (enemies[i].IsTargetable())
					{
						MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("AttackHit_SFX", aCol.transform);

						m_Animation.Play();
						enemies[i].ReceiveHit(m_HitData);
						MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ImpactFX, aCol.transform.position, Vector3.zero, 1.5f, "Power", -1f, false, false);
					}
				}
			}

			// Turning the collider off means the trap goes off at most once per Init.
			m_Collider.enabled = false;
			StartCoroutine(Dissolve());
		}
	}
	
	private void SetRigidBody(bool aIsKinematic)
	{
		m_Rigidbody.isKinematic = aIsKinematic;
		m_Rigidbody.useGravity = !aIsKinematic;
	}
	
	public IEnumerator Dissolve()
	{
		// The dissolve starts only after m_DelayToFadeTrap, so the snap animation and impact show
		// first.
		yield return new WaitForSeconds(m_Data.m_DelayToFadeTrap);
		m_IsDissolved = true;
		
		MonoSingleton<FXManager>.Instance.StopParticleEmitters(gameObject);
		
		float dissolve = 1.0f;
		
		// The value falls by elapsed time from 1 to below -1, so the fade takes about two seconds
		// whatever the frame rate.
		while(dissolve > -1)
		{
			dissolve -= Time.deltaTime;
			
			for(int i = 0; i < m_Renderers.Length; i++)
			{
				Material[] mats = m_Renderers[i].materials;
				for(int j = 0; j < mats.Length; j++)
				{
					mats[j].SetFloat("_Dissolve", dissolve);
				}
			}
			
			yield return null;
		}
		
		AddToPool();
	}
	
	private void InitRenderers()
	{
		m_Renderers = GetComponentsInChildren<Renderer>();
		for(int i = 0; i < m_Renderers.Length; i++)
		{
			Material[] mats = m_Renderers[i].materials;
			for(int j = 0; j < mats.Length; j++)
			{
				// Setting every material to 1 gives the dissolve loop a fixed starting point.
				mats[j].SetFloat("_Dissolve", 1.0f);
			}
		}
	}
	
	public void AddToPool()
	{
		PlayingFX playingFX = GetComponentInParent<PlayingFX>();
		// If there is no PlayingFX parent, nothing happens and the object stays where it is.
		if(playingFX != null)
		{
			playingFX.AddToPool();
		}
	}
	
	public bool IsDissolved()
	{
		return m_IsDissolved;
	}
}
