/*
 * Plays an effect at the target's position and parents it to the target's transform, so the kept
 * GameObject follows that character.
 */
using BelmeZa;
using UnityEngine;
 
public class Electrode {
    public GameObject   m_Electrode;

    public  Electrode (RData aElectrode, CharacterController aTarget) {
        m_Electrode = MonoSingleton<FXManager>.Instance.PlayFX (aElectrode, aTarget.transform.position, Vector3.forward + Vector3.up, 2, "Power").gameObject;
        m_Electrode.transform.SetParent (aTarget.transform);
    }
}
