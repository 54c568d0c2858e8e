/*
 * A lootable rose petal. It is kicked toward a destination by an impulse, and on its first ground
 * contact it stops and gains an aura FX timed to the power's remaining time. When looted, it
 * freezes, heals the looter and reports itself and its FX through OnCollected. KillPetal is the
 * shared shutdown that stops physics, fades the aura and unhooks the collision listener.
 */
using UnityEngine;
using BelmeZa;
using System.Collections;
using System;

public class KingsRosePetal : LootableObject
{
	#region Constants
	const float FALL_SPEED = 12.5f;
	const float DISTANCE_EPSILON = 0.5f;
	#endregion

	#region Data
	public Action OnGrounded;

	[HideInInspector]
	public System.Action<KingsRosePetal, PlayingFX> OnCollected = null;
	public CollisionSampler m_Sampler;
	public Rigidbody m_Body;
    public Collider m_Collider;
	private PlayingFX m_FX = null;
    private PlayingFX m_AuraFX = null;
	private KingsRoseData m_Data;

	private float m_HealAmount;
	#endregion

	#region Public
	public void Init(Vector3 aOrigin, Vector3 aDestination, PlayingFX aFX, KingsRoseData aData)
	{
		m_LootDistance = 2f;
		m_LifeTime = -1;
		m_TimeBeforeLootable = 1f;

		// The heal is fixed at launch from the heal percent, scaled by power color.
		m_HealAmount = PowerUtil.GetEffect(aData.m_HealPercent, aData.GenericData.PowerColor);

		m_FX = aFX;
		m_AuraFX = null;

		// Kick the petals
		m_Body.isKinematic = false;
        m_Collider.enabled = true;
        // Example: a horizontal offset of (3,0,4) with a shoot height of 1 gives (3,1,4), which
        // normalizes to about (0.59,0.20,0.78) and is then multiplied by the shoot force.
        Vector3 direction = aDestination - aOrigin;
        direction.y = aData.m_ShootHeight;
        direction.Normalize();
		m_Body.AddForce(direction * aData.m_ShootForce, ForceMode.Impulse);

		this.m_Data = aData;

		// The ground listener is attached only after the 0.25 s delay, so contact at launch is
		// ignored.
		StartCoroutine(MoveToLandingPos());
	}

	protected override void OnMagnetStart()
	{
		base.OnMagnetStart();

        if (m_AuraFX != null)
        {
            m_AuraFX.FadeAndAddToPool(1f);
        }
	}

	protected override void OnLooted(CharacterController aLootedBy, ESFX aLootSound)
	{
		base.OnLooted(aLootedBy, aLootSound);

		KillPetal();

		if(aLootedBy)
		{
			aLootedBy.DirectHeal(m_HealAmount);
		}
			
		if(OnCollected != null && m_FX)
		{
			OnCollected(this, m_FX);
		}
	}
	#endregion

	#region Private
	IEnumerator MoveToLandingPos()
	{
		// First wait a bit to avoid ground collision.
		yield return new WaitForSeconds(0.25f);

		// Kill it's velocity
		m_Sampler.OnCollisionStart += OnCollisionStart;
	}

	void OnCollisionStart(GameObject aOther)
	{
		// The null aura check makes only the first ground contact stop the petal and spawn an
		// aura.
		if(aOther.layer == LayerConstants.GROUND && m_AuraFX == null)
		{
			m_Body.velocity = Vector3.zero;
			m_Body.angularVelocity = Vector3.zero;

            // Attach it to the ground
            m_AuraFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_GroundAuraFX, transform.position, Vector3.zero, MonoSingleton<PowerActivationManager>.Instance.RemainingTime + m_Data.m_WaitingTimeFadeParticules, "Power", MonoSingleton<PowerActivationManager>.Instance.RemainingTime, false, false);
            
            // Parented to the petal so the aura moves with it.
            m_AuraFX.SetParent(transform);
        }
    }

	public void KillPetal()
	{
        m_Body.velocity = Vector3.zero;
        m_Body.angularVelocity = Vector3.zero;
        m_Body.isKinematic = true;
        m_Collider.enabled = false;

        if (m_AuraFX != null)
        {
            m_AuraFX.FadeAndAddToPool(1f);
        }

        // Unhooked here, so a frozen or looted petal no longer reacts to ground hits.
        m_Sampler.OnCollisionStart -= OnCollisionStart;
	}

	#endregion
}
