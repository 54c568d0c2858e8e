/*
 * Holds the tuning for the Sword of Merlok power: base sword and passive max-power settings, then
 * four phase groups (sparrow tornado, snake den, chicken eggs, shark). The tornado and sparrow
 * scripts read the Phase 1 values. MerlokSparrowTornado derives each hit's attack-power ratio from
 * the three ratio fields, and MerlokSparrowAttack takes its impact FX, climb height, speed and hit
 * sound from here.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class TheSwordOfMerlokData : MerlokPowerData
{
    public string m_CastSFX = "SwordOfMerlokAppear_SFX";
    public string m_SwordAppearSfx = "SwordOfMerlokSwordAppear_SFX";
    public string m_SwordPlantSfx = "SwordOfMerlokCrack_SFX";
    [Header("Base Power Settings")]
    public RData m_SwordFX;
    public RData m_MerlokFX;
    public RData m_ActivationFX;
    public RData m_ImpactFX;

    [Header("Base Power Damage Settings")]
    public int m_FlatSwordDamage;

    [Header("Passive: Maximum Power")]
    public float m_MaxDamageRatio;
    public Color m_WeaponFXColor;

    public RData m_ClayWeaponFX;
    public RData m_MacyWeaponFX;
    public RData m_AaronWeaponFX;
    public RData m_LanceWeaponFX;
    public RData m_AxlWeaponFX;

    public string m_MaxPowerAuraSfx = "LoopSFX";


    [Header("Phase 1: Sparrow Tornado")]
    public float m_TornadoDuration;

    /// <summary>
    /// Base damage of every sparrow HitData; the attack-power ratio from the fields below is set on
    /// top of it per hit.
    /// </summary>
    public int m_TornadoBaseDamage;

    [Tooltip("Attack power ratio to apply on the first enemy hit")]
    public float m_TornadoFirstAPRatio;
    [Tooltip("Attack power ratio to apply on the second enemy hit")]
    public float m_TorandoSecondAPRatio;
    [Tooltip("For each enemy hit after the second, increases the Attack power ratio by this amout")]
    public float m_TornadoAPRatioIncrement;

    public List<FXColor> m_TornadoFXColor = new List<FXColor>();

    public RData m_TornadoMainFX;
    /// <summary>
    /// FX spawned at the tornado position on each hit; a MerlokSparrowAttack component is added to
    /// its object.
    /// </summary>
    public RData m_TornadoSparrowFX;

    public float m_TornadoRadius = 2.5f;
    public float m_SparrowSpinSpeed = 1f;
    
    public float m_SparrowSpawnHeight = 2f;
    /// <summary>
    /// MerlokSparrowAttack uses this twice: as the up-offset of the climb target from y = 0, and as
    /// the world y at which the climb ends.
    /// </summary>
    public float m_SparrowFlyToHeight = 10f;
    public float m_TornadoMaxRadiansDelta = 4f;
    public float m_TornadoMaxMagnitudeDelta = 4f;

    public float m_SparrowSpinVelocityInY = 0.6f;
    public float m_SparrowAccelateRatio = 1.04f;
    /// <summary>
    /// Units per second for Vector3.MoveTowards, scaled by Time.deltaTime each frame.
    /// </summary>
    public float m_SparrowAttackSpeed = 5f;
    /// <summary>
    /// Given as a duration only to impact FX on enemies that are in the tornado but not spinning.
    /// </summary>
    public float m_SparrowImpactDuration = 0.5f;

    public string m_SparrowLoopingSFX = "SparrowTornado_Loop";
    /// <summary>
    /// Played in 3D at each struck enemy's position.
    /// </summary>
    public string m_SparrowHitSFX = "SparrowTornado_Hit";

    public float m_SpawnSparrowFrequence;

    public int m_SnakeBaseDamage = 45;
    public float m_SnakeAPRatio = 1.75f;

    [Header("Phase 2: Snake Den")]
    public float m_SnakeDenDuration;

    public float m_SnakesWaitTime = 0.75f;

    public Color m_SnakeAttackColor = Color.yellow;

    public RData m_SnakeSpawnFx;
    public RData m_SnakeProjectileFx;

    public float m_SnakeProjectileFadeOut = 2f;
    public float m_SnakeProjectileSpeed = 10f;
    public float m_SnakeProjectileRadius = 2.5f;

    /// <summary>
    /// Range limits the inspector value to 0 through 45.
    /// </summary>
    [Range(0f, 45f)]
    public float m_SnakeProjectileMaxAngleOscillation = 20f;
    public float m_SnakeProjectileAngleOscillationIncrementation = 90f;

    public string m_SnakeHitSfx = "SnakeOutcomeHit";
    public float m_SnakeLoopSfxFadeOut = 0.5f;
    public string m_SnakeProjectileSfx = "SnakeOutcomeProjectile";

    [Header("Phase 3: Chicken Power")]
    public float m_ChickenPowerDuration;

    public EggAttackData m_EggAttackData;

    public float m_EggExplosionRadius = 2f;
    public float m_EggRainRadius = 4f;

    public float m_EggIntervalSummon = 0.5f;

    public RData m_FXEgg;
    public RData m_FXExplosion;

    [Header("Phase 4: Shark Attack")]
    public float m_SharkDuration = 2f;
    public float m_SharkAttackDamageDelay = 0.7f;
    public int m_SharkBaseDamage = 100;
    public float m_SharkAPRatio = 10f;
    public float m_SharkRange = 8f;

    public RData m_SharkFx;

    public string m_SharkHitSfx = "SharkAttack_Hit";
    public string m_SharkAppearSfx = "SharkAttack_Appear";

    public List<FXColor> m_ImpactFXColor = new List<FXColor>();

    public float m_SwordAPRatio = 1f;

    public float m_SwordRadius = 10f;
    public float m_SwordDamageDelay = 5f;
}
