/*
 * A turret bullet that deals damage on contact. Init stores the shared hit data and the sentry
 * settings. On any hit, a targetable enemy takes the hit with a sound and FX, ground contact
 * spawns smoke, and the bullet then returns to its pool through Kill.
 */
using UnityEngine;
using BelmeZa;

public class RotoSentryBullet : DirectProjectile
{
    const string HIT_SFX = "RotoSentry_Hit_SFX";

    const float FX_LIFETIME = 2.0f;

    HitData m_HitData;
    RotoSentryData m_Data;

    public void Init(HitData aHitData, RotoSentryData aData)
    {
        m_HitData = aHitData;
        m_Data = aData;
    }

    /// <summary>
    /// Returns the PlayingFX on this object to its pool, and does nothing if there isn't one.
    /// </summary>
    public override void Kill()
    {
        PlayingFX playingFX = GetComponent<PlayingFX>();
        if (playingFX != null)
        {
            playingFX.AddToPool();
            playingFX = null;
        }
    }

    protected override void OnHit(Collider aOther)
    {
        if (aOther != null)
        {

            // The enemy and ground checks are independent, and a collider on any other layer only
            // ends the bullet.
            if (aOther.gameObject.layer == LayerConstants.ENEMY)
            {
                CharacterController controller = aOther.GetComponent<CharacterController>();

                if (controller != null && controller.IsTargetable() == true)
                {
                    MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(HIT_SFX,transform);

                    // Play FX
                    MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_HitFX, transform.position, Vector3.zero, FX_LIFETIME, "Power");

                    controller.ReceiveHit(m_HitData);
                }
            }

            if (aOther.gameObject.layer == LayerConstants.GROUND)
            {
                // Play FX
                MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SmokeFX, transform.position, Vector3.zero, FX_LIFETIME, "Power");
       
            }

        }
        // Reached after every contact, even a null collider, so each bullet hits at most once.
        Kill();
    }
}
