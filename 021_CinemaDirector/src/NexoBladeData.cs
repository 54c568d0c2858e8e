/*
 * Holds the NexoBlade power settings (FX references, per-knight weapon FX, chain timing, range and
 * damage) and an electrode helper that pins a shock FX to an enemy.
 */
using BelmeZa;
using UnityEngine;

public class NexoBladeData : PowerData
{
    public RData m_Lightning_FX;
    public RData m_Trail_FX;
    public RData m_Electrocute_FX;
    public RData m_Weapon_Glow_FX;

    public RData m_AaronCrossbowCircuits_2x;
    public RData m_LanceLanceCircuits_2x;
    public RData m_AxlAxeCircuits_2X;
    public RData m_ClaySwordCircuits_2x;
    public RData m_MacyMace_2x;

    public float m_AttackFrenquence = 2f;
    /// <summary>
    /// Counts the first target. With 3, one chain round hits up to three enemies: the first at
    /// m_AttackPercent1, the second at m_AttackPercent2 and any later one at m_AttackPercent3.
    /// </summary>
    public int m_MaxChainCount = 3;
    public float m_GateFXDuration = 3f;
    public float m_GateFXFadeAt = 2.0f;

    public float m_Range = 3.0f;

    public int m_TargetFlatBaseDamage = 50;
    public float m_AttackPercent1 = 2.5f;
    public float m_AttackPercent2 = 2.0f; 
    public float m_AttackPercent3 = 1.5f; 
}

public class NexoBladeElectrode
{
    public GameObject m_Electrode;

    /// <summary>
    /// Spawns the FX at the target's position and parents it to the target so it moves with that
    /// enemy; it lives 2 s in the Power pool.
    /// </summary>
    public NexoBladeElectrode(RData aElectrode, CharacterController aTarget)
    {
        m_Electrode = MonoSingleton<FXManager>.Instance.PlayFX(aElectrode, aTarget.transform.position, Vector3.forward + Vector3.up, 2f, "Power", -1.0f, false, false).gameObject;
        m_Electrode.transform.SetParent(aTarget.transform);
    }
}
