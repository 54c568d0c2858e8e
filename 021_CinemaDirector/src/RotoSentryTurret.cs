/*
 * Runs the sentry as a chain of coroutines started by name. CheckForTarget picks the closest
 * enemy, or a random patrol point when there is none, and runs RotateTowardTarget.
 * RotateTowardTarget stops CheckForTarget on entry. With a target, it snaps the joint to the
 * target and starts Shoot, which fires while the target is targetable and then restarts
 * CheckForTarget after a delay. Without a target, it turns step by step and restarts
 * CheckForTarget itself. While engaged, Update keeps steering the joint, and pooling triggers the
 * explosion unless PowerActivationManager reported this power as canceled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class RotoSentryTurret : MonoBehaviour, IPoolableObject
{
	// SFX
	const string BELL_SFX = "RotoSentry_Bell_SFX";
	const string SHOOTING_SFX = "RotoSentry_Shooting_SFX";
    const string GATLING_SFX = "RotoSentry_Gatling_SFX";
    const string EXPLOSION_SFX = "RotoSentry_Explosion_SFX";

    const float EXPLOSION_LIFETIME = 2;
	const float BULLET_FX_LIFETIME = 5;
	const float SHOT_FX_LIFETIME = 2;
    const float PATROL_RANGE = 10f;
    const float ANGLE_EPSILON = 0.1f;
    const float Y_TARGET_OFFSET = 1.0f;

    /// <summary>
    /// These strings must match the method names, since coroutines are started and stopped by name.
    /// </summary>
    const string CHECK_FOR_TARGET_ID = "CheckForTarget";
	/// <summary>
	/// Also used as the Animator trigger name in Shoot.
	/// </summary>
	const string SHOOT_ID = "Shoot";
	const string ROTATE_TO_ID = "RotateTowardTarget";

	public Transform m_RotateJoint;
    public SkinnedMeshRenderer m_TopCap;
    public Animator m_Animator;
	public Transform m_ShootTransform;

    /// <summary>
    /// Set by OnPowerCanceled, and stops OnEnterPool from playing the explosion.
    /// </summary>
    bool m_IsPowerCanceled = false;
    /// <summary>
    /// Lets Update steer the joint only while the turret is engaged.
    /// </summary>
    bool m_IsFollowingTarget = false;
    AudioObject m_GatlingSFX = null;
    Material m_TopMat;
	RotoSentryData m_Data;
	/// <summary>
	/// The target's position raised by Y_TARGET_OFFSET. Update refreshes it and Shoot aims at it.
	/// </summary>
	Vector3 m_TargetPos;
	/// <summary>
	/// The point the rotate joint turns toward.
	/// </summary>
	Vector3 m_RotateTarget;
	CharacterController m_Target;
	HitData m_HitData;
    PlayingFX m_ExplosionFX;

    public void Init(RotoSentryData aData)
    {
        // Lets OnPowerCanceled learn when any power is canceled.
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerCanceled;

        m_Data = aData;
  
        // Reading materials gives this renderer its own material copies, so the tint affects only
        // this turret. Red means searching and green means engaged.
        m_TopMat = m_TopCap.materials[0];
        m_TopMat.SetColor("_Color", Color.red);
        m_IsFollowingTarget = false;
        m_IsPowerCanceled = false;

        // The attacker is m_Data.m_Caster, and all bullets share this one HitData.
        m_HitData = new HitData(m_Data.m_FlatBaseDmg, m_Data.m_Caster, m_Data.GenericData.m_PowerElement);
        m_HitData.AttackPowerPercent = m_Data.m_PowerAttackPercent;
        m_HitData.PowerColor = m_Data.GenericData.PowerColor;

        StartCoroutine(CHECK_FOR_TARGET_ID);
    }

    private void Awake()
    {
        m_IsFollowingTarget = false;
    }

    private void Update()
    {
        if(m_IsFollowingTarget && m_Target != null)
        {
            // Follow target if he is alive
            m_RotateTarget = m_TargetPos;
            m_RotateTarget.y = 0;
            // The BIG size aims lower than other enemies.
            if (m_Target.GetEnemyData().m_EnemySize == EEnemySize.BIG)
            {
                // Aims 1 unit below ground level at BIG enemies.
                m_RotateTarget.y = -Y_TARGET_OFFSET;
            }
            // Turns at most m_RotateSpeed degrees a second. At a speed of 4 and 60 fps, that is
            // about 0.067 degrees a frame.
            m_RotateJoint.transform.rotation = Quaternion.RotateTowards(m_RotateJoint.transform.rotation, 
                Quaternion.LookRotation(m_RotateTarget - transform.position), m_Data.m_RotateSpeed * Time.deltaTime);
            // Stored for the next frame and for Shoot.
            m_TargetPos = m_Target.transform.position;

            m_TargetPos.y += Y_TARGET_OFFSET;
        }
	}

	IEnumerator RotateTowardTarget()
	{
        // Stops the coroutine that called this one. Both paths below start it again, one directly
        // and one through Shoot.
        StopCoroutine(CHECK_FOR_TARGET_ID);
        if (m_Target != null)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(BELL_SFX, transform);

            m_TopMat.SetColor("_Color", Color.green);
            m_IsFollowingTarget = true;
            // Snaps the joint horizontally to the target at once, after which Update keeps
            // steering it.
            Vector3 toRotate = m_RotateTarget - transform.position;
            toRotate.y = 0;
            m_RotateJoint.transform.forward = toRotate;
            // Restarts Shoot so that only one firing loop runs.
            StopCoroutine(SHOOT_ID);
            StartCoroutine(SHOOT_ID);
        }
		else
		{
            // Turns step by step until the joint is within 0.1 degrees of the patrol point.
            while (Quaternion.Angle(m_RotateJoint.transform.rotation, Quaternion.LookRotation(m_RotateTarget - transform.position)) > ANGLE_EPSILON)
            {
                m_RotateJoint.transform.rotation = Quaternion.RotateTowards(m_RotateJoint.transform.rotation, Quaternion.LookRotation(m_RotateTarget - transform.position), m_Data.m_RotateSpeed * Time.deltaTime);
                yield return null;
            }
			StartCoroutine(CHECK_FOR_TARGET_ID);
        }
	}

	IEnumerator CheckForTarget()
	{
        // Stops the gatling sound left over from the last burst.
        KillSound();

        m_TopMat.SetColor("_Color", Color.red);
        m_IsFollowingTarget = false;
		
		while (true)
		{
			// When the closest enemy can't be targeted, m_RotateTarget keeps its value from the
			// previous pass.
			m_Target = CombatEnemyUtil.GetClosestEnemy(transform.position);
			if(m_Target == null)
			{
                m_RotateTarget = CombatEnemyUtil.GetRandomPositionAround(transform, PATROL_RANGE, 0, 0.7f);
            }
            else if (m_Target.IsTargetable())
			{
                m_RotateTarget = m_Target.transform.position;
            }

            // Stops any earlier rotation, then starts a fresh one and waits on it.
            StopCoroutine(ROTATE_TO_ID);
			yield return StartCoroutine(ROTATE_TO_ID);

            if (m_Target != null)
            {
                yield return null;
            }
			else
			{
                yield return new WaitForSeconds(m_Data.m_DelayBetweenPatrols);
            }
        }
	}

    IEnumerator Shoot()
	{
        // The callback clears the field when the sound finishes, because Play3DSoundWithParent can
        // return null.
        m_GatlingSFX = MonoSingleton<GameAudioManager>.Instance.
            Play3DSoundWithParent(GATLING_SFX, transform);

        // Set To Null because Play3DSoundWithParent can return null!!!
        if (m_GatlingSFX != null)
            m_GatlingSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
            {
                m_GatlingSFX = null;
            });

		m_Animator.SetTrigger(SHOOT_ID);
		// Fires until the target is destroyed or can no longer be targeted.
		while (m_Target != null && m_Target.IsTargetable())
		{
			// A relative aim vector from the muzzle to the raised target position.
			Vector3 toShoot = m_TargetPos - m_ShootTransform.position;

			// Shoot without targeting Y
			toShoot.y = -Y_TARGET_OFFSET;

			// Play FX
			MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ShotFX, m_ShootTransform.position, -toShoot, SHOT_FX_LIFETIME, "Power");

            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(SHOOTING_SFX, m_ShootTransform);

            // CombatEnemyUtil adds random spread, and y is then fixed at -1 again so every bullet
            // angles downward.
            toShoot = CombatEnemyUtil.GetRandomPositionAroundPosition(toShoot, Y_TARGET_OFFSET);
			toShoot.y = -Y_TARGET_OFFSET;
			// Each bullet is a pooled FX at the muzzle that lasts 5 seconds.
			PlayingFX playingFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_BulletFX, m_ShootTransform.position, Vector3.zero, BULLET_FX_LIFETIME, "Power");
			RotoSentryBullet bullet = playingFX.GetComponent<RotoSentryBullet>();
			bullet.Init(m_HitData, m_Data);
			bullet.Shoot(toShoot, m_Data.m_BulletSpeed, BULLET_FX_LIFETIME);

			yield return new WaitForSeconds(m_Data.m_DelayBetweenBullets);
		}

        // Play ending sound here so if we got to many Patrol gap delay bell will be disabled
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(BELL_SFX, transform);

		// Back to the searching color after the burst.
		m_TopMat.SetColor("_Color", Color.red);
		m_Animator.SetTrigger(SHOOT_ID);

        if (m_GatlingSFX != null)
        {
            m_GatlingSFX.FadeOut(0.5f);
        }

        // Waits before the next search, and KillSound stops the gatling sound if it is still
        // playing.
        yield return new WaitForSeconds(m_Data.m_DelayBetweenTargeting);
		StartCoroutine(CHECK_FOR_TARGET_ID);
	}

    void OnPowerCanceled(EPower aPower)
    {
        // The event covers all powers, so only this turret's power ID counts.
        if(aPower == m_Data.GenericData.PowerID)
        {
            m_IsPowerCanceled = true;
            KillSound();
            // Removes the explosion if the cancel arrives after the turret has already been
            // pooled.
            if (m_ExplosionFX != null)
            {
                m_ExplosionFX.AddToPool();
                m_ExplosionFX = null;
            }
        }
    }

    void KillSound()
    {
        if (m_GatlingSFX != null)
        {
            m_GatlingSFX.Stop();
            m_GatlingSFX = null;
        }
    }

	public void OnEnterPool()
	{
		// On a normal end, the explosion and its sound play where the turret stands.
		if (!m_IsPowerCanceled)
		{
            MonoSingleton<GameAudioManager>.Instance.
                Play3DSoundWithParent(EXPLOSION_SFX, transform);

            m_ExplosionFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_Explosion, transform.position, Vector3.zero, EXPLOSION_LIFETIME, "Power");
        }

        // Resets the joint so a turret reused from the pool starts facing straight ahead.
        m_RotateJoint.transform.rotation = Quaternion.identity;
	}

	public void OnExitPool()
	{
	}
}
