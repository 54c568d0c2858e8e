/*
 * Drops a stone under gravity and explodes it on its first contact. Shoot turns gravity on, sets a
 * downward start speed, enables trajectory prediction, moves the stone to the projectile layer and
 * plays an attached falling sound. OnHit raises OnStoneHit with the struck character, which is
 * null if the collider has none. It then plays the hit sound and ground-snapped explosion FX,
 * disables the trajectory and flags the stone for despawn. The stone keeps falling after that, and
 * once it drops below a height of -5 Update calls Kill. Kill stops the body and fades the stone
 * back into its pool.
 */
using BelmeZa;
using System;
using UnityEngine;

public class GenericFXStoneProjectile : Projectile
{
    [HideInInspector]
    public string m_Sound_RockFall = string.Empty;
    [HideInInspector]
    public string m_Sound_RockHit = string.Empty;
    private RData m_ExplosionData;
    private TrajectoryPrediction m_Trajectory;
    private bool m_DeSpawn;

    public event Action<GenericFXStoneProjectile, CharacterController> OnStoneHit;

    public void Shoot(RData aExplosionData, float aStoneInitialVelocity = 0f)
    {
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.useGravity = true;
            // The speed is applied straight down. The default of 0 drops the stone from rest.
            rb.velocity = Vector3.down * aStoneInitialVelocity;
        }

        m_Trajectory = GetComponent<TrajectoryPrediction>();
        if (m_Trajectory != null)
        {
            m_Trajectory.enabled = true;
            m_Trajectory.Init();
        }

        m_ExplosionData = aExplosionData;
        // OnHit leaves this flag set, so Shoot clears it for the stone's next flight.
        m_DeSpawn = false;
        gameObject.layer = LayerConstants.PROJECTILE;

        // An empty sound name plays nothing.
        if (m_Sound_RockFall != string.Empty)
        {
            MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_Sound_RockFall, transform);
        }
    }

    public override void Kill()
    {
        PlayingFX playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.useGravity = false;
                rb.velocity = Vector3.zero;
            }

            // Gravity and velocity are zeroed first so the stone stays put while it fades.
            playingFX.FadeAndAddToPool(4);
            playingFX = null;
        }
    }

    void Update()
    {
        // Only stones that have already hit something are despawned by height.
        if (m_DeSpawn)
        {
            if (transform.position.y < -5)
            {
                Kill();
            }
        }
    }

    protected override void OnHit(Collider aOther)
    {
        if (OnStoneHit != null)
        {
            // The event still fires when the collider has no CharacterController, with a null
            // target.
            CharacterController target = aOther.gameObject.GetComponent<CharacterController>();
            OnStoneHit(this, target);
        }
        
        Explode();
        m_DeSpawn = true;

        // The reference is dropped after disabling, so a second hit skips this block.
        if (m_Trajectory != null)
        {
            m_Trajectory.enabled = false;
            m_Trajectory = null;
        }
    }

    private void Explode()
    {
        if (m_Sound_RockHit != string.Empty)
        {
            // Played at the stone's current position rather than parented, so it stays where the
            // impact happened.
            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_Sound_RockHit, transform.position, 0, 500);
        }

        // Casts down from one unit above the stone against the terrain mask so the explosion FX
        // sits on the surface below; with no hit, no FX plays.
        Ray ray = new Ray(transform.position + Vector3.up, -Vector3.up);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, (int)LayerMaskConstants.GROUND))
        {
            Vector3 effectPos = hit.point;
            MonoSingleton<FXManager>.Instance.PlayFX(m_ExplosionData, effectPos, Vector3.forward, 1.5f);
        }
    }
}
