/*
 * Lights the shield particle effects in three slots (top, bottom left, bottom right) to match a
 * scanned power's flags. SetPowerTexture picks, for each slot, the forbidden or the generic
 * particle list, plus that slot's power texture and its two lists of parent objects. SetTexture
 * then turns those parents on or off and puts the texture on every particle renderer in the chosen
 * list. The particle lists and the parent lists are read with the same index, so each parent list
 * must hold at least as many entries as the particle lists chosen from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComboScanIconSetter : MonoBehaviour
{
    [HideInInspector]
    public Texture2D m_PowerTexture1;
    [HideInInspector]
    public Texture2D m_PowerTexture2;
    [HideInInspector]
    public Texture2D m_PowerTexture3;

    public List<ParticleSystem> m_TopShieldGeneric;
    public List<ParticleSystem> m_BottomLeftShieldGeneric;
    public List<ParticleSystem> m_BottomRightShieldGeneric;
    public List<ParticleSystem> m_TopShieldForbidden;
    public List<ParticleSystem> m_BottomLeftShieldForbidden;
    public List<ParticleSystem> m_BottomRightShieldForbidden;

    public List<GameObject> m_TopShieldGenericObject;
    public List<GameObject> m_BottomLeftShieldGenericObject;
    public List<GameObject> m_BottomRightShieldGenericObject;
    public List<GameObject> m_TopShieldForbiddenObject;
    public List<GameObject> m_BottomLeftShieldForbiddenObject;
    public List<GameObject> m_BottomRightShieldForbiddenObject;

    private void OnDestroy()
    {
        m_PowerTexture1 = null;
        m_PowerTexture2 = null;
        m_PowerTexture3 = null;

        m_TopShieldGeneric.Clear();
        m_BottomLeftShieldGeneric.Clear();
        m_BottomRightShieldGeneric.Clear();
        m_TopShieldForbidden.Clear();
        m_BottomLeftShieldForbidden.Clear();
        m_BottomRightShieldForbidden.Clear();

        m_TopShieldGenericObject.Clear();
        m_BottomLeftShieldGenericObject.Clear();
        m_BottomRightShieldGenericObject.Clear();
        m_TopShieldForbiddenObject.Clear();
        m_BottomLeftShieldForbiddenObject.Clear();
        m_BottomRightShieldForbiddenObject.Clear();
    }

    /// <summary>
    /// A slot gets the forbidden particle list when either its forbidden flag or its Merlok flag is
    /// set. Only the real forbidden flag is passed on as aForbidden, with the Merlok flag passed on
    /// separately.
    /// </summary>
    public void SetPowerTexture(bool aForbidden1, bool aForbidden2, bool aForbidden3, bool aMerlok1, bool aMerlok2, bool aMerlok3)
    {
        SetTexture(aForbidden1 || aMerlok1 ? m_TopShieldForbidden : m_TopShieldGeneric, aForbidden1, m_PowerTexture1, m_TopShieldGenericObject, m_TopShieldForbiddenObject, aMerlok1);
        SetTexture(aForbidden2 || aMerlok2 ? m_BottomLeftShieldForbidden : m_BottomLeftShieldGeneric, aForbidden2, m_PowerTexture2, m_BottomLeftShieldGenericObject, m_BottomLeftShieldForbiddenObject, aMerlok2);
        SetTexture(aForbidden3 || aMerlok3 ? m_BottomRightShieldForbidden : m_BottomRightShieldGeneric, aForbidden3, m_PowerTexture3, m_BottomRightShieldGenericObject, m_BottomRightShieldForbiddenObject, aMerlok3);
    }

    /// <summary>
    /// Loops over aShield.Count and indexes both parent lists with the same i. A shorter parent
    /// list throws ArgumentOutOfRangeException.
    /// </summary>
    private void SetTexture(List<ParticleSystem> aShield, bool aForbidden, Texture2D aTexture, List<GameObject> aParentObjectGeneric, List<GameObject> aParentObjectForbidden, bool aIsMerlokPower)
    {
        for (int i = 0; i < aShield.Count; ++i)
        {
            // When the generic and forbidden slots share one object, that object is always shown
            // and ComboMerlokScanModifier.Init is skipped.
            if( aParentObjectGeneric[i] != null && aParentObjectGeneric[i] == aParentObjectForbidden[i])
            {
                aParentObjectGeneric[i].SetActive(true);
            }
            else
            {
                if (aParentObjectGeneric[i])
                {
                    aParentObjectGeneric[i].SetActive(!aForbidden && !aIsMerlokPower);
                }

                // Unity's bool conversion is false for null or destroyed objects. A forbidden
                // parent that is shown must carry a ComboMerlokScanModifier, or GetComponent
                // returns null and Init throws.
                if (aParentObjectForbidden[i])
                {
                    aParentObjectForbidden[i].SetActive(aForbidden || aIsMerlokPower);
                    aParentObjectForbidden[i].GetComponent<ComboMerlokScanModifier>().Init(aIsMerlokPower);
                }
            }

            // Reading Renderer.material gives this renderer its own material instance, so the
            // texture change does not reach other users of the shared material.
            aShield[i].GetComponent<Renderer>().material.mainTexture = aTexture;
        }
    }
}
