/*
 * Moves a little fish toward a target each frame at a speed shaped by a curve over distance. It
 * steers a puddle particle trail to match the fish's heading. A material dissolve runs once
 * DissolveStart raises OnDissolveStart and sets the dissolving flag. OnEnable resets position,
 * timers and material so a pooled fish starts fresh after Start has run once.
 */
using UnityEngine;
using System.Collections;

public class FishFollower : MonoBehaviour
{
    public Transform m_TargetToFollow;
    public AnimationCurve m_FollowSpeedCurve;
    public float m_BaseSpeed;
    public float m_MinDistance;
    public float m_MaxDistance;
	public Renderer m_Renderer;
    
    /// <summary>
    /// Setting this true triggers the death animation on the next Update, after which it is reset
    /// to false.
    /// </summary>
    public bool m_DiePlease = false;

    [HideInInspector]
    public bool m_IsFishDissolving = false;
    /// <summary>
    /// Both events start with empty handlers, so they can be raised without a null check.
    /// </summary>
    public event System.Action<FishFollower> OnDissolveStart = a => { };
    public event System.Action<FishFollower> OnDissolveEnd = a => { };
	public float m_DissolveDuration = 1.0f; // Normal Time

    public ParticleSystem m_PuddleParticleSystem;
    /// <summary>
    /// The module is fetched once in Start; assigning its x, y and z curves in Update writes
    /// through to the particle system.
    /// </summary>
    private ParticleSystem.VelocityOverLifetimeModule m_PuddleVelocityModule;
    private Vector3 m_PuddleDirection = Vector3.zero;
    private ParticleSystem.MinMaxCurve m_PuddleX = new ParticleSystem.MinMaxCurve();
    private ParticleSystem.MinMaxCurve m_PuddleY = new ParticleSystem.MinMaxCurve();
    private ParticleSystem.MinMaxCurve m_PuddleZ = new ParticleSystem.MinMaxCurve();

	private Animation m_Animation;
	private float m_ElapsedTime;

	private bool m_Started;

    void Start()
    {
        m_Animation = GetComponent<Animation>();
        m_PuddleVelocityModule = m_PuddleParticleSystem.velocityOverLifetime;
		StartCoroutine("WaitAndStartAnimation");
		// Unity calls OnEnable before the first Start, so the flag stops OnEnable from resetting
		// before m_Animation is fetched.
		m_Started = true;
    }

	void OnEnable()
	{
		if(!m_Started) { return; }
		StopAllCoroutines();
		StartCoroutine("WaitAndStartAnimation");
		m_ElapsedTime = 0.0f;
		m_IsFishDissolving = false;
		// A dissolve value of 1 is the start of the 1 to -1 lerp in Update, meaning fully visible.
		m_Renderer.material.SetFloat("_Dissolve", 1.0f);
		transform.localPosition = Vector3.zero;
	}

    void Update()
    {
        if (m_DiePlease)
        {
            DieLittleFish();
            m_DiePlease = false;
        }
        
        if (m_TargetToFollow == null)
            return;

        transform.LookAt(m_TargetToFollow);

        var distanceSquared = (m_TargetToFollow.position - transform.position).sqrMagnitude;

        float curveMultiplier = 0.0f;
        // Inside the minimum distance the multiplier is 0, so the fish stops and its puddle trail
        // goes still.
        if (distanceSquared < m_MinDistance * m_MinDistance)
        {
            curveMultiplier = 0.0f;
        }

        else
        {
            // The curve is sampled at a ratio of squared distances. With a max of 3, a distance of
            // 3 gives 1 and a distance of 1.5 gives 0.25. Distances beyond the max give values
            // above 1.
            curveMultiplier = m_FollowSpeedCurve.Evaluate(distanceSquared / (m_MaxDistance * m_MaxDistance));
        }
        
        // MoveTowards never overshoots the target, even with a large step.
        transform.position = Vector3.MoveTowards(transform.position, m_TargetToFollow.position, m_BaseSpeed * curveMultiplier * Time.deltaTime);
        
        if (m_PuddleParticleSystem != null)
        {
            // The particle system's rotation is held at identity so its velocity axes are world
            // axes.
            m_PuddleParticleSystem.transform.rotation = Quaternion.identity;

            m_PuddleDirection = transform.forward * curveMultiplier;

            // X and Z are negated so particles drift opposite the fish's heading, scaled by its
            // current speed multiplier, while Y keeps its sign.
            m_PuddleX.constantMax = -m_PuddleDirection.x;
            m_PuddleY.constantMax = m_PuddleDirection.y;
            m_PuddleZ.constantMax = -m_PuddleDirection.z;
            
            m_PuddleVelocityModule.x = m_PuddleX;
            m_PuddleVelocityModule.y = m_PuddleY;
            m_PuddleVelocityModule.z = m_PuddleZ;
        }

		if (m_IsFishDissolving)
		{
			m_ElapsedTime += Time.deltaTime;
			
			// The value goes from 1 to -1 over the duration; for example, a duration of 1 and 0.5
			// elapsed gives 0.
			m_Renderer.material.SetFloat("_Dissolve", Mathf.Lerp(1.0f, -1.0f, m_ElapsedTime / m_DissolveDuration));

            // The event fires on every frame once the duration has passed, not just once, so
            // listeners must unsubscribe on the first call.
            if (m_ElapsedTime > m_DissolveDuration)
                OnDissolveEnd(this);
		}
    }

    IEnumerator WaitAndStartAnimation()
    {
        // The random delay of up to one second keeps several fish from swimming in lockstep.
        yield return new WaitForSeconds(Random.Range(0.0f, 1.0f));
        m_Animation.Play("SwimLittleFish");
    }
    
    public void DieLittleFish()
    {
        m_Animation.CrossFade("DieLittleFish", 0.2f);
    }

	private void DissolveStart()
	{
        OnDissolveStart(this);
		m_IsFishDissolving = true;
	}
}
