/*
 * Drives one pooled sword projectile. Init sets up a damage-over-time zone and pushes the sword
 * outward with an impulse, and it attaches a swirl FX. It then starts WaitAndComeBack, which
 * waits, starts the loop sound and lerps the sword back toward its target. While the sword flies
 * outward, hitting the arena limit stops it. During the return, Update sends the sword to the pool
 * once it is close enough. OnEnterPool undoes everything Init set up, so the same object can be
 * initialised again.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class SwordBehaviorSword : MonoBehaviour, IPoolableObject
{
    #region public attributes
    public Rigidbody m_Body = null;

    public CollisionSampler m_Sampler = null;

    public EffectZone m_Zone = null;

    public float m_ColliderSize = 2.8f;
    #endregion

    #region private attributes
    private DamageOverTimeData m_DOTData = null;

    private SwordBehaviorData m_Data = null;

	private Vector3 m_Direction;

	private Transform m_Target;

    private PlayingFX m_SwirlFX = null;

    private const string LOOP_SFX = "SwordBehavior_Loop";
    private const string HIT_SFX = "SwordBehavior_Loop";

    private Animator m_Animator;

    private AudioObject m_LoopSFX = null;
    private PlayingFX m_HitFX = null;

	/// <summary>
	/// True only during the return lerp; it disables the arena-limit stop and enables the distance
	/// check in Update.
	/// </summary>
	private bool m_IsComingBack = false;

	/// <summary>
	/// Together with m_IsComingBack, gates Update; it is cleared once the sword has been pooled so
	/// the pooling runs only once.
	/// </summary>
	private bool m_IsUpdating = false;

	#endregion

	public void Init(SwordBehaviorData aData, Vector3 aDirection, HitData aHtData, Transform aTarget, GenericPowerData m_PowerData)
    {
        this.m_Data = aData;
        this.m_Direction = aDirection;
		this.m_Target = aTarget;

        this.m_Animator = this.GetComponentInChildren<Animator>();
        m_Animator.SetTrigger("DirectSpin");

        m_IsComingBack = false;
		m_Zone.enabled = true;
		m_IsUpdating = false;

        // This HitData is the instance shared by every sword of the ring, so this assignment
        // affects them all.
        aHtData.HitSoundName = LOOP_SFX;
        m_DOTData = new DamageOverTimeData
        {
            m_HitData = aHtData,
            HitFrequency = m_Data.m_TickFrequency,
            m_Caster = m_Data.m_Caster,
            m_PowerColor = m_PowerData.PowerColor,
            m_PowerElement = m_PowerData.m_PowerElement,
            m_StatusEffectFX = m_Data.m_HitFX,
            m_PoolName = EPool.Power,
            m_StatusClass = typeof(DamageOverTimeEffect),
        };

        // Registers the damage-over-time status on the zone. The zone was enabled above and stays
        // enabled until OnEnterPool.
        m_Zone.AddStatus(m_DOTData);

		m_Sampler.OnCollisionStart += OnCollisionStart;
		// Set only after the collision handler is attached.
		m_IsUpdating = true;

        // The impulse has magnitude spawn radius times sword speed, because the direction is not
        // normalised.
        m_Body.AddForce(m_Direction * m_Data.m_SwordSpeed, ForceMode.Impulse);
        
        m_SwirlFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SwirlFX, this.transform.position, Vector3.zero, -1, EPool.Power);
        // Parented so the swirl follows the sword. It is released in OnEnterPool.
        m_SwirlFX.transform.SetParent(this.transform);

		// Started by name, so StopAllCoroutines in OnEnterPool also ends it.
		StartCoroutine("WaitAndComeBack");
	}

	#region WaitAndComeBack
	IEnumerator WaitAndComeBack()
	{
		yield return new WaitForSeconds(0.5f);

        // Play the loop sound at the sword position
        m_LoopSFX = GameAudioManager.Instance.Play3DSound(LOOP_SFX, this.transform.position);
        if (m_LoopSFX != null)
        {
            // Clears the reference when the sound finishes, so OnEnterPool does not fade a sound
            // that has already ended.
            m_LoopSFX.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                this.m_LoopSFX = null;
            });
        }

		// The two waits add up to m_ComeBackDelay in total, for example 3 s by default.
		yield return new WaitForSeconds(m_Data.m_ComeBackDelay - 0.5f);

		m_IsComingBack = true;

		float distance = Vector3.Distance(this.m_Target.position, this.transform.position);
		Vector3 basePos = this.transform.position;

		// speedRatio works out to 1 / m_ComeBackTime, so the lerp fraction reaches 1 after
		// m_ComeBackTime seconds whatever the distance. With the default this is 6 s.
		float speed = distance/m_Data.m_ComeBackTime;
		float speedRatio = speed/distance;

		float distanceTraveled = 0f;

		while (distanceTraveled < 1f)
		{
			distanceTraveled += Time.deltaTime * speedRatio;
			// Lerps toward the target's current position, so the path bends as the target moves.
			this.transform.position = Vector3.Lerp(basePos, this.m_Target.position , distanceTraveled);
			yield return null;
		}
	}
	#endregion

    private void OnCollisionStart(GameObject aOther)
    {
		// Only while flying outward: touching the arena limit zeroes the velocity, leaving the
		// sword parked at the edge.
		if (!m_IsComingBack)
		{
		    int layer = aOther.layer;

			if (layer == LayerConstants.ARENA_LIMIT)
			{
                ResetRigidBody();
			}	
		}
    }

    private void Update()
    {
        // Does nothing until the return phase has started.
        if (!m_IsUpdating || !m_IsComingBack)
        {
            return;
        }

        // Within 2.8 units of the target, the sword stops, unsubscribes and returns its own
        // PlayingFX to the pool.
        if (Vector3.Distance(this.m_Target.position, this.transform.position) <= 2.8f)
        {
            this.m_Sampler.OnCollisionStart -= OnCollisionStart;
            this.ResetRigidBody();

            // add to pool
            PlayingFX lFx = this.GetComponent<PlayingFX>();
            if (lFx != null)
            {
                lFx.AddToPool();
                lFx = null;
            }

            m_IsUpdating = false;
        }
    }

    #region rigidbody
    private void ResetRigidBody()
    {
        m_Body.velocity = Vector3.zero;
		m_Body.angularVelocity = Vector3.zero;
    }
    #endregion

    #region IPoolableObject
    public void OnEnterPool()
    {
        // Ends WaitAndComeBack, so a pooled sword never resumes its return lerp.
        StopAllCoroutines();
		m_IsUpdating = false;
   
        // Fade out the loop sound
        if (m_LoopSFX != null)
        {
            m_LoopSFX.FadeOut(1f);
        }

        if (m_HitFX != null)
        {
            m_HitFX.AddToPool();
            m_HitFX = null;
        }

        if (m_SwirlFX != null)
        {
            m_SwirlFX.AddToPool();
            m_SwirlFX = null;
        }

		m_IsComingBack = false;
		m_Sampler.OnCollisionStart -= OnCollisionStart;
		// Disabled so the damage-over-time zone does not affect anything while the sword sits in
		// the pool.
		m_Zone.enabled = false;
        ResetRigidBody();
    }
 
    public void OnExitPool()
    {
    }
    #endregion
}
