/*
 * Moves one pooled snake in a straight line from the den toward a target point and hits each
 * opposing character it touches, at most once each. Init sets everything up, and Update then
 * slides the snake forward each frame. The FailSafe coroutine buries it and returns it to the pool
 * after a fixed time. When the caster is the knight, the first hit also sends a healing particle
 * back to the caster. OnEnterPool clears the per-use state so the same object can be given a fresh
 * Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class HorribleHungerSnake : MonoBehaviour, IPoolableObject
{
	public CollisionSampler m_Sampler;

	private const float DISTANCE_TO_TARGET   = 50;
	private const float HEAL_PARTICLE_LIFETIME = 2;

	private HitData                           m_HitData;
	private bool                              m_CanUpdate;
	private Vector3                           m_Target;
	private Animator                          m_Animator;
	private HorribleHungerData                m_Data;
	private CharacterController               m_Caster;
	private List<CharacterController>         m_HittedEnemies;
	private FollowParticle.Param              m_FollowParticleParams;

	public void Init(HitData aHitData, Vector3 aTarget, HorribleHungerData aData) 
	{
		m_Data                 = aData;
		m_HitData              = aHitData;
		m_Target               = aTarget;
		// The target is kept at the snake's own height, so LookAt turns the snake only
		// horizontally.
		m_Target.y             = transform.position.y;
		m_Caster               = m_HitData.Hitter;
		m_CanUpdate            = true;
		m_HittedEnemies        = new List<CharacterController>();

		m_Animator             = GetComponentInChildren<Animator>();
		// The sampler reacts only to the side opposing the caster, as a single-bit layer mask.
		m_Sampler.m_LayerMask  = 1 << (m_Caster.IsKnight() ? LayerConstants.ENEMY : LayerConstants.KNIGHT);

		HealEffectData l_HealData = new HealEffectData(PowerUtil.GetEffect(m_Data.m_HealPercent, m_Data.GenericData.PowerColor));
		m_FollowParticleParams    = new FollowParticle.Param
		{
			m_HealData             = l_HealData,
			m_TargetToHeal         = m_Caster,
			m_Target               = m_Caster.VisualTransform,
			m_MaxDistanceToFade    = m_Data.m_ParticleArrivalDistance,
			m_PoolDelay            = 0.25f
		};

		// OnEnterPool removes this subscription again, so each reuse of the snake from the pool
		// subscribes just once.
		m_Sampler.OnCollisionStart += OnCollisionStart;

		transform.LookAt(m_Target);

		StartCoroutine("FailSafe");
	}

	void Update()
	{
		if(!m_CanUpdate)
		{
			return;
		}

		// The aim point is always 50 units ahead along the snake's facing, so the snake keeps
		// going past m_Target at m_SnakeSpeed units per second. For example, at speed 50 and a
		// 0.02 s frame it moves 1 unit.
		transform.position = Vector3.MoveTowards(transform.position, transform.forward * DISTANCE_TO_TARGET + transform.position, Time.deltaTime * m_Data.m_SnakeSpeed);
	}	

	IEnumerator FailSafe()
	{
		yield return new WaitForSeconds(m_Data.m_SnakeFailSafeTime);
		// Unsubscribing first means the snake can no longer hit anything while it plays the bury
		// animation.
		m_Sampler.OnCollisionStart -= OnCollisionStart;
		m_Animator.SetTrigger("Burry");
		yield return new WaitForSeconds(0.5f);
		PlayingFX fx = GetComponent<PlayingFX>();
		if(fx != null)
		{
			fx.AddToPool();
			fx = null;
		}
	}

    private void OnCollisionStart(GameObject aOther)
    {
      CharacterController controller = aOther.GetComponent<CharacterController>();
      if(   controller != null && controller.IsTargetable()
         && !m_HittedEnemies.Contains(controller) )
      {
		  controller.ReceiveHit(m_HitData);
		  // Only the knight heals, and only on the snake's first hit, so each snake heals at most
		  // once.
		  if(m_Caster.IsKnight() && m_HittedEnemies.Count == 0)
		  {
			PlayingFX l_FX = FXManager.Instance.PlayFX(m_Data.m_HealPArticleFX, 
									 controller.Position, Vector3.zero, HEAL_PARTICLE_LIFETIME,
									 "Power", -1, false, false);		
			FollowParticle l_Particle = l_FX.GetComponentInChildren<FollowParticle>();										 
			// The healing particle starts from the snake's current position and flies to the
			// caster's visual transform.
			m_FollowParticleParams.m_StartingPoint = transform.position;
			l_Particle.Init(m_FollowParticleParams, l_FX);
		  }
		  m_HittedEnemies.Add(controller);
      }
    }

	public void OnEnterPool()
	{		
		// The hit list is cleared here and rebuilt in Init, so no hit record carries over between
		// uses.
		StopAllCoroutines();
		m_Sampler.OnCollisionStart -= OnCollisionStart;
		m_HittedEnemies.Clear();
	}

	public void OnExitPool()
	{
	}
}
