/*
 * Holds the tuning values, effect references and caster used by the fortrex power, its fortrex and
 * its bullets.
 */
using BelmeZa;
using UnityEngine;

public class AllianceOfTheFortrexData : PowerData
{
    // Canons variables
    public float m_ShootFrequency = 0.5f;
    public float m_SpreadRadius = 2.0f; //circle area around the enemy
    /// <summary>
    /// The fortrex hands this whole object to each bullet's Init, which is how the bullet values
    /// here reach the bullets.
    /// </summary>
    public int m_AttackFlatBaseDamage = 10;
    public float m_AttackPowerPercentDamage = 15;
    public float m_BulletExplosionRadius = 1.0f;
    public float m_BulletSpeed = 2.0f;
    /// <summary>
    /// Speed in units per second at which the fortrex's aim point moves toward its target.
    /// </summary>
    public float m_CanonMoveSpeed = 5.0f;

    // Spawn variables
    public Vector3 m_SmokeSpawnPositionOffset = new Vector3(13, 0, -15);
    public Vector3 m_FortrexSpawnPositionOffset = new Vector3(13, 0, -15);


    // VFXs, sfxs, gfxs
    public RData m_FX_Explosion;
    public RData m_FX_Projectile;
    public RData m_FX_Shot;
    public RData m_FX_Smokes;
    public RData m_FX_Fortrex;

    public RData m_SmokeFX;

    /// <summary>
    /// Not set in the inspector; the power's Cast fills it in at runtime.
    /// </summary>
    [HideInInspector]
    // Game data
    public CharacterController m_Caster;
}
