/*
 * Thrown mine. Init sets its velocity and explosion values. In OnHit, touching the knight mid-air
 * explodes it at once, while landing freezes it, drops an impact marker and starts a countdown
 * into Detonate. Detonate pulses the mine's alpha until m_ExplosionTimer runs out, then calls
 * Explode. Explode plays the effect, returns the mine through Kill, raises MineExploded and hits
 * knights and enemies within m_Range. OnEnterPool undoes the landing changes so the mine can be
 * thrown again.
 */
using System;
using System.Collections;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Projectile for the Moldron Vehicle mine salvo. Explodes when reaching the ground or the player, and explodes after a delay.
/// </summary>
public class MoldronVehicleMine : Projectile
{
    public GameObject m_ImpactGO;
    public SphereCollider m_SamplerCollider;
    public Renderer m_Renderer;
    public GameObject m_ExplosionPrevisionFX;

    /// <summary>
    /// Knight and enemy hit data are kept apart; Explode skips enemies when m_EnemyHitData is null.
    /// </summary>
    HitData m_KnightHitData;
    HitData m_EnemyHitData;

    RData m_ExplosionFX;
    RData m_DetonationFX;

    float m_Range = 0;
    /// <summary>
    /// m_DetonationDelay is the wait between landing and Detonate; m_ExplosionTimer is how long
    /// Detonate pulses before Explode, and Detonate consumes it.
    /// </summary>
    float m_ExplosionTimer;
    float m_DetonationDelay;

    bool m_HasDetonated = false;
    bool m_HasLanded = false;

    /// <summary>
    /// Event when Mine is done exploding.
    /// </summary>
    public Action<MoldronVehicleMine> MineExploded;

    /// <summary>
    /// Setup the mine explosion values
    /// </summary>
    public void Init(HitData aKnightHitData, HitData aEnemyHitData, float aExplosionDelay, float aDetonationDelay, float aRange, RData aExplosionFX, Vector3 aThrowForce, bool aTrajectoryPrediction = true, RData aDetonationFX = null)
    {
        m_KnightHitData = aKnightHitData;
        m_EnemyHitData = aEnemyHitData;
        GetComponent<Rigidbody>().velocity = aThrowForce;
        m_Range = aRange;
        // Small radius while flying; OnHit widens it to m_Range on landing.
        m_SamplerCollider.radius = 0.3f;
        m_ExplosionFX = aExplosionFX;
        m_DetonationFX = aDetonationFX;
        m_ExplosionTimer = aExplosionDelay;
        m_DetonationDelay = aDetonationDelay;
        // Both flags are reset here because pooled mines are reused across throws.
        m_HasLanded = false;
        m_HasDetonated = false;
        if (aTrajectoryPrediction)
        {
            TrajectoryPrediction trajectoryPrediction = GetComponent<TrajectoryPrediction>();
            trajectoryPrediction.enabled = true;
            trajectoryPrediction.Init(string.Empty, true);
        }
    }

    /// <summary>
    /// Explode on the knight before landing, detonate on the knight after landing, and start the countdown when landing on the ground.
    /// </summary>
    protected override void OnHit(Collider aOther)
    {
        if (aOther.gameObject.layer == LayerConstants.KNIGHT)
        {
            // A knight contact before landing explodes at once. After landing it skips the rest of
            // the countdown, and m_HasDetonated blocks a second Detonate.
            if (!m_HasLanded)
            {
                Explode();
            }
            else if (!m_HasDetonated)
            {
                StartCoroutine(Detonate());
            }
        }
        else if (aOther.gameObject.layer == LayerConstants.GROUND)
        {
            if (!m_HasDetonated)
            {
                // Started by name so the string-based StopCoroutine calls in Detonate and Kill can
                // stop it.
                StartCoroutine("ExplosionCountdown");
            }
            m_HasLanded = true;
            gameObject.GetComponent<Collider>().enabled = false;
            gameObject.GetComponent<Rigidbody>().isKinematic = true;

            if (m_ImpactGO != null)
            {
                // Unparented so it stays on the ground where the mine landed; OnEnterPool
                // reparents and hides it.
                m_ImpactGO.transform.parent = null;
                m_ImpactGO.transform.position = new Vector3(transform.position.x, GetGroundY(), transform.position.z);
                m_ImpactGO.transform.rotation = Quaternion.identity;
                m_ImpactGO.SetActive(true);
            }

            m_SamplerCollider.radius = m_Range;
            TrajectoryPrediction trajectoryPrediction = GetComponent<TrajectoryPrediction>();
            if (trajectoryPrediction)
            {
                trajectoryPrediction.enabled = false;
            }
        }
    }

    /// <summary>
    /// Countdown before detonating.
    /// </summary>
    IEnumerator ExplosionCountdown()
    {
        yield return new WaitForSeconds(m_DetonationDelay);
        StartCoroutine(Detonate());
    }

    /// <summary>
    /// Start the mine detonation.
    /// </summary>
    IEnumerator Detonate()
    {
        // Cancels a pending countdown when the knight started Detonate early, so the countdown
        // cannot start it a second time.
        StopCoroutine("ExplosionCountdown");

        AudioManager.Instance.PlaySound("MoldronVehicle_MineWarning_SFX", transform);

        m_HasDetonated = true;
        if (m_ExplosionPrevisionFX != null)
        {
            m_ExplosionPrevisionFX.SetActive(true);
        }

        Color aColor = Color.white;

        if (m_Renderer != null)
        {
            aColor = m_Renderer.material.color;
        }

        if (m_DetonationFX != null )
        {
            FXManager.Instance.PlayFX(m_DetonationFX, transform.position, Vector3.zero, 2f, "CombatSpecific", 3f, false, false);
        }

        // The pulse steps per frame, not per second: the ratio goes 0, 0.4, 0.8, then 1.2 clamps
        // to 1 and reverses, 0.6, 0.2, -0.2 clamps to 0, so alpha swings between 0 and 0.7.
        float currentRatio = 0;
        float ratioSpeed = 0.4f;

        // If m_ExplosionTimer is already zero or less, the loop is skipped and Explode runs in the
        // same frame.
        while (m_ExplosionTimer > 0f)
        {
            m_ExplosionTimer -= Time.deltaTime;

            currentRatio += ratioSpeed;
            if (currentRatio > 1)
            {
                ratioSpeed = -ratioSpeed;
                currentRatio = 1;
            }
            else if (currentRatio < 0)
            {
                ratioSpeed = -ratioSpeed;
                currentRatio = 0;
            }

            if (m_Renderer != null)
            {
                aColor.a = Mathf.Lerp(0, 0.7f, currentRatio);
                m_Renderer.material.color = aColor;
            }

            yield return null;
        }

        Explode();
    }

    /// <summary>
    /// Make the mine explode
    /// </summary>
    public void Explode()
    {
        if(m_ExplosionPrevisionFX != null)
        {
            m_ExplosionPrevisionFX.SetActive(false);
        }

        FXManager.Instance.PlayFX(m_ExplosionFX, transform.position, Vector3.zero, 3f, "CombatSpecific", -1f, false, false);

        // Kill runs before the event and the damage pass, so listeners see a mine already handed
        // back through AddToPool.
        Kill();

        if (MineExploded != null)
        {
            MineExploded(this);
        }

        int aMask = 98304;

        Collider[] aColliders = Physics.OverlapSphere(transform.position, m_Range, aMask);
        // Each collider in range is checked for both a KnightController and an EnemyController.
        for (int i = 0; i < aColliders.Length; i++)
        {
            KnightController aKnightController = aColliders[i].GetComponent<KnightController>();
            if (aKnightController != null)
            {
                aKnightController.ReceiveHit(m_KnightHitData);

                // Knockback of 20 points away from the mine's center; a knight exactly at the
                // center gets a zero direction.
                Vector3 aDirection = aKnightController.transform.position - transform.position;

                aKnightController.KnockBack(aDirection.normalized, 20f);
            }

            EnemyController aEnemyController = aColliders[i].GetComponent<EnemyController>();
            if (aEnemyController != null && m_EnemyHitData != null)
            {
                aEnemyController.ReceiveHit(m_EnemyHitData);
            }
        }
    }

    /// <summary>
    /// When the mine is put back to the pool.
    /// </summary>
    public override void OnEnterPool()
    {
        // Undoes what the ground branch of OnHit changed: impact marker, collider, kinematic state
        // and warning effect.
        if (m_ImpactGO != null)
        {
            m_ImpactGO.SetActive(false);
            m_ImpactGO.transform.parent = transform;
        }
        gameObject.GetComponent<Collider>().enabled = true;
        gameObject.GetComponent<Rigidbody>().isKinematic = false;
        if (m_ExplosionPrevisionFX != null)
        {
            m_ExplosionPrevisionFX.SetActive(false);
        }
        base.OnEnterPool();
    }

    /// <summary>
    /// Get the height of the ground.
    /// </summary>
    float GetGroundY()
    {
        // Casts down from 10 units above the mine against the ground mask and returns 0.05 above
        // the hit. For example, ground at y 2 gives 2.05; with no hit it returns 0.05.
        Vector3 aCheckPosition = transform.position;
        aCheckPosition.y += 10;
        RaycastHit aHit;

        if (Physics.Raycast(aCheckPosition, -Vector3.up, out aHit, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
        {
            return (aHit.point.y + 0.05f);
        }

        return 0.05f;
    }

    /// <summary>
    /// Kill the mine, restore it to normal if it is still exploding and return it to the pool.
    /// </summary>
    public override void Kill()
    {
        StopCoroutine("ExplosionCountdown");
        StopCoroutine("Detonate");

        //if interrupted in the middle of Detonate, restore renderer
        if (m_Renderer != null)
        {
            Color aColor = m_Renderer.material.color;
            aColor.a = 1;
            m_Renderer.material.color = aColor;
        }

        // Only an active mine is handed back; Kill on an inactive mine leaves the pool untouched.
        if (gameObject.activeSelf == true)
        {
            PlayingFX aPlayingFX = GetComponent<PlayingFX>();
            if (aPlayingFX != null)
            {
                aPlayingFX.AddToPool();
                aPlayingFX = null;
            }
        }
    }
}
