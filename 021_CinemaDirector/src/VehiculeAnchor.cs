/*
 * Marks where a vehicle sits and owns its celebration effect, which Start instantiates from the
 * referenced prefab as a child placed at the anchor's position.
 */
using UnityEngine;
using BelmeZa;

public class VehiculeAnchor : MonoBehaviour
{
    public Transform VehiculeTransform;
    public Transform m_Platform;

    public RData m_VehicleCelebrationFXRData;
    private VehicleCelebrationFX m_VehicleCelebrationFX;

    #region Behaviour functions
    private void Start()
    {
        GameObject vehicleCelebrationFX = Instantiate(m_VehicleCelebrationFXRData.target as GameObject);
        m_VehicleCelebrationFX = vehicleCelebrationFX.GetComponent<VehicleCelebrationFX>();
        vehicleCelebrationFX.transform.parent = this.transform;
        vehicleCelebrationFX.transform.position = this.transform.position;

        // IsActive becomes true only once the effect exists.
        IsActive = true;
    }
    #endregion

    /// <summary>
    /// Forwards to the effect created in Start, so this call and KillCelebrationFX work only after
    /// Start has run.
    /// </summary>
    public void PlayCelebrationFX(bool aWithIn)
    {
        m_VehicleCelebrationFX.PlayCelebrationFX(aWithIn);
    }

    public void KillCelebrationFX()
    {
        m_VehicleCelebrationFX.KillCelebrationFX();
    }

    #region Getter, Setters;
    public bool IsActive { get; set; }
    #endregion
}
