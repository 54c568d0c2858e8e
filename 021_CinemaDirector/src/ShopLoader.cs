/*
 * Places shop prefabs on the world map from four parallel lists that share an index. An index gets
 * a shop only when its zone is unlocked, the Fortrex is in that same zone, and onboarding has
 * reached the shop popup step. InitShopLoader tries every entry, and SetShopByZone tries only the
 * entries for one zone.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class ShopLoader : MonoBehaviour
{
    public RData m_ShopToLoad;
    public RData m_ShopExclamationMark;

    /// <summary>
    /// m_ShopEnum, m_Zone and m_ShopBuildingLocation need at least as many entries as this list,
    /// because its count drives both loops.
    /// </summary>
    public List<GameObject> m_ShopContainer = new List<GameObject>();
    public List<EShopType> m_ShopEnum = new List<EShopType>();
    public List<EZone> m_Zone = new List<EZone>();

    public List<GameObject> m_ShopBuildingLocation = new List<GameObject>();
    public void InitShopLoader()
    {
        for(int i = 0; i < m_ShopContainer.Count; i++)
        {
            SetShop(i);
        }
    }

    private void SetShop(int aIndex)
    {
        EShopType shopType = m_ShopEnum[aIndex];
        EZone shopZone = m_Zone[aIndex];
        EZone fortrexZone = MonoSingleton<WorldMapManager>.Instance.m_FortrexZone;

        if (!MonoSingleton<ProgressionManager>.Instance.ZoneProgression.IsZoneUnlocked(shopZone) || fortrexZone != shopZone || MonoSingleton<OnboardingManager>.Instance.CurrentOnboardingStep < EOnboardingStep.PopupShop)
        {
            return;
        }

        // The exclamation mark is parented to the shop instance. The ShopCube's building is then
        // moved out of it to the building location, with local position and rotation reset.
        GameObject resource = GameObject.Instantiate(m_ShopToLoad.target) as GameObject;
        resource.transform.SetParent(m_ShopContainer[aIndex].transform);
        resource.transform.localPosition = Vector3.zero;

        GameObject exclamationMarkResource = GameObject.Instantiate(m_ShopExclamationMark.target) as GameObject;
        exclamationMarkResource.transform.SetParent(resource.transform);
        exclamationMarkResource.transform.localPosition = Vector3.zero;

        ShopCube shopCube = resource.GetComponent<ShopCube>();
        shopCube.m_Building.transform.SetParent(m_ShopBuildingLocation[aIndex].transform);
        shopCube.m_Building.transform.localPosition = Vector3.zero;
        shopCube.m_Building.transform.localRotation = Quaternion.identity;

        shopCube.Init(shopType, shopZone, exclamationMarkResource);
    }

    public void SetShopByZone(EZone aZone)
    {
        for(int i = 0; i < m_ShopContainer.Count; i++)
        {
            EZone loopZone = m_Zone[i];
            if(aZone !=loopZone)
            {
                continue;
            }

            SetShop(i);
        }
    }
}
