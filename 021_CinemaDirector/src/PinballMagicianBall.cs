/*
 * Drives a pooled physics ball that bounces between enemies. Init sets the data, the caster and
 * the hit budget. StartMoving turns physics on and fires a forward impulse. On each collision the
 * ball picks a new heading and is launched again. An enemy hit deals damage, shows cracks and uses
 * up one hit, and OnLifeCompleted fires once the budget is spent. Other surfaces send it toward
 * the closest enemy. The ground only triggers a smoke effect the first time. The pool hooks turn
 * physics off and stop the tracked effects.
 */
using BelmeZa;
using UnityEngine;

public class PinballMagicianBall : UnityBehaviour, IPoolableObject
{
	/// <summary>
	/// Height the ball is placed at when it starts moving, and again after its first landing smoke.
	/// </summary>
	private const float DEFAULT_Y = 0.7f;

	/// <summary>
	/// Raised after an enemy hit once the hit count is zero or below, and again on each later enemy
	/// hit while a handler stays subscribed.
	/// </summary>
	public System.Action OnLifeCompleted;

	private PinballMagicianData m_TypedPowerData;
	public Rigidbody m_Rigidbody;
	public Collider m_Collider;
	private CharacterController m_Caster;
	private Transform m_CasterTransform;
	/// <summary>
	/// Hits left before the ball's life ends, reset from m_BallHitCount in Init; with the default
	/// 10, the tenth enemy hit brings it to 0.
	/// </summary>
	private int m_CurrentHitCount;
	private PlayingFX m_HitFX;
	private PlayingFX m_SmokeFX;
	/// <summary>
	/// Limits the smoke effect to one per pool cycle; OnEnterPool clears it.
	/// </summary>
	private bool m_FirstTimeBallTouch;

	/// <summary>
	/// Must run before StartMoving or any collision, since both read m_TypedPowerData.
	/// </summary>
	public void Init(PinballMagicianData aTypedPowerData, CharacterController aCaster)
	{
		m_TypedPowerData = aTypedPowerData;
		m_CurrentHitCount = m_TypedPowerData.m_BallHitCount;
		m_Caster = aCaster;
		m_CasterTransform = aCaster.transform;
	}
	
	public void StartMoving(bool aOverrideDefaultY = false)
	{
		if(aOverrideDefaultY == false)
		{
			transform.position = new Vector3(transform.position.x,DEFAULT_Y, transform.position.z);
		}
		// Physics is switched on (gravity, non-kinematic, collider) before the impulse, so the
		// force actually moves the body.
		IsCollisionCollider(true);

		AddForwardForce(m_TypedPowerData.m_BallStartingForce);
	}

	private void OnCollisionEnter(Collision a_Collision)
	{
		if(a_Collision.gameObject.layer == LayerConstants.ENEMY)
		{
			AddHitData(a_Collision.gameObject.GetComponent<CharacterController>());
			// Aims at a point m_BallLookAtDistance past the contact along the surface normal, so
			// the impulse sends the ball away from the enemy; with 5, the aim is contact plus
			// normal times 5.
			transform.LookAt(a_Collision.contacts[0].point + (a_Collision.contacts[0].normal * m_TypedPowerData.m_BallLookAtDistance));
			AddForwardForce(m_TypedPowerData.m_BallStartingForce);
			
			ShowCracks(a_Collision.gameObject.layer);
			m_CurrentHitCount--;

			if(m_CurrentHitCount <= 0 && OnLifeCompleted != null)
			{
				OnLifeCompleted();
			}
		}
		else if(a_Collision.gameObject.layer != LayerConstants.GROUND)
		{
			// The jitter is drawn in degrees and converted to radians before it is added to the
			// normal; a draw of 10 becomes about 0.17 on that axis.
			Vector3 randomVector = new Vector3(Mathf.Deg2Rad * Random.Range(m_TypedPowerData.m_BallMinRandom, m_TypedPowerData.m_BallMaxRandom), 0.0f, Mathf.Deg2Rad * Random.Range(m_TypedPowerData.m_BallMinRandom, m_TypedPowerData.m_BallMaxRandom));
			// The closest enemy wins, and the jittered bounce point is used only when there is
			// none.
			TargetRandomEnemy(a_Collision.contacts[0].point + ((a_Collision.contacts[0].normal + (randomVector)) * m_TypedPowerData.m_BallLookAtDistance));
			if(a_Collision.gameObject.layer == LayerConstants.KNIGHT)
			{
				AddForwardForce(m_TypedPowerData.m_BallStartingForce);
			}
			else
			{
				AddForwardForce(m_TypedPowerData.m_BallStartingForce);
			}
		}
		else
		{
			
			// Ground contacts leave heading and speed unchanged.
			TouchGround();
		}
		
		// The hit sound plays on every collision, ground included, attached to the caster.
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_BallHitSfxLinkage, m_CasterTransform);
	}
	
	private void ShowCracks(int aCollideWithLayer)
	{
		// An empty crack reference skips both the crack effect and its sound.
		if(RData.IsNullOrEmpty(m_TypedPowerData.m_CrackFx))
		{
			return;
		}
		
		m_HitFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_CrackFx, transform.position, Vector3.zero, 0f, "Power");
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_CrackAppearSfxLinkage);
	}
	
	private void TouchGround()
	{
		// The flag is set before the empty check, so with no smoke effect the first touch is still
		// used up and the height is not reset.
		if(!m_FirstTimeBallTouch)
		{
			m_FirstTimeBallTouch = true;
			if(RData.IsNullOrEmpty(m_TypedPowerData.m_SmokeFx))
			{
				return;
			}
			
			m_SmokeFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedPowerData.m_SmokeFx, transform.position, Vector3.zero, 0f, "Power");
			transform.position = new Vector3(transform.position.x,DEFAULT_Y, transform.position.z);
		}
	}

	private void StopVelocity()
	{
		m_Rigidbody.velocity = Vector3.zero;
		m_Rigidbody.angularVelocity = Vector3.zero;
	}

	/// <summary>
	/// Motion is zeroed before each impulse, so every launch gives the same speed instead of adding
	/// to the old one.
	/// </summary>
	private void AddForwardForce(float a_Force)
	{
		StopVelocity();
		m_Rigidbody.AddForce(transform.forward * a_Force, ForceMode.Impulse);
	}

	private void TargetRandomEnemy(Vector3 a_DefaultVector)
	{
		// The search starts from the ball, not the caster; a null result falls back to the given
		// point.
		CharacterController characterController = CombatEnemyUtil.GetClosestEnemy(transform.position);

		transform.LookAt(characterController != null ? characterController.transform.position : a_DefaultVector);
	}
	
	/// <summary>
	/// An enemy-layer object without a CharacterController takes no damage, though the ball still
	/// bounces and counts the hit.
	/// </summary>
	private void AddHitData(CharacterController a_CharacterController)
	{
		if(a_CharacterController == null)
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
	/// Physics stays off after leaving the pool until StartMoving turns it back on.
	/// </summary>
	public void OnExitPool()
	{
		IsCollisionCollider(false);
	}

	public void OnEnterPool()
	{
		IsCollisionCollider(false);

		// Only the most recent crack effect and the smoke effect are held, and they are stopped
		// and released here.
		if(m_HitFX != null)
		{
			m_HitFX.Stop();
			m_HitFX = null;
		}
		if(m_SmokeFX != null)
		{
			m_SmokeFX.Stop();
			m_SmokeFX = null;
		}
        
		m_FirstTimeBallTouch = false;
	}

	/// <summary>
	/// One switch sets gravity, kinematic state and the collider together; switching off zeroes
	/// motion first.
	/// </summary>
	public void IsCollisionCollider(bool a_IsCollisionCollider)
	{
		if(!a_IsCollisionCollider)
		{
			StopVelocity();
		}
		m_Rigidbody.useGravity = a_IsCollisionCollider;
		m_Rigidbody.isKinematic = !a_IsCollisionCollider;
		m_Collider.enabled = a_IsCollisionCollider;
	}
}
