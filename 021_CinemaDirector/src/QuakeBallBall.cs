/*
 * Pooled physics ball for the quake ball power. Init caches the data, the camera and the caster
 * and sets the hit budget. StartMoving turns physics on and launches the ball along its forward
 * axis. Each collision re-aims and re-launches it. An enemy takes a hit, gets cracks and camera
 * shake, and uses up one hit. Other non-ground surfaces send the ball toward the closest enemy.
 * The first ground contact only spawns smoke. Once the budget is spent, OnLifeCompleted fires. The
 * pool hooks turn physics off and release FX.
 */
using UnityEngine;
using System;
using BelmeZa;

public class QuakeBallBall : MonoBehaviour,IPoolableObject
{
    /// <summary>
    /// Height forced on the ball by StartMoving unless the caller keeps its own.
    /// </summary>
    private const float DEFAULT_Y = 0.5f;

    /// <summary>
    /// Fires on every enemy hit once the count is zero or below, so a handler meant to run once
    /// must unsubscribe, as QuakeBallPower's does.
    /// </summary>
    public System.Action	OnLifeCompleted;

    private QuakeBallData   m_TypedPowerData                        = null;
    public Rigidbody		m_Rigidbody                             = null;
    public Collider         m_Collider                              = null;

    private CombatCamera    m_Cam                                   = null;
    private CamShake        m_CamShake                              = default(CamShake);
    private CharacterController m_Caster                            = null;
    private Transform		m_CasterTransform                       = null;

    /// <summary>
    /// Counts down from m_BallHitCount. With the default 5, the event fires on the fifth enemy hit.
    /// </summary>
    private int             m_CurrentHitCount                       = 0;
    private PlayingFX       m_HitFX                                 = null;
    private PlayingFX       m_SmokeFX                               = null;
    /// <summary>
    /// Limits smoke to the first ground contact per pool cycle. OnEnterPool resets it.
    /// </summary>
    private bool            m_FirstTimeBallTouch                    = false;

    /// <summary>
    /// Must run before StartMoving, which reads m_TypedPowerData.
    /// </summary>
    public virtual void Init(QuakeBallData aTypedPowerData, CharacterController aCaster)
    {
        m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
        m_CamShake = aTypedPowerData.m_CamShake;
        m_TypedPowerData = aTypedPowerData;
        m_CurrentHitCount = m_TypedPowerData.m_BallHitCount;
        m_Caster = aCaster;
        m_CasterTransform = aCaster.transform;
    }

    public void StartMoving(bool aOverrideDefaultY = false)
    {
        if (!aOverrideDefaultY)
        {
            this.transform.position = new Vector3(this.transform.position.x, DEFAULT_Y,
                                              this.transform.position.z);
        }

        IsCollisionCollider(true);
        AddForwardForce(m_TypedPowerData.m_BallStartingForce);
    }

    /// <summary>
    /// The hit sound at the end plays for every collision branch, ground included.
    /// </summary>
    private void OnCollisionEnter(Collision a_Collision)
    {
        if (a_Collision.gameObject.layer == LayerConstants.ENEMY)
        {
            AddHitData(a_Collision.gameObject.GetComponent<CharacterController>());

            // Faces a point m_BallLookAtDistance (default 5) units out along the contact normal,
            // so the next impulse sends the ball away from the enemy.
            this.transform.LookAt(a_Collision.contacts[0].point +
                                  a_Collision.contacts[0].normal *
                                  m_TypedPowerData.m_BallLookAtDistance);

            AddForwardForce(m_TypedPowerData.m_BallStartingForce);

            ShowCracks(a_Collision.gameObject.layer);

            // The budget drops only on enemy hits, not on walls, the player or the ground.
            m_CurrentHitCount--;

            if (m_CurrentHitCount <= 0)
            {
                if (this.OnLifeCompleted != null)
                {
                    this.OnLifeCompleted();
                }
            }
        }
		else if (a_Collision.gameObject.layer != LayerConstants.GROUND)
        {
			// The range is taken as degrees and converted to radians. The default −10..10 gives
			// about −0.17..0.17, added to the normal's x and z.
			Vector3 randomDirection = new Vector3 (Mathf.Deg2Rad * UnityEngine.Random.Range (m_TypedPowerData.m_BallMinRandom, m_TypedPowerData.m_BallMaxRandom), 0, Mathf.Deg2Rad * UnityEngine.Random.Range (m_TypedPowerData.m_BallMinRandom, m_TypedPowerData.m_BallMaxRandom));

			// Aims at the closest enemy when one exists. The jittered bounce point is used only
			// when none does.
			TargetRandomEnemy (a_Collision.contacts [0].point +
			                   (a_Collision.contacts [0].normal + randomDirection) *
			                   m_TypedPowerData.m_BallLookAtDistance);

			// On the knight layer the stronger player force (default 20 against 15) is used when
			// m_UsePlayerInteraction is set.
			if (a_Collision.gameObject.layer == LayerConstants.KNIGHT)
            {
                if (m_TypedPowerData.m_UsePlayerInteraction)
                {
                    AddForwardForce(m_TypedPowerData.m_BallStartingForcePlayer);
                }
                else
                {
                    AddForwardForce(m_TypedPowerData.m_BallStartingForce);
                }
            }
            else
            {
                AddForwardForce(m_TypedPowerData.m_BallStartingForce);
            }
        }
        else
        {
            // Ground contact neither re-aims nor re-launches, so gravity and the current velocity
            // carry on.
            TouchGround();
        }

        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_BallHitSfxLinkage, m_CasterTransform);
    }

    private void ShowCracks(int aCollideWithLayer)
    {
        // With no crack FX set, the crack sound and camera shake are skipped too.
        if (RData.IsNullOrEmpty(m_TypedPowerData.m_CrackFX))
        {
            return;
        }

        m_HitFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_CrackFX,
                                                           this.transform.position, Vector3.zero, 2.0f, "Power", -1.0f, false, false);

        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_CrackAppearSfxLinkage);

        AddCameraShake();
    }

    private void AddCameraShake()
    {
        if (m_Cam != null)
        {
            m_Cam.AddCameraShake(m_CamShake);
        }
    }

    private void TouchGround()
    {
        if (!m_FirstTimeBallTouch)
        {
            m_FirstTimeBallTouch = true;

            if(BelmeZa.RData.IsNullOrEmpty(m_TypedPowerData.m_SmokeFX))
                return;

            m_SmokeFX = BelmeZa.MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_SmokeFX, this.transform.position, Vector3.zero, 2.0f, "Power", -1.0f, false, false);
        }
    }

    private void StopVelocity()
    {
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;
    }

    /// <summary>
    /// Velocity is zeroed first, so speed after each bounce comes from this impulse alone. For
    /// example, a force of 15 on a 1 kg body gives 15 units/s.
    /// </summary>
    private void AddForwardForce(float a_Force)
    {
        StopVelocity();
        m_Rigidbody.AddForce(this.transform.forward * a_Force, ForceMode.Impulse);
    }

    private void TargetRandomEnemy(Vector3 a_DefaultVector)
    {
		CharacterController enemy = CombatEnemyUtil.GetClosestEnemy (transform.position, null, true);

		if (enemy != null)
        {
			transform.LookAt (enemy.transform.position);
        }
        else
        {
            this.transform.LookAt(a_DefaultVector);
        }
    }

    /// <summary>
    /// Ignores objects on the enemy layer that have no CharacterController. Damage is the flat
    /// amount plus m_RatioDamage times attack power.
    /// </summary>
    private void AddHitData(CharacterController a_CharacterController)
    {
        if (a_CharacterController == null)
        {
            return;
        }

		HitData hitData = new HitData(m_TypedPowerData.m_FlatDamage, m_Caster, m_TypedPowerData.GenericData.m_PowerElement)
        {
			AttackPowerPercent = m_TypedPowerData.m_RatioDamage,
			PowerColor = m_TypedPowerData.GenericData.PowerColor,
			HitFX = m_TypedPowerData.m_HitFx,
			FxPoolName = "Power"
		};
		
		a_CharacterController.ReceiveHit(hitData);
    }

    /// <summary>
    /// A ball leaving the pool starts with physics off until StartMoving enables it.
    /// </summary>
    public void OnExitPool()
    {
        IsCollisionCollider(false);
    }

    public void OnEnterPool()
    {
        if (m_Cam != null)
        {
            m_Cam.StopCamShake();
        }

        IsCollisionCollider(false);

        if (m_HitFX != null)
        {
            m_HitFX.Stop();
            m_HitFX = null;
        }

        if (m_SmokeFX != null)
        {
            m_SmokeFX.AddToPool();
            m_SmokeFX = null;
        }

        m_FirstTimeBallTouch = false;
    }

    /// <summary>
    /// True enables gravity, dynamic simulation and the collider. False clears both velocities
    /// before turning the body kinematic and disabling the collider.
    /// </summary>
    public void IsCollisionCollider(bool a_IsCollisionCollider)
    {
        if (!a_IsCollisionCollider)
        {
            StopVelocity();
        }

        m_Rigidbody.useGravity = a_IsCollisionCollider;
        m_Rigidbody.isKinematic = !a_IsCollisionCollider;
        m_Collider.enabled = a_IsCollisionCollider;
    }
}
